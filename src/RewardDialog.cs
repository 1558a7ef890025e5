using UnityEngine;
using TMPro;
using SecPlayerPrefs;

/// <summary>
/// Reward popup (menuId "reward"). Show(type, amount) credits the reward at once and shows it;
/// the back key is ignored here, so only the Ok button (Close) leaves it. Types follow the drop
/// cards: 0 piastres, 1 rubies, 2 mana.
/// </summary>
public class RewardDialog : BaseUIMenu {

	[SerializeField]
	private GameObject[] rewardIcons;

	[SerializeField]
	private TextMeshProUGUI amountText;

	private void Awake() {
		if (string.IsNullOrEmpty(menuId)) {
			menuId = "reward";
		}
	}

	public void Show(int rewardType, int amount) {
		base.Show(false);

		for (int i = 0; i < rewardIcons.Length; i++) {
			rewardIcons[i].SetActive(i == rewardType);
		}
		amountText.text = "+" + amount;

		if (rewardType == 0) {
			float money = SecurePlayerPrefs.HasKey("money") ? SecurePlayerPrefs.GetFloat("money") : 0f;
			SecurePlayerPrefs.SetFloat("money", money + amount);
			AnalyticsEventsHandler.TrackCurrencyReceive("Piastre", amount, "Reward", "reward dialog");
		} else if (rewardType == 1) {
			float ruby = SecurePlayerPrefs.HasKey("ruby") ? SecurePlayerPrefs.GetFloat("ruby") : 0f;
			SecurePlayerPrefs.SetFloat("ruby", ruby + amount);
			AnalyticsEventsHandler.TrackCurrencyReceive("Ruby", amount, "Reward", "reward dialog");
		} else if (rewardType == 2) {
			int mana = SecurePlayerPrefs.HasKey("current_mana") ? SecurePlayerPrefs.GetInt("current_mana") : 0;
			SecurePlayerPrefs.SetInt("current_mana", mana + amount);
		}

		if (escHandler != null) {
			escHandler.topPanel.RefreshCurrency();
		}
		sfxManager.PlayRewardSound();
	}

	/// <summary>
	/// Ok button: hides the popup and takes it off the back stack.
	/// </summary>
	public void Close() {
		if (!visible) {
			return;
		}
		Hide();
		EscHandlerMainMenu mainEscHandler = escHandler as EscHandlerMainMenu;
		if (mainEscHandler != null && mainEscHandler.GetCurrentVisibleScreenId().Equals(menuId)) {
			mainEscHandler.RemoveTopElementFromStack();
		}
	}
}
