using UnityEngine;
using TMPro;
using SecPlayerPrefs;

/// <summary>
/// The captain's ability deck: one icon per ability of Constants.abilites, shown once the ability
/// has a saved tier, with that tier (1-based), a mark while ability points wait to be spent, and
/// the player's mana ("current_mana").
/// </summary>
public class AbilitiesPanel : MonoBehaviour {

	/// <summary>
	/// Indexed like Constants.abilites.
	/// </summary>
	[SerializeField]
	private GameObject[] abilityIcons;

	[SerializeField]
	private TextMeshProUGUI[] abilityTierTexts;

	[SerializeField]
	private GameObject unspentPointsMark;

	[SerializeField]
	private TextMeshProUGUI manaText;

	public void UpdateAbilityDeck() {
		for (int i = 0; i < Constants.abilites.Length; i++) {
			string tierKey = Constants.abilites[i] + "_current_tier";
			bool learned = SecurePlayerPrefs.HasKey(tierKey);
			if (i < abilityIcons.Length) {
				abilityIcons[i].SetActive(learned);
			}
			if (i < abilityTierTexts.Length) {
				abilityTierTexts[i].text = learned ? (SecurePlayerPrefs.GetInt(tierKey) + 1).ToString() : string.Empty;
			}
		}

		int unspentPoints = 0;
		if (SecurePlayerPrefs.HasKey("unspent_ability_points")) {
			unspentPoints = SecurePlayerPrefs.GetInt("unspent_ability_points");
		}
		if (unspentPointsMark != null) {
			unspentPointsMark.SetActive(unspentPoints > 0);
		}

		UpdateMana();
	}

	public void UpdateMana() {
		int mana = 0;
		if (SecurePlayerPrefs.HasKey("current_mana")) {
			mana = SecurePlayerPrefs.GetInt("current_mana");
		}
		manaText.text = mana.ToString();
	}
}
