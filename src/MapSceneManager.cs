/*
 * Prepares the map scene on load and then shows pending screens one at a time after gameplay.
 * Awake reads saved progress from SecurePlayerPrefs, sets up the camera, language and music,
 * rebuilds the map, starts backend requests and raises a must-show flag for each pending item.
 * ShowStuffAfterGameplay shows the first pending item by a fixed priority and clears its flag, so
 * repeated calls walk through the items and end by opening the harbor. A backend league-timeout
 * event sets the league-result flag and replays this sequence when the harbor is on screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SecPlayerPrefs;
using SmartLocalization;
using UnityEngine;

public class MapSceneManager : MonoBehaviour
{
	private void Awake ()
	{	if (Application.systemLanguage == SystemLanguage.Russian ||
				Application.systemLanguage == SystemLanguage.Ukrainian ||
				Application.systemLanguage == SystemLanguage.Belarusian) {
			// Russian, Ukrainian and Belarusian device languages all use the "ru" localization.
			LanguageManager.Instance.ChangeLanguage ("ru");
		}
		mCamera = Camera.main;

		// On screens wider than about 16:9 the size shrinks with the aspect ratio: at aspect 2.0
		// it becomes 5.77 / 2 = 2.885.
		if (Camera.main.aspect > 1.78f) {
			mCamera.orthographicSize = 5.77f / mCamera.aspect;
		}

		// A time scale of 1 runs the map at normal speed whatever value was set before.
		Time.timeScale = 1;

		if (object.ReferenceEquals (MusicControllerScript.instance, null) == false) {
			MusicControllerScript.instance.PlayMenuMusic ();	 
			MusicControllerScript.instance.PauseLevelMusic ();
		}

		justUpdatedHull = InventoryScript.InventoryHullData.DefaultValue();
		justUpdatedWeapon = InventoryScript.InventoryWeaponData.DefaultValue();

		InventoryScript.RefreshLootboxes ();

		mustShowNicknameInput = !SecurePlayerPrefs.HasKey("nickname");
		CalculateCurrentDailyRewardDay ();

		// The league defaults to 1. Before the first level-up screen it is 0 and the stored level
		// is set to 1; after that screen it follows the stored level.
		MapLvlCircle.currentLeague = 1;
		if (!SecurePlayerPrefs.HasKey ("lvlup1_shown")) {
			MapLvlCircle.currentLeague = 0;
			SecurePlayerPrefs.SetInt ("current_avatar_lvl", 1);
		} else if (SecurePlayerPrefs.HasKey ("current_avatar_lvl")) {
			MapLvlCircle.currentLeague = SecurePlayerPrefs.GetInt ("current_avatar_lvl");
		}

		escHandler.gameMap.RebuildMap();
		BackendCommunicationHandler.CheckStarsGoal();
		mustShowPrevLeagueResult = SecurePlayerPrefs.HasKey ("prev_league_result");
		// This is a static event, and OnDestroy unsubscribes so the handler is not called on this
		// object after it is destroyed.
		BackendCommunicationHandler.OnLeagueEndedByTimeout += LeagueEndedByTimeout;

		// Backend loads wait until a nickname exists.
		if (!mustShowNicknameInput) {
			BackendCommunicationHandler.instance.LoadLeagueHighscores ();
			BackendCommunicationHandler.instance.LoadQuickFightOpponent ();
		}

		currentAvatarLevel = 1;
		if (SecurePlayerPrefs.HasKey ("current_avatar_lvl")) {
			currentAvatarLevel = SecurePlayerPrefs.GetInt ("current_avatar_lvl");
		}

		int unspentAbPoints = 0;
		if (SecurePlayerPrefs.HasKey ("unspent_ability_points")) {
			unspentAbPoints = SecurePlayerPrefs.GetInt ("unspent_ability_points");
		}

		mustShowCapAbility = unspentAbPoints > 0;

		// The rate prompt is offered once per level reached after the first, until the player
		// rates or asks not to be reminded.
		mustShowRate = currentAvatarLevel > 1 && !SecurePlayerPrefs.HasKey ("dont_remind_rate") && !SecurePlayerPrefs.HasKey ("lvl_" + currentAvatarLevel + "_rate_prompt_shown");

		escHandler.topPanel.SetCurrentAvatarLvl (currentAvatarLevel);
		escHandler.topPanel.RefreshStarsCount (-1);

		// Shown once for each level that has a map dialog; the per-level key records that it was
		// shown.
		mustShowDialog = escHandler.dialogsMenu.HasMapDialogAfterLvl(currentAvatarLevel) && !SecurePlayerPrefs.HasKey("dialog_after_" + currentAvatarLevel + "_showed");

		EscHandlerMainMenu.InStartQuickFightTutor = !SecurePlayerPrefs.HasKey("quickfight_tutr_complete");

		HarborUIScript.newLootboxesIdxes = new System.Collections.Generic.List<int>();

		// A new lootbox index saved in prefs is moved into the list and deleted, so it is queued
		// only once.
		if (SecurePlayerPrefs.HasKey ("new_lootbox_idx")) {
			HarborUIScript.newLootboxesIdxes.Add(SecurePlayerPrefs.GetInt("new_lootbox_idx"));
			SecurePlayerPrefs.DeleteKey("new_lootbox_idx");
		}

		escHandler.harborUi.RefreshLootboxes (true);

		// The level-up screen and start-league tutorial are queued only after both the quick-fight
		// and box-opening tutorials are done and no item-install tutorial is pending.
		if (SecurePlayerPrefs.HasKey ("quickfight_tutr_complete") && 
				SecurePlayerPrefs.HasKey ("open_box_tutor_complete") &&
				!SecurePlayerPrefs.HasKey ("show_item_install_tutor")) {

			if (!SecurePlayerPrefs.HasKey ("lvlup1_shown")) {
				mustShowLvlUp = true;
			}

			if (!SecurePlayerPrefs.HasKey ("start_lvl_tutorial_complete")) {
				EscHandlerMainMenu.InStartLeagueTutor = true;
			}
		}
	}

	private void CalculateCurrentDailyRewardDay () {
		// The time is cut to midnight, so diff counts whole days between run dates.
		DateTime now = DateTime.Now;
		now = now.Date + new TimeSpan (0, 0, 0);
		string format = "yyyy-MM-dd HH:mm";

		dailyRewardDay = -1;
		if (SecurePlayerPrefs.HasKey ("last_run_time")) {
			DateTime lastRunDateTime = DateTime.ParseExact (SecurePlayerPrefs.GetString("last_run_time"), format, CultureInfo.InvariantCulture);
			double diff = (now - lastRunDateTime).TotalHours;
			// For example, a last run yesterday with stored index 3 gives day 4. Two or more days
			// away restarts at 1, and the same day leaves -1, so no reward is shown.
			if (diff >= 24.0d && diff < 48.0d) {
				// next day hurray!
				if (SecurePlayerPrefs.HasKey ("daily_reward_idx")) {
					dailyRewardDay = SecurePlayerPrefs.GetInt ("daily_reward_idx");
				}
				dailyRewardDay++;
			} else if (diff >= 48.0d) {
				// new reward circle
				dailyRewardDay = 1;
			}
		} else if (SecurePlayerPrefs.HasKey ("first_enter_ever")) {
			// No last run time but the seen-before flag means day 1; a true first run only sets
			// that flag.
			dailyRewardDay = 1;
		} else {
			// possibly the first enter ever
			SecurePlayerPrefs.SetBool ("first_enter_ever", true);
		}

		if (dailyRewardDay > 0) {
			mustShowDailyReward = true;
			SecurePlayerPrefs.SetInt ("daily_reward_idx", dailyRewardDay);
			// Day 7 stores 0, so the next day's increment starts the cycle again at 1.
			if (dailyRewardDay == 7) {
				SecurePlayerPrefs.SetInt ("daily_reward_idx", 0);
			}
			// Saved only when a reward is due, so the day count is measured from the last rewarded
			// date.
			SecurePlayerPrefs.SetString ("last_run_time", now.ToString (format, CultureInfo.InvariantCulture));
		}
	}

	private void ShowDailyReward () {
		mustShowDailyReward = false;
		escHandler.dailyRewardMenu.CurrentDay = dailyRewardDay;
		escHandler.dailyRewardMenu.Show ();
	}

	public static int mustShowLootboxOpenByIdx = -1;

	public void ShowStuffAfterGameplay () {
		// Each queued new lootbox holds the sequence for 2 s, so two entries delay it by 4 s.
		if (HarborUIScript.newLootboxesIdxes.Count > 0) {
			HarborUIScript.newLootboxesIdxes.RemoveAt(0);
			Invoke ("ShowStuffAfterGameplay", 2.0f);
			return;
		}
		// The ability deck is filled once, on the first pass through.
		if (!abilitesLoaded) {
			AbilityDeckElement.capAbility = escHandler.capAbilities;
			escHandler.abilityPanel.UpdateAbilityDeck ();
			abilitesLoaded = true;
		}
		// Priority order is nickname, daily reward, opened lootbox, league result, level up, map
		// dialog, rate prompt, and then the harbor.
		if (mustShowNicknameInput) {
			mustShowNicknameInput = false;
			escHandler.inputNickMenu.Show ();
		} else if (mustShowDailyReward) {
			ShowDailyReward ();
		} else if (mustShowLootboxOpenByIdx >= 0) {
			escHandler.TapOnOpenedLootboxMenu.SetLootboxIdx (mustShowLootboxOpenByIdx, true);
			escHandler.TapOnOpenedLootboxMenu.Show ();
			// -1 means no lootbox is waiting to be opened.
			mustShowLootboxOpenByIdx = -1;
		} else if (mustShowPrevLeagueResult) {
			mustShowPrevLeagueResult = false;
			escHandler.LeagueEndMenu.Show ();
		} else if (mustShowLvlUp) {
			mustShowLvlUp = false;
			escHandler.mapUi.ShowLvlUp ();
			// Stored so the first level-up is not queued again on later loads.
			SecurePlayerPrefs.SetBool ("lvlup1_shown", true);
		} else if (mustShowDialog) {
			ShowDialog ();
		} else if (mustShowRate) {
			ShowRateDialog ();
		} else {
			if (SecurePlayerPrefs.HasKey ("show_item_install_tutor")) {
				EscHandlerMainMenu.InSetupItemTutorial = true;
			}

			if (leagueEndByTimeoutSequence) {
				leagueEndByTimeoutSequence = false;
			}		

			// Marks the sequence as finished; TryShowLeagueEndByTimeoutIfNeeded waits for this.
			EscHandlerMainMenu.RequiredStuffShown = true;
			escHandler.harborUi.Show ();
		}
	}

	public void ShowStuffAfterGameplayWithDelay(float delay) {
		Invoke("ShowStuffAfterGameplay", delay);
	}

	private void ShowDialog () {
		mustShowDialog = false;
		escHandler.dialogsMenu.ShowMapDialogByLvl (currentAvatarLevel);
		SecurePlayerPrefs.SetBool ("dialog_after_" + currentAvatarLevel + "_showed", true);
	}

	private void ShowRateDialog () {
		mustShowRate = false;
		escHandler.rateDialog.Show ();
		SecurePlayerPrefs.SetBool ("lvl_" + currentAvatarLevel + "_rate_prompt_shown", true);
	}

	public void Exit () {
		Application.Quit ();
	}

	private void LeagueEndedByTimeout () {
		mustShowPrevLeagueResult = true;
		if (SecurePlayerPrefs.HasKey ("current_avatar_lvl")) {
			currentAvatarLevel = SecurePlayerPrefs.GetInt ("current_avatar_lvl");
		}
		escHandler.topPanel.SetCurrentAvatarLvl (currentAvatarLevel);
		escHandler.topPanel.RefreshStarsCount (-1);

		mustShowLvlUp = SecurePlayerPrefs.HasKey ("must_show_lvl_up");
		int unspentAbPoints = 0;
		if (SecurePlayerPrefs.HasKey ("unspent_ability_points")) {
			unspentAbPoints = SecurePlayerPrefs.GetInt ("unspent_ability_points");
		}
		mustShowCapAbility = unspentAbPoints > 0;

		string currentScreenName = escHandler.GetCurrentVisibleScreenId ();
		// On the league table screen it goes back one screen; elsewhere the result is shown only
		// if the harbor is visible.
		if (currentScreenName.Equals ("league_table")) {
			// goto back
			escHandler.BackByStack();
		} else {
			TryShowLeagueEndByTimeoutIfNeeded ();
		}
		BackendCommunicationHandler.instance.LoadLeagueHighscores ();
	}

	public void TryShowLeagueEndByTimeoutIfNeeded () {
		// Runs only after the first sequence has ended, with a result pending, no replay already
		// running, and the harbor on screen.
		if (!EscHandlerMainMenu.RequiredStuffShown || !mustShowPrevLeagueResult || leagueEndByTimeoutSequence) {
			return;
		}

		string currentScreenName = escHandler.GetCurrentVisibleScreenId ();
		if (!currentScreenName.Equals ("harbor")) {
			return;
		}

		leagueEndByTimeoutSequence = true;
		// Clearing RequiredStuffShown and replaying the sequence shows any pending items, the
		// league result among them, and ends at the harbor, where the replay flag is cleared.
		EscHandlerMainMenu.RequiredStuffShown = false;
		ShowStuffAfterGameplay ();
	}

	private void OnDestroy () {
		BackendCommunicationHandler.OnLeagueEndedByTimeout -= LeagueEndedByTimeout;
	}

	[SerializeField]
	private EscHandlerMainMenu escHandler;

	[SerializeField]
	private Transform harborStuff;

	public static InventoryScript.InventoryHullData justUpdatedHull;
	public static InventoryScript.InventoryWeaponData justUpdatedWeapon;

	private Camera mCamera;

	private bool mustShowDailyReward = false;
	private bool mustShowCapAbility = false;
	private bool mustShowPrevLeagueResult = false;
	private bool mustShowDialog = false;
	private bool mustShowRate = false;
	private int dailyRewardDay;
	public static bool mustShowLvlUp;
	private bool mustShowNicknameInput;

	private bool abilitesLoaded = false;
	private int currentAvatarLevel;
	private bool leagueEndByTimeoutSequence; 
}
