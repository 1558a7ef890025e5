using UnityEngine;
using TMPro;
using SecPlayerPrefs;
using SmartLocalization;

/// <summary>
/// Daily reward of a 7-day round (menuId "daily_reward"). MapSceneManager sets CurrentDay (1..7)
/// before Show; the day's piastres and rubies are paid when the player takes them (Claim), and the
/// map sequence then goes on. The back key is ignored here.
/// </summary>
public class DailyRewardMenu : BaseUIMenu {

	[SerializeField]
	private int[] piastresPerDay = { 100, 150, 200, 250, 300, 400, 500 };

	[SerializeField]
	private int[] rubiesPerDay = { 0, 0, 0, 0, 0, 0, 10 };

	/// <summary>
	/// One mark per day: days already taken this round, and the day of today.
	/// </summary>
	[SerializeField]
	private GameObject[] dayTakenMarks;

	[SerializeField]
	private GameObject[] dayCurrentMarks;

	[SerializeField]
	private TextMeshProUGUI dayText;

	[SerializeField]
	private TextMeshProUGUI rewardText;

	private int currentDay;

	private bool claimed;

	public int CurrentDay {
		get {
			return currentDay;
		}
		set {
			currentDay = value;
		}
	}

	private void Awake() {
		if (string.IsNullOrEmpty(menuId)) {
			menuId = "daily_reward";
		}
	}

	public override void Show(bool goingBack = false) {
		if (visible) {
			return;
		}
		base.Show(goingBack);
		claimed = false;

		// Without a day set, the stored index is used; it holds 0 once day 7 was given.
		if (currentDay <= 0) {
			currentDay = 1;
			if (SecurePlayerPrefs.HasKey("daily_reward_idx")) {
				currentDay = SecurePlayerPrefs.GetInt("daily_reward_idx");
				if (currentDay <= 0) {
					currentDay = piastresPerDay.Length;
				}
			}
		}
		int idx = DayIdx();

		for (int i = 0; i < dayTakenMarks.Length; i++) {
			dayTakenMarks[i].SetActive(i < idx);
		}
		for (int i = 0; i < dayCurrentMarks.Length; i++) {
			dayCurrentMarks[i].SetActive(i == idx);
		}

		dayText.text = LanguageManager.Instance.GetTextValue("daily_reward_day") + " " + (idx + 1);
		string reward = string.Empty;
		if (piastresPerDay[idx] > 0) {
			reward += "<sprite=\"button_icons\" index=0> " + piastresPerDay[idx];
		}
		if (rubiesPerDay[idx] > 0) {
			reward += (reward.Length > 0 ? " " : string.Empty) + "<sprite=\"button_icons\" index=1> " + rubiesPerDay[idx];
		}
		rewardText.text = reward;
	}

	/// <summary>
	/// Take button: pays the day's reward once, then closes and continues the map sequence.
	/// </summary>
	public void Claim() {
		if (!visible || claimed) {
			return;
		}
		claimed = true;
		int idx = DayIdx();

		if (piastresPerDay[idx] > 0) {
			float money = SecurePlayerPrefs.HasKey("money") ? SecurePlayerPrefs.GetFloat("money") : 0f;
			SecurePlayerPrefs.SetFloat("money", money + piastresPerDay[idx]);
			AnalyticsEventsHandler.TrackCurrencyReceive("Piastre", piastresPerDay[idx], "DailyReward", "day " + (idx + 1));
		}
		if (rubiesPerDay[idx] > 0) {
			float ruby = SecurePlayerPrefs.HasKey("ruby") ? SecurePlayerPrefs.GetFloat("ruby") : 0f;
			SecurePlayerPrefs.SetFloat("ruby", ruby + rubiesPerDay[idx]);
			AnalyticsEventsHandler.TrackCurrencyReceive("Ruby", rubiesPerDay[idx], "DailyReward", "day " + (idx + 1));
		}
		escHandler.topPanel.RefreshCurrency();
		sfxManager.PlayRewardSound();

		Hide();
		currentDay = 0;
		EscHandlerMainMenu mainEscHandler = escHandler as EscHandlerMainMenu;
		if (mainEscHandler != null) {
			mainEscHandler.PendingScreenClosed(this);
		}
	}

	private int DayIdx() {
		int days = Mathf.Min(piastresPerDay.Length, rubiesPerDay.Length);
		int idx = (currentDay - 1) % days;
		return idx < 0 ? 0 : idx;
	}
}
