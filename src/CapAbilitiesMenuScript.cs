using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SecPlayerPrefs;
using SmartLocalization;

/// <summary>
/// Captain abilities menu (menuId "cap_abilities"). Each unspent ability point ("unspent_ability_points")
/// learns an ability of Constants.abilites (its "<ability>_current_tier" becomes 0) or raises it one
/// tier, up to the last tier of CapAbilityData. While a point is left and something can still be
/// raised, haveToSpentPoint keeps the back key from leaving.
/// </summary>
public class CapAbilitiesMenuScript : BaseUIMenu {

	public bool haveToSpentPoint;

	[SerializeField]
	private TextMeshProUGUI pointsText;

	/// <summary>
	/// Rows indexed like Constants.abilites.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI[] abilityTierTexts;

	[SerializeField]
	private TextMeshProUGUI[] abilityInfoTexts;

	[SerializeField]
	private Button[] upgradeButtons;

	private void Awake() {
		if (string.IsNullOrEmpty(menuId)) {
			menuId = "cap_abilities";
		}
	}

	public override void Show(bool goingBack = false) {
		if (visible) {
			return;
		}
		base.Show(goingBack);
		if (CapAbilityData.abilitiesData == null || CapAbilityData.abilitiesData.Count == 0) {
			CapAbilityData.LoadAbilitiesData();
		}
		UpdateView();
	}

	/// <summary>
	/// Upgrade button of row abilityIdx: spends one point on that ability.
	/// </summary>
	public void RaiseAbilityTier(int abilityIdx) {
		if (abilityIdx < 0 || abilityIdx >= Constants.abilites.Length) {
			return;
		}
		int points = GetUnspentPoints();
		if (points <= 0 || !CanRaise(abilityIdx)) {
			return;
		}

		string tierKey = Constants.abilites[abilityIdx] + "_current_tier";
		SecurePlayerPrefs.SetInt(tierKey, GetTier(abilityIdx) + 1);
		SecurePlayerPrefs.SetInt("unspent_ability_points", points - 1);
		sfxManager.PlayItemUpgradeSound();

		UpdateView();
		EscHandlerMainMenu mainEscHandler = escHandler as EscHandlerMainMenu;
		if (mainEscHandler != null && mainEscHandler.abilityPanel != null) {
			mainEscHandler.abilityPanel.UpdateAbilityDeck();
		}
	}

	private void UpdateView() {
		int points = GetUnspentPoints();
		pointsText.text = points.ToString();

		bool anyRaisable = false;
		for (int i = 0; i < Constants.abilites.Length; i++) {
			int tier = GetTier(i);
			bool canRaise = CanRaise(i);
			anyRaisable |= canRaise;

			if (i < abilityTierTexts.Length) {
				abilityTierTexts[i].text = (tier + 1) + "/" + TiersCount(i);
			}
			if (i < abilityInfoTexts.Length) {
				string info = LanguageManager.Instance.GetTextValue(Constants.abilites[i]);
				if (tier >= 0 && tier < TiersCount(i)) {
					CapAbilityData.AbuilityTier tierData = CapAbilityData.abilitiesData[Constants.abilites[i]][tier];
					info += " <sprite=\"button_icons\" index=2>" + tierData.usePrice + " " + tierData.duration.ToString("F1") + " SEC";
				}
				abilityInfoTexts[i].text = info;
			}
			if (i < upgradeButtons.Length) {
				upgradeButtons[i].interactable = points > 0 && canRaise;
			}
		}

		haveToSpentPoint = points > 0 && anyRaisable;
	}

	private int GetUnspentPoints() {
		if (SecurePlayerPrefs.HasKey("unspent_ability_points")) {
			return SecurePlayerPrefs.GetInt("unspent_ability_points");
		}
		return 0;
	}

	/// <summary>
	/// -1 while the ability is not learned.
	/// </summary>
	private int GetTier(int abilityIdx) {
		string tierKey = Constants.abilites[abilityIdx] + "_current_tier";
		if (SecurePlayerPrefs.HasKey(tierKey)) {
			return SecurePlayerPrefs.GetInt(tierKey);
		}
		return -1;
	}

	private int TiersCount(int abilityIdx) {
		if (CapAbilityData.abilitiesData == null || !CapAbilityData.abilitiesData.ContainsKey(Constants.abilites[abilityIdx])) {
			return 0;
		}
		return CapAbilityData.abilitiesData[Constants.abilites[abilityIdx]].Count;
	}

	private bool CanRaise(int abilityIdx) {
		return GetTier(abilityIdx) + 1 < TiersCount(abilityIdx);
	}
}
