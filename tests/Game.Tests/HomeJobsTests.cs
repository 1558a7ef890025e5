/*
 * Plays the game headlessly through TestGame and checks the jobs a player does around the harbour.
 * Each test seeds saved state through SecurePlayerPrefs, runs script commands (wait, call, key,
 * tap, drag, app pause and resume) and then checks the text dump from game.Host.Show(), live
 * engine objects or saved keys. Calling game.Host.Start() again restarts the game inside the same
 * TestGame with the saved keys kept, which is how persistence across runs is checked.
 * EngineHost.Reset followed by AppRestart.Restore models the phone killing the process. The
 * Facebook login token outlives a game, so the test that logs in clears it in a finally block.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using AppodealAds.Unity.Api;
using SecPlayerPrefs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The home jobs: start-up, home entry, map, menus and back button, top panel and settings, lives, missions.</summary>
	public class HomeJobsTests
	{
		/// <summary>A player who has entered a name and read the first story, with the tutorials done.</summary>
		static void SetUpPlayer(int level = 1, int stars = 0)
		{
			// The defaults give level 1 with no stars; S5 passes 4 and 7 and reads them back from
			// the top panel.
			TestGame.SaveReturningPlayer(level, stars);
		}

		/// <summary>A tap on the middle of the active screen object of that name (the canvas spans the screen from its centre).</summary>
		static string TapOn(string name)
		{
			// First throws if no active object has that name, so a tap on a hidden button fails
			// the test at once instead of landing on empty space.
			GameObject target = EngineHost.AllObjects().First(o => o.activeInHierarchy && o.name == name);
			Vector3 at = target.transform.position;
			// Shifting by half of 1920x1080 turns a centre-origin position into screen pixels: a
			// position of (-765, -380) becomes "tap 195 160". InvariantCulture keeps the decimal
			// separator a dot, so the command reads the same when a test switches the culture to
			// fi-FI.
			return "tap " + (at.x + 960f).ToString(CultureInfo.InvariantCulture) + " " + (at.y + 540f).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gives the moment that lies the given span before now, encoded with ToBinary as a decimal
		/// string; this is the form the tests store in life_regeneration_start_time.
		/// </summary>
		static string Ago(TimeSpan span)
		{
			// DateTime.Now is local time, so the binary value also carries the Local kind.
			return (DateTime.Now - span).ToBinary().ToString(CultureInfo.InvariantCulture);
		}

		// ---- S1 ----

		[Fact]
		public void S1_LoadingShowsTheQuickFightAndLoadsItsTargetAndTheSdksStartOnce()
		{
			using (TestGame game = new TestGame())
			{
				// These two keys make the loading screen carry the quick-fight label and then load
				// the Map scene instead of the usual next scene.
				SecurePlayerPrefs.SetBool("quick_fight_flag", true);
				SecurePlayerPrefs.SetString("load_lvl", "Map");
				game.Run("wait 0.4");
				Assert.Contains("text lvlText: Quick fight", game.Host.Show());
				game.Run("wait 2.6");
				Assert.Contains("scene: Map", game.Host.Show());
				// The number of SDK initialize calls after the first start is kept, so the later
				// check can show that the reset adds none.
				int initialized = Appodeal.Calls.Count(c => c.StartsWith("initialize("));

				// The debug reset wipes the saved state and starts again from the first scene, whose SDK object is a copy.
				game.Run("call FbLogin.Reset", "wait 0.1");
				Assert.Contains("scene: InitScene", game.Host.Show());
				// Single fails if the restart left two copies of the SDK's init object alive.
				Assert.Single(UnityEngine.Object.FindObjectsOfType<AppodealInitScript>());
				Assert.Equal(initialized, Appodeal.Calls.Count(c => c.StartsWith("initialize(")));
				game.Run("wait 0.4");
				// After the wipe the loading text falls back to level 0.
				Assert.Contains("text lvlText: Level 0", game.Host.Show());
			}
		}

		// ---- S2 ----

		[Fact]
		public void S2_FirstEntryRefusesAnEmptyNameSavesTheNameThenGivesTheDailyReward()
		{
			using (TestGame game = new TestGame())
			{
				// The game was opened once before, on an earlier day.
				SecurePlayerPrefs.SetBool("first_enter_ever", true);
				// Confirm is called before any name has been typed, so the empty-name error must
				// show and the menu must stay open.
				game.Run("wait 3", "call InputNicknameMenu.Confirm");
				string refused = game.Host.Show();
				Assert.Contains("InputNicknameMenu(input_nickname)", refused);
				Assert.Contains("text Error: Please type a nickname.", refused);

				// OnNicknameChanged takes the typed text as its argument, here the single word
				// Captain.
				game.Run("call InputNicknameMenu.OnNicknameChanged Captain", "call InputNicknameMenu.Confirm", "wait 0.5");
				string daily = game.Host.Show();
				Assert.Contains("text Nickname: Captain", daily);
				Assert.Contains("DailyRewardMenu(daily_reward)", daily);
				Assert.Contains("text Day: Day 1", daily);
				Assert.Equal("Captain", SecurePlayerPrefs.GetString("nickname"));

				game.Run("call DailyRewardMenu.Claim", "wait 0.5");
				Assert.Contains("piastres: 100", game.Host.Show());
				// The claim pays 100 piastres and moves the saved reward index from 0 to 1, so the
				// next day shows Day 2.
				Assert.Equal(1, SecurePlayerPrefs.GetInt("daily_reward_idx"));
			}
		}

		[Fact]
		public void S2_AfterAWonLeagueTheResultTheLevelUpAndTheRatePromptShowBeforeTheHarbour()
		{
			using (TestGame game = new TestGame())
			{
				// Ten stars at level 1 make start-up open the league-end screen first.
				SetUpPlayer(1, 10);
				// With dont_remind_rate removed, the rate prompt is allowed to appear.
				SecurePlayerPrefs.DeleteKey("dont_remind_rate");
				game.Run("wait 3");
				string result = game.Host.Show();
				Assert.Contains("LeagueEndMenuScript(league_end)", result);
				Assert.Contains("text Title: League 1 is over", result);

				game.Run("call LeagueEndMenuScript.Hide", "wait 8");
				// The loop advances the story dialog one line at a time. It stops as soon as no
				// dialog shows, and after 10 lines at most, so a dialog that never closes cannot
				// hang the test.
				for (int line = 0; line < 10 && game.Host.Show().Contains("DialogsMenu(dialog)"); line++)
				{
					game.Run("call DialogsMenu.Next", "wait 0.5");
				}
				string rate = game.Host.Show();
				Assert.Contains("RateDialogScript(rate)", rate);
				// The rate prompt must come before the map, and by then the level has gone from 1
				// to 2.
				Assert.DoesNotContain("MapUIScript(map)", rate);
				Assert.Contains("text Level: 2", rate);

				game.Run("call RateDialogScript.DontRateDontRemember", "call RateDialogScript.Hide", "wait 1");
				Assert.Contains("HarborUIScript(harbor)", game.Host.Show());
			}
		}

		[Fact]
		public void DailyRewardAdvancesOnTheNextDayAndStartsOverAfterAMissedDay()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				string format = "yyyy-MM-dd HH:mm";
				// A last run on the day before with index 3 shows Day 4, one past the saved index.
				SecurePlayerPrefs.SetString("last_run_time", DateTime.Today.AddDays(-1).ToString(format, CultureInfo.InvariantCulture));
				SecurePlayerPrefs.SetInt("daily_reward_idx", 3);
				game.Run("wait 3");
				Assert.Contains("text Day: Day 4", game.Host.Show());

				// Three days back leaves days without a run, so the count starts over at Day 1.
				SecurePlayerPrefs.SetString("last_run_time", DateTime.Today.AddDays(-3).ToString(format, CultureInfo.InvariantCulture));
				game.Host.Start();
				game.Run("wait 3");
				Assert.Contains("text Day: Day 1", game.Host.Show());

				// A second start on the same day must not offer the reward again.
				game.Host.Start();
				game.Run("wait 3");
				Assert.DoesNotContain("DailyRewardMenu", game.Host.Show());
			}
		}

		// ---- S3 ----

		[Fact]
		public void S3_TheMapShowsTheLeagueAndFriendsAndTheCameraSlidesThereAndBack()
		{
			try
			{
				using (TestGame game = new TestGame())
				{
					SetUpPlayer(3);
					// The login happens in the first run; the restart that follows then starts
					// with the token already set.
					game.Run("wait 3", "call FbLogin.FBLogIn", "wait 1");
					// The game started again with Facebook logged in: the friends' markers come from the backend.
					game.Host.Start();
					game.Run("wait 3");
					// At least one friend marker must have been moved out from under the
					// FriendMarkers parent.
					Assert.Contains(UnityEngine.Object.FindObjectsOfType<FBFriendMapMarker>(), m => m.transform.parent.name != "FriendMarkers");
					MapLvlCircle current = UnityEngine.Object.FindObjectsOfType<MapLvlCircle>().Single(c => c.Level == 3);
					Transform marker = EngineHost.AllObjects().Single(o => o.name == "PlayerMarker").transform;
					// The player's marker must sit on the circle of level 3, the saved level, to
					// two decimal places.
					Assert.Equal(current.transform.position.x, marker.position.x, 2);

					// Going to the league table and back must leave the camera at y 0 with touch
					// panning enabled again.
					game.Run("call LeagueTableMenu.Show", "wait 1.5", "call MapUIScript.Show", "wait 1.5");
					Assert.Contains("MapUIScript(map)", game.Host.Show());
					Assert.Equal(0f, Camera.main.transform.position.y, 2);
					Assert.True(Camera.main.GetComponent<TouchCamera>().enabled);

					// Escape on the map opens the league table, which moves the camera down and
					// disables touch panning.
					game.Run("key Escape", "wait 1.5");
					Assert.Contains("LeagueTableMenu(league_table)", game.Host.Show());
					Assert.Equal(-6.91f, Camera.main.transform.position.y, 2);
					Assert.False(Camera.main.GetComponent<TouchCamera>().enabled);
				}
			}
			finally
			{
				// This runs even when an assertion fails, so a logged-in token never leaks into
				// the next test.
				LogOutOfFacebook();
			}
		}

		/// <summary>The Facebook stand-in keeps its user for the process, as the phone's Facebook app would: the next test starts logged out.</summary>
		static void LogOutOfFacebook()
		{
			// The static CurrentAccessToken property is set to null through reflection; the null
			// target is passed because the property is static.
			typeof(Facebook.Unity.AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
		}

		// ---- S4 ----

		[Fact]
		public void S4_EscapeClosesTheTopMenuAsksToExitAtTheHarbourAndPausesAFight()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				// Escape closes the menu on top, then asks to exit at the harbour, and a third
				// Escape dismisses that prompt.
				game.Run("wait 3", "call MissionsDialog.Show", "wait 0.5");
				Assert.Contains("MissionsDialog(missions)", game.Host.Show());
				game.Run("key Escape", "wait 0.5");
				string harbour = game.Host.Show();
				Assert.Contains("HarborUIScript(harbor)", harbour);
				Assert.DoesNotContain("MissionsDialog", harbour);
				game.Run("key Escape", "wait 0.5");
				Assert.Contains("BaseUIMenu(exit)", game.Host.Show());
				game.Run("key Escape", "wait 0.5");
				Assert.DoesNotContain("BaseUIMenu(exit)", game.Host.Show());

				// The 14-second wait covers loading the Gameplay scene, where Escape must open the
				// pause menu.
				game.Run("call LeagueTableMenu.Show", "wait 1.5", "call LeagueTableMenu.Fight", "wait 14");
				Assert.Contains("scene: Gameplay", game.Host.Show());
				game.Run("key Escape", "wait 0.5");
				Assert.Contains("PauseMenuScript(pause)", game.Host.Show());
			}
		}

		[Fact]
		public void S4_YesOnTheExitPromptEndsTheRun()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				game.Run("wait 3", "key Escape", "wait 0.5");
				Assert.Contains("BaseUIMenu(exit)", game.Host.Show());
				// The tap and a following show are fed straight to RunCommands. No scene line may
				// reach Output, because the Yes button must end the run before the show prints
				// anything.
				game.Host.RunCommands(new System.IO.StringReader(TapOn("YesButton") + "\nshow\n"));
				Assert.DoesNotContain("scene:", game.Output.ToString());
			}
		}

		// ---- S5 ----

		[Fact]
		public void S5_TopPanelShowsTheSavedStateAndTheSettingsPersistAndDriveTheNotifications()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer(4, 7);
				SecurePlayerPrefs.SetFloat("money", 1200f);
				SecurePlayerPrefs.SetFloat("ruby", 35f);
				game.Run("wait 3");
				string panel = game.Host.Show();
				// The currency line holds both amounts, 1200 piastres after sprite 0 and 35 rubies
				// after sprite 1, formatted as whole numbers.
				Assert.Contains("text Currency: <size=130%><sprite=\"button_icons\" index=0></size> 1200 <size=130%><sprite=\"button_icons\" index=1></size> 35", panel);
				Assert.Contains("text Nickname: Captain", panel);
				Assert.Contains("text Level: 4", panel);
				Assert.Contains("text Stars: 7", panel);

				// One toggle changes the sound mode from 0 to 1, which mutes the level music. The
				// other turns notifications off, so the pause schedules nothing.
				game.Run("call UiTopPanel.ToggleMusicSfxMode", "call UiTopPanel.ToggleNotifications", "app pause");
				Assert.Equal(1, SecurePlayerPrefs.GetInt("current_sfx_music_mode"));
				Assert.True(MusicControllerScript.instance.levelMusic.mute);
				Assert.False(SecurePlayerPrefs.GetBool("current_notification_mode"));
				Assert.Empty(NotificationManager.ScheduledNotifications);

				// With notifications back on, a pause schedules ten of them, the first 24 hours
				// later, and the next resume cancels them all.
				game.Run("app resume", "call UiTopPanel.ToggleNotifications", "app pause");
				Assert.Equal(10, NotificationManager.ScheduledNotifications.Count);
				Assert.Equal(TimeSpan.FromHours(24), NotificationManager.ScheduledNotifications[0].Delay);
				game.Run("app resume");
				Assert.Empty(NotificationManager.ScheduledNotifications);
			}
		}

		[Fact]
		public void S5_TheSettingsShowAtTheHarbourReachedAfterTheNameAndTheStory()
		{
			using (TestGame game = new TestGame())
			{
				// No returning player is seeded here, so the start goes through name entry and the
				// opening story before reaching the harbour.
				game.Run("wait 3", "call InputNicknameMenu.OnNicknameChanged Captain", "call InputNicknameMenu.Confirm", "wait 0.5");
				for (int line = 0; line < 10 && game.Host.Show().Contains("DialogsMenu(dialog)"); line++)
				{
					game.Run("call DialogsMenu.Next", "wait 0.5");
				}
				game.Run("wait 1");
				Assert.Contains("HarborUIScript(harbor)", game.Host.Show());
				// The settings buttons must be visible, which is read from the top panel
				// Animator's SettingsBtnsVisible flag.
				Assert.True(UnityEngine.Object.FindObjectOfType<UiTopPanel>().GetComponent<Animator>().GetBool("SettingsBtnsVisible"));
			}
		}

		[Fact]
		public void S5_WithNotificationsOffLeavingTheAppStillSavesTheAchievements()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				// Notifications are off, yet the pause must still write the achievement progress.
				SecurePlayerPrefs.SetBool("current_notification_mode", false);
				game.Run("wait 3", "call LeagueTableMenu.Show", "wait 1.5", "call LeagueTableMenu.Fight", "wait 14");
				// The first live enemy is killed directly with 1000 damage, so the kill counter
				// reaches 1 without any aiming.
				SpecialEffectsHelper.generator.currentPatternScript.GetAliveEnemies()[0].GetComponent<HealthScript>().Damage(1000f, 0f, 503);
				game.Run("key Escape", "wait 0.5", "call PauseMenuScript.ToMainMenu", "wait 6", "app pause");
				Assert.Contains("\"enemiesKilled\":1,", SecurePlayerPrefs.GetString("achievements_progress"));
			}
		}

		[Fact]
		public void WithNoLivesLeftTheLivesFullNotificationIsDueWhenTheLastBottleRefills()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				SecurePlayerPrefs.SetInt("life_count", 0);
				SecurePlayerPrefs.SetString("life_regeneration_start_time", Ago(TimeSpan.FromMinutes(10)));
				game.Run("wait 3", "app pause");
				// The lives-full message is expected to be the last notification scheduled.
				NotificationManager.Scheduled full = NotificationManager.ScheduledNotifications.Last();
				Assert.Contains("rum bottles are full", full.Message);
				// Five periods of 40 minutes from the start, 10 of which have passed (and a minute's margin).
				Assert.InRange(full.Delay.TotalMinutes, 190.5, 191.5);
			}
		}

		// ---- S6 ----

		[Fact]
		public void S6_LivesRegenerateWhileClosedAndRefillForAVideoAndForRubies()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				SecurePlayerPrefs.SetInt("life_count", 2);
				// Two lives with regeneration started 50 minutes ago: one 40-minute period has
				// passed, which gives 3 lives. That leaves 30 minutes on the next period, minus
				// the 3-second wait, so the timer reads 29:5x.
				SecurePlayerPrefs.SetString("life_regeneration_start_time", Ago(TimeSpan.FromMinutes(50)));
				SecurePlayerPrefs.SetFloat("ruby", 5f);
				game.Run("wait 3");
				string regenerated = game.Host.Show();
				Assert.Contains("lives: 3", regenerated);
				Assert.Contains("text NextLifeIn: 29:5", regenerated);

				// Watching the ad adds one life, from 3 to 4.
				game.Run("call LifeRefillDialog.Show", "call LifeHandlerScript.RefillLifeForAds", "wait 1.5");
				Assert.Contains("lives: 4", game.Host.Show());

				// Five rubies are too few to refill, so the not-enough-currency menu opens and the
				// count stays at 4.
				game.Run(TapOn("RefillAll"), "wait 0.5");
				string tooFew = game.Host.Show();
				Assert.Contains("NotEnoughCurrencyMenu(not_enough_currency)", tooFew);
				Assert.Contains("lives: 4", tooFew);

				SecurePlayerPrefs.SetFloat("ruby", 15f);
				// Escape closes the not-enough-currency menu first. With 15 rubies the refill then
				// goes through, filling lives to 5 and leaving 5 rubies.
				game.Run("key Escape", "wait 0.5", TapOn("RefillAll"), "wait 0.5");
				string refilled = game.Host.Show();
				Assert.Contains("lives: 5", refilled);
				Assert.Contains("text LifeCount: 5", refilled);
				Assert.Contains("rubies: 5", refilled);
			}
		}

		[Fact]
		public void S6_ARefillShowsTheNewLifeCountAndRubiesAtOnce()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				SecurePlayerPrefs.SetInt("life_count", 3);
				SecurePlayerPrefs.SetFloat("ruby", 30f);
				game.Run("wait 3", "call LifeRefillDialog.Show", "wait 0.5");
				// The seven-second wait covers the video reward, after which the dialog's own
				// count must already read 4.
				game.Run(TapOn("RefillForVideo"), "wait 7");
				Assert.Contains("text LifeCount: 4", game.Host.Show());

				game.Run(TapOn("RefillAll"), "wait 0.5");
				// The refill takes the top panel from 30 to 20 rubies, and the panel shows this
				// without being reopened.
				Assert.Contains("index=1></size> 20", game.Host.Show());
			}
		}

		[Fact]
		public void S6_AFightLeftForTheBackgroundAndClosedCostsALife()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				game.Run("wait 3", "call LeagueTableMenu.Show", "wait 1.5", "call LeagueTableMenu.Fight", "wait 14", "app pause");
				Assert.Contains("scene: Gameplay", game.Host.Show());
				// The phone closes the game while it is in the background; started again, it goes back to a
				// fight, and the life is taken when the player is back in the harbour.
				EngineHost.Reset();
				// Reset and Restore together model the phone killing the process while the game is
				// in the background; Start then runs it from scratch.
				AppRestart.Restore();
				game.Host.Start();
				game.Run("wait 14");
				// Back in the fight the life has not been taken yet; it goes when the player
				// returns to the harbour, from 5 to 4.
				Assert.Contains("lives: 5", game.Host.Show());
				// Its missions are loaded again, so a kill counts.
				SpecialEffectsHelper.generator.currentPatternScript.GetAliveEnemies()[0].GetComponent<HealthScript>().Damage(1000f, 0f, 503);
				game.Run("key Escape", "wait 0.5", "call PauseMenuScript.ToMainMenu", "wait 6");
				string harbour = game.Host.Show();
				Assert.Contains("scene: Map", harbour);
				Assert.Contains("lives: 4", harbour);
			}
		}

		// ---- S7 ----

		[Fact]
		public void S7_MissionsAdvanceWithPlayPayWhenClaimedRerollForAVideoAndRenewAfterADay()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				game.Run("wait 3", "call MissionsDialog.Show", "wait 0.5");
				string missions = game.Host.Show();
				for (int i = 0; i < 4; i++)
				{
					// All four mission slots start at zero progress.
					Assert.Contains("text Mission" + i + "Progress: 0 | ", missions);
				}
				// Claiming a mission not yet done pays nothing.
				game.Run("call MissionsDialog.ClaimRewardForMission Mission0");
				// The dump still shows no piastres or rubies, because nothing was paid.
				Assert.Contains("piastres: -  rubies: -", game.Host.Show());

				// Play completes the first mission (as the fight does, then saves on leaving it).
				int first = SecurePlayerPrefs.GetInt("active_mission1");
				// The mission in slot 1 and its target are read from saved keys, so raising its
				// progress by the full target completes it in one call.
				int target = SecurePlayerPrefs.GetInt("active_mission_target1");
				// Escape closes the dialog first, and SaveActiveMissions writes the progress
				// before the dialog reopens and reads it.
				game.Run("key Escape", "wait 0.5",
					"call MissionsControllerScript.IncrementMissionProgressIfActive " + first + " " + target,
					"call MissionsControllerScript.SaveActiveMissions",
					"call MissionsDialog.Show", "wait 0.5", "call MissionsDialog.ClaimRewardForMission Mission0", "wait 1");
				string claimed = game.Host.Show();
				// The reward is 15, paid in either currency.
				Assert.True(claimed.Contains("piastres: 15 ") || claimed.Contains("rubies: 15 "), claimed);
				Assert.False(MissionsControllerScript.GetActiveMissions().ContainsKey(first));
				// The first claim ends the claim tutorial, which goes back to the harbour.
				Assert.Contains("HarborUIScript(harbor)", claimed);

				game.Run("call MissionsDialog.Show", "wait 0.5");
				// After the claim only three missions are left, so the fourth row is gone until
				// UpdateMissions draws again.
				Assert.DoesNotContain("text Mission3Progress", game.Host.Show());
				game.Run("call MissionsDialog.UpdateMissions", "wait 1.5");
				Assert.Contains("text Mission3Progress: 0 | ", game.Host.Show());
				Assert.Equal(4, MissionsControllerScript.GetActiveMissions().Count);

				// A day later the missions are renewed when the harbour opens.
				string dayAgo = DateTime.Now.AddHours(-25).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
				SecurePlayerPrefs.SetString("last_missions_upd_time", dayAgo);
				SecurePlayerPrefs.SetInt("active_mission_progress1", 1);
				game.Host.Start();
				game.Run("wait 3");
				Assert.NotEqual(dayAgo, SecurePlayerPrefs.GetString("last_missions_upd_time"));
				// Renewal both rewrites the update time and sets the slot's progress back to 0,
				// while still keeping four missions.
				Assert.Equal(0, SecurePlayerPrefs.GetInt("active_mission_progress1"));
				Assert.Equal(4, MissionsControllerScript.GetActiveMissions().Count);
			}
		}

		[Fact]
		public void S7_AClaimAfterARerollPaysTheMissionInItsSlot()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				// With the claim tutorial marked learned, the first claim does not go back to the
				// harbour, so the dialog stays open for the reroll.
				SecurePlayerPrefs.SetBool("mission_claim_learned", true);
				game.Run("wait 3", "call MissionsDialog.Show", "wait 0.5");
				var first = MissionsControllerScript.GetActiveMissions().First();
				game.Run("call MissionsControllerScript.IncrementMissionProgressIfActive " + first.Key + " " + first.Value.target,
					"call MissionsDialog.ClaimRewardForMission Mission0", "wait 1", "call MissionsDialog.UpdateMissions", "wait 1.5");
				var rerolled = MissionsControllerScript.GetActiveMissions().First();
				game.Run("call MissionsControllerScript.IncrementMissionProgressIfActive " + rerolled.Key + " " + rerolled.Value.target,
					"call MissionsDialog.ClaimRewardForMission Mission0", "wait 1");
				Assert.False(MissionsControllerScript.GetActiveMissions().ContainsKey(rerolled.Key));
				// Two claims of 15 each make 30 across piastres and rubies. The second claim pays
				// the mission now in the first slot, not the one removed before.
				Assert.Equal(30, (int)(SecurePlayerPrefs.GetFloat("money") + SecurePlayerPrefs.GetFloat("ruby")));
			}
		}

		[Fact]
		public void S7_ARerollDrawsAMissionAgainWithTheSameTarget()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				game.Run("wait 3", "call MissionsDialog.Show", "wait 0.5");
				var before = MissionsControllerScript.GetActiveMissions().ToDictionary(m => m.Key, m => m.Value.target);
				game.Run(TapOn("RerollButton"), "wait 8");
				// Four of the five missions open at level 1 are drawn each time, so some come again.
				var again = MissionsControllerScript.GetActiveMissions().Where(m => before.ContainsKey(m.Key)).ToList();
				Assert.NotEmpty(again);
				// Any mission drawn again must keep the target it had before the reroll.
				Assert.All(again, m => Assert.Equal(before[m.Key], m.Value.target));
			}
		}

		[Fact]
		public void S7_MissionsSavedOnAPhoneThatWritesTimesWithDotsLoadOnTheNextStart()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				// The game was opened once before, so the daily reward's time is saved too.
				SecurePlayerPrefs.SetBool("first_enter_ever", true);
				// The culture is set before each run, so both the save and the load happen under
				// fi-FI, where times are written with dots.
				CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
				game.Run("wait 3");
				game.Host.Start();
				CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
				game.Run("wait 3");
				// Loading the saved times must not throw, and all four missions must still be
				// active.
				Assert.DoesNotContain("Exception", game.Output.ToString());
				Assert.Equal(4, MissionsControllerScript.GetActiveMissions().Count);
			}
		}

		// ---- S9 ----

		[Fact]
		public void S9_AfterTheGameStartsAgainTheSwapBringsAnotherOpponent()
		{
			using (TestGame game = new TestGame())
			{
				SetUpPlayer();
				game.Run("wait 3", "call QuickFightMenuScript.Show", "wait 2");
				// The opponent's nickname is kept from the first run, before the simulated process
				// kill.
				string kept = BackendCommunicationHandler.instance.QuickFightOpponent.NickName;
				EngineHost.Reset();
				AppRestart.Restore();
				game.Host.Start();
				game.Run("wait 3", "call QuickFightMenuScript.Show", "wait 2");
				// After the restart the same opponent is shown; only the swap button may change
				// it.
				Assert.Contains("text OpponentNickname: " + kept, game.Host.Show());

				game.Run(TapOn("ChangeOpponentButton"), "wait 8");
				Assert.NotEqual(kept, BackendCommunicationHandler.instance.QuickFightOpponent.NickName);
			}
		}
	}
}
