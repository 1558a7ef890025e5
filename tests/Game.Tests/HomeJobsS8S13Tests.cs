using System;
using System.Linq;
using System.Reflection;
using Backend;
using GameAnalyticsSDK;
using SecPlayerPrefs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The home jobs S8-S13 run from the start as a player runs them: the league, the quick fight, the
	/// dialogs, Facebook, the analytics events and the captain's abilities.
	/// </summary>
	public class HomeJobsS8S13Tests : IDisposable
	{
		public HomeJobsS8S13Tests()
		{
			// Games of earlier tests end without their scenes' OnDestroy, so their handlers of the
			// backend client's static events are dropped here, as a restart of the app would.
			foreach (FieldInfo field in typeof(BackendCommunicationHandler).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			{
				if (field.FieldType == typeof(Action))
				{
					field.SetValue(null, null);
				}
			}
			BackendServer.Reset();
			GameAnalytics.Events.Clear();
			AppsFlyer.Calls.Clear();
		}

		/// <summary>The game's static flags that these jobs raise (tutorials, pending screens) go back to a new start's values.</summary>
		public void Dispose()
		{
			BackendServer.Reset();
			EscHandlerMainMenu.InStartQuickFightTutor = false;
			EscHandlerMainMenu.InStartLeagueTutor = false;
			EscHandlerMainMenu.InOpenLootboxTutorial = false;
			EscHandlerMainMenu.InSetupItemTutorial = false;
			EscHandlerMainMenu.RequiredStuffShown = false;
			MapSceneManager.mustShowLvlUp = false;
			MapSceneManager.mustShowLootboxOpenByIdx = -1;
			HarborUIScript.goingToMap = false;
		}

		/// <summary>A new player who has named the captain, read the first story and reached the harbour.</summary>
		static TestGame NewPlayerAtHarbour(Action beforeMap = null)
		{
			TestGame game = new TestGame();
			if (beforeMap != null)
			{
				beforeMap();
			}
			game.Run("wait 3", "call InputNicknameMenu.OnNicknameChanged Captain", "call InputNicknameMenu.Confirm", "wait 0.5");
			for (int line = 0; line < 10 && game.Host.Show().Contains("DialogsMenu(dialog)"); line++)
			{
				game.Run("call DialogsMenu.Next", "wait 0.5");
			}
			game.Run("wait 1");
			return game;
		}

		/// <summary>A player past the first level-up and the tutorials, with these trophies, back at the harbour.</summary>
		static TestGame LeaguePlayerAtHarbour(int trophies, bool dontRemindRate = false)
		{
			return NewPlayerAtHarbour(() =>
			{
				if (dontRemindRate)
				{
					SecurePlayerPrefs.SetInt("dont_remind_rate", 1);
				}
				SecurePlayerPrefs.SetInt("current_avatar_lvl", 1);
				SecurePlayerPrefs.SetBool("lvlup1_shown", true);
				SecurePlayerPrefs.SetBool("quickfight_tutr_complete", true);
				SecurePlayerPrefs.SetBool("open_box_tutor_complete", true);
				SecurePlayerPrefs.SetBool("start_lvl_tutorial_complete", true);
				SecurePlayerPrefs.SetInt("current_stars_count", trophies);
			});
		}

		static bool Active(string objectName)
		{
			return EngineHost.AllObjects().Any(o => o.activeInHierarchy && o.name == objectName);
		}

		static int Pref(string key)
		{
			return SecurePlayerPrefs.HasKey(key) ? SecurePlayerPrefs.GetInt(key) : 0;
		}

		// ---- S8 league ----

		/// <summary>The table from the backend with the player last and the row above as the next opponent; Fight starts that league fight.</summary>
		[Fact]
		public void S8LeagueTableLeadsToALeagueFightAgainstTheNextOpponent()
		{
			using (TestGame game = NewPlayerAtHarbour())
			{
				game.Run("call LeagueTableMenu.Show", "wait 2");
				string shown = game.Host.Show();
				Assert.Contains("LeagueTableMenu(league_table)", shown);
				Assert.Contains("text PlaceAndNick: 1  SaltyDog", shown);
				Assert.Contains("text PlaceAndNick: 13  Captain", shown);
				Assert.Contains("text playerPlaceAndNickname: 13  Captain", shown);
				Assert.Contains("text leagueTrophieGoal: 10", shown);
				string opponent = BackendCommunicationHandler.instance.LeagueHighscorePlayers[11].NickName;

				game.Run("call LeagueTableMenu.Fight", "wait 8");
				Assert.Contains("scene: Gameplay", game.Host.Show());
				BackendCommunicationHandler.ShipSetupData fought = JsonUtility.FromJson<BackendCommunicationHandler.ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup_mpopp"));
				Assert.Equal(opponent, fought.NickName);
				Assert.True(SecurePlayerPrefs.HasKey("unfinished_league_fight"));
				Assert.False(SecurePlayerPrefs.HasKey("quick_fight_flag"));
				// S12: the fight's start reaches the analytics as a league progression.
				Assert.Contains("progression:Start:League1", GameAnalytics.Events);
			}
		}

		/// <summary>The rows scroll under a finger within their view; a tap on a row in the view shows that player, one outside it does nothing.</summary>
		[Fact]
		public void S8TheTableRowsScrollUnderAFingerAndATapOnARowShowsThatPlayer()
		{
			using (TestGame game = NewPlayerAtHarbour())
			{
				game.Run("call LeagueTableMenu.Show", "wait 2");
				LeagueTableMenu table = UnityEngine.Object.FindObjectOfType<LeagueTableMenu>();
				// Retry is for a failed load only.
				Assert.DoesNotContain("RetryButton", game.Host.Show());
				// The player's own row is the lowest in the view; the row above the view takes no tap.
				game.Run("tap 560 370");
				Assert.Equal(12, (int)Host.SceneBuilder.Get(table, "visibleShipIdx"));
				game.Run("tap 560 970");
				Assert.Equal(12, (int)Host.SceneBuilder.Get(table, "visibleShipIdx"));
				// A drag down brings the first row to the view's top.
				game.Run("drag 560 870 560 170 1", "wait 1", "tap 560 890");
				Assert.Equal(0, (int)Host.SceneBuilder.Get(table, "visibleShipIdx"));
			}
		}

		/// <summary>A won league fight posts its result: the trophies grow, the beaten opponent loses one, the table shows both.</summary>
		[Fact]
		public void S8AWonLeagueFightIsPostedAndChangesTheTable()
		{
			using (TestGame game = NewPlayerAtHarbour())
			{
				game.Run("call LeagueTableMenu.Show", "wait 2");
				BackendCommunicationHandler.ShipSetupData opponent = BackendCommunicationHandler.instance.LeagueHighscorePlayers[11];
				game.Run("call LeagueTableMenu.Fight", "wait 20");
				// The fight's end as the ship reaches it: the win animation, then the result screen.
				SpecialEffectsHelper.playerScript.StartWinAnimation();
				game.Run("wait 6");
				Assert.Contains("LevelCompleteMenu(lvl_complete)", game.Host.Show());
				int stars = Pref("current_stars_count");
				Assert.InRange(stars, 1, 3);
				FightRecord fight = Assert.Single(BackendServer.Instance.Fights);
				Assert.Equal(0, fight.Result);
				Assert.Equal(stars, fight.Trophies);
				Assert.Equal(opponent.ID, fight.OpponentId);
				// S12: the win reaches the analytics.
				Assert.Contains("progression:Complete:League1", GameAnalytics.Events);
				Assert.Contains("trackRichEvent(League_1Fight_Win_Stars_" + stars + ", {League_1Fight_Win_Stars_" + stars + "=})", AppsFlyer.Calls);

				game.Run("call LevelCompleteMenu.Proceed", "wait 2", "call DropPreviewMenu.TakeDrop", "wait 8", "call LeagueTableMenu.Show", "wait 2");
				string shown = game.Host.Show();
				Assert.Contains("scene: Map", shown);
				Assert.Contains("text playerTrophies: " + stars, shown);
				BackendCommunicationHandler.ShipSetupData beaten = BackendCommunicationHandler.instance.LeagueHighscorePlayers.First(p => p.ID == opponent.ID);
				Assert.Equal(Math.Max(0, opponent.Trophies - 1), beaten.Trophies);
			}
		}

		/// <summary>Fight while the table is still loading (just after the nickname) does nothing.</summary>
		[Fact]
		public void S8FightWhileTheTableLoadsIsIgnored()
		{
			using (TestGame game = new TestGame())
			{
				game.Run("wait 3", "call InputNicknameMenu.OnNicknameChanged Captain", "call InputNicknameMenu.Confirm", "call LeagueTableMenu.Show");
				Assert.True(BackendCommunicationHandler.instance.IsLeagueHighscoreLoading);
				game.Run("call LeagueTableMenu.Fight", "wait 3");
				Assert.Contains("scene: Map", game.Host.Show());
				Assert.False(SecurePlayerPrefs.HasKey("unfinished_league_fight"));
			}
		}

		/// <summary>A player who leads the table (past the goal before the first level-up) fights the row below.</summary>
		[Fact]
		public void S8TheLeaderFightsTheRowBelow()
		{
			using (TestGame game = NewPlayerAtHarbour(() => SecurePlayerPrefs.SetInt("current_stars_count", 12)))
			{
				game.Run("call LeagueTableMenu.Show", "wait 2");
				Assert.Contains("text playerPlaceAndNickname: 1  Captain", game.Host.Show());
				string second = BackendCommunicationHandler.instance.LeagueHighscorePlayers[1].NickName;
				game.Run("call LeagueTableMenu.Fight", "wait 8");
				Assert.Contains("scene: Gameplay", game.Host.Show());
				Assert.Equal(second, JsonUtility.FromJson<BackendCommunicationHandler.ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup_mpopp")).NickName);
				Assert.DoesNotContain("Exception", game.Output.ToString());
			}
		}

		/// <summary>The harbour's "league ends in" label and an opening loot box's timer count down.</summary>
		[Fact]
		public void S8LeagueAndLootboxTimersCountDown()
		{
			using (TestGame game = LeaguePlayerAtHarbour(10))
			{
				// Reaching the goal closed league 1 with a won box; the result screen, the level-up, then
				// the rate prompt of the new level.
				game.Run("call LeagueEndMenuScript.Hide", "wait 8");
				Assert.Contains("RateDialogScript(rate)", game.Host.Show());
				game.Run("call RateDialogScript.Hide", "wait 1");
				TMPro.TextMeshProUGUI league = EngineHost.AllObjects().First(o => o.name == "LeagueEndsIn").GetComponent<TMPro.TextMeshProUGUI>();
				Assert.Matches(@"^(\d+H )?(\d+M )?\d+S$", league.text);
				string before = league.text;
				game.Run("call LootboxHarborChest.OpenDetailsMenu", "wait 0.5", "call LootboxInfoMenu.StartOpenProcess", "wait 1");
				string chestBefore = game.Host.Show().Split('\n').First(l => l.StartsWith("text Chest0Timer"));
				game.Run("wait 3");
				Assert.NotEqual(before, league.text);
				string chestAfter = game.Host.Show().Split('\n').First(l => l.StartsWith("text Chest0Timer"));
				Assert.Contains("14M", chestAfter);
				Assert.NotEqual(chestBefore, chestAfter);
			}
		}

		/// <summary>A league with three days left shows them in the harbour's hours.</summary>
		[Fact]
		public void S8TheLeagueTimerCountsTheDaysLeftInHours()
		{
			using (TestGame game = NewPlayerAtHarbour(() =>
			{
				BackendServer server = BackendServer.Instance;
				server.LeagueDuration = TimeSpan.FromDays(7);
				TimeSpan shift = server.LeagueEndAt(DateTime.UtcNow) - TimeSpan.FromDays(3) - DateTime.UtcNow;
				server.Clock = () => DateTime.UtcNow + shift;
			}))
			{
				Assert.StartsWith("71H 59M ", EngineHost.AllObjects().First(o => o.name == "LeagueEndsIn").GetComponent<TMPro.TextMeshProUGUI>().text);
			}
		}

		/// <summary>Reaching the trophy goal ends the league at the next harbour visit: first place, a box, a level and an ability point.</summary>
		[Fact]
		public void S8TheTrophyGoalWinsTheLeagueWithALootbox()
		{
			using (TestGame game = LeaguePlayerAtHarbour(10))
			{
				string shown = game.Host.Show();
				Assert.Contains("LeagueEndMenuScript(league_end)", shown);
				Assert.Contains("text Title: League 1 is over", shown);
				Assert.Contains("text Position: Place 1", shown);
				Assert.Contains("text OkLabel: Grab", shown);
				Assert.Equal(2, Pref("current_avatar_lvl"));
				Assert.Equal(0, Pref("current_stars_count"));
				Assert.Equal(1, Pref("unspent_ability_points"));
				Assert.Single(InventoryScript.lootboxesInventory.lootboxesList);
				Assert.Equal("League 1 chest", InventoryScript.lootboxesInventory.lootboxesList[0].name);
			}
		}

		/// <summary>Back while the map shows the level-up after Grab closes the map: the league's end does not come back nor grant again.</summary>
		[Fact]
		public void S8BackDuringTheLevelUpDoesNotReopenTheLeagueEnd()
		{
			using (TestGame game = LeaguePlayerAtHarbour(10, dontRemindRate: true))
			{
				game.Run("tap 960 160", "wait 4.5", "key Escape", "wait 1");
				Assert.DoesNotContain("league_end", game.Host.Show());
				Assert.Single(InventoryScript.lootboxesInventory.lootboxesList);
				Assert.DoesNotContain("Exception", game.Output.ToString());
			}
		}

		/// <summary>Back from the shop opened over the league's end shows the same result again and grants no second box.</summary>
		[Fact]
		public void S8BackFromTheShopOverTheLeagueEndShowsTheSameResult()
		{
			using (TestGame game = LeaguePlayerAtHarbour(10))
			{
				game.Run("tap 750 1020", "wait 1", "key Escape", "wait 1");
				string shown = game.Host.Show();
				Assert.Contains("text Title: League 1 is over", shown);
				Assert.Contains("text OkLabel: Grab", shown);
				Assert.Single(InventoryScript.lootboxesInventory.lootboxesList);
				Assert.DoesNotContain("Exception", game.Output.ToString());
			}
		}

		/// <summary>When the backend's league time runs out at the harbour, the result shows: a loss out of the prize places gives no box.</summary>
		[Fact]
		public void S8ALeagueThatRunsOutAtTheHarbourShowsItsResult()
		{
			using (TestGame game = LeaguePlayerAtHarbour(0))
			{
				Assert.Contains("HarborUIScript(harbor)", game.Host.Show());
				BackendServer.Instance.Clock = () => DateTime.UtcNow + BackendServer.Instance.LeagueDuration;
				game.Run("wait 2");
				string shown = game.Host.Show();
				Assert.Contains("LeagueEndMenuScript(league_end)", shown);
				Assert.Contains("text Position: Place 13", shown);
				Assert.Empty(InventoryScript.lootboxesInventory.lootboxesList);
				Assert.Equal(1, Pref("current_avatar_lvl"));
				Assert.False(SecurePlayerPrefs.HasKey("unspent_ability_points"));
			}
		}

		/// <summary>The backend's level-1 opponents hold what a level-1 player can: the wooden boat, one slot, a weapon that drops at level 1.</summary>
		[Fact]
		public void S8TheLevelOneOpponentsHoldWhatALevelOnePlayerCan()
		{
			using (TestGame game = NewPlayerAtHarbour())
			{
				game.Run("call LeagueTableMenu.Show", "wait 2");
				foreach (BackendCommunicationHandler.ShipSetupData opponent in BackendCommunicationHandler.instance.LeagueHighscorePlayers.Where(p => p.NickName != "Captain"))
				{
					Assert.Equal(1, opponent.Lvl);
					Assert.Equal("wooden_boat", opponent.ShipName);
					Assert.Equal(1, opponent.ShipActiveSlots.Count(active => active));
					Assert.All(opponent.InstalledItemNames.Where(item => !string.IsNullOrEmpty(item)), item => Assert.Equal(1, InventoryScript.weaponsData[item].availibleFrom));
				}
			}
		}

		// ---- S9 quick fight ----

		/// <summary>The backend's opponent with its ship and level; a video swaps it through the roulette; Fight starts the quick fight.</summary>
		[Fact]
		public void S9QuickFightShowsSwapsAndFightsTheBackendOpponent()
		{
			using (TestGame game = NewPlayerAtHarbour())
			{
				game.Run("call QuickFightMenuScript.Show", "wait 1");
				BackendCommunicationHandler.ShipSetupData first = BackendCommunicationHandler.instance.QuickFightOpponent;
				string shown = game.Host.Show();
				Assert.Contains("text OpponentNickname: " + first.NickName, shown);
				Assert.Contains("text OpponentLevel: " + first.Lvl, shown);
				Assert.Contains(EngineHost.AllObjects(), o => o.activeInHierarchy && o.name.StartsWith(first.ShipName) && o.GetComponent<PlayerScript>() != null);

				game.Run("call QuickFightMenuScript.ChangeOpponentForAds", "wait 7");
				BackendCommunicationHandler.ShipSetupData second = BackendCommunicationHandler.instance.QuickFightOpponent;
				Assert.NotEqual(first.NickName, second.NickName);
				Assert.Contains("text OpponentNickname: " + second.NickName, game.Host.Show());
				Assert.DoesNotContain("Exception", game.Output.ToString());

				game.Run("call QuickFightMenuScript.Fight", "wait 8");
				Assert.Contains("scene: Gameplay", game.Host.Show());
				Assert.True(SecurePlayerPrefs.HasKey("quick_fight_flag"));
				Assert.Equal(second.NickName, JsonUtility.FromJson<BackendCommunicationHandler.ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup_mpopp")).NickName);
				Assert.Contains("progression:Start:QuickFight1", GameAnalytics.Events);
			}
		}

		/// <summary>A swap video skipped before its end keeps the opponent, and the tap on Fight starts the fight.</summary>
		[Fact]
		public void S9ASkippedSwapVideoLeavesFightOn()
		{
			using (TestGame game = LeaguePlayerAtHarbour(0))
			{
				// The ad plug-in tells of a skipped video by closing it unfinished.
				game.Run("call QuickFightMenuScript.Show", "wait 1", "call QuickFightMenuScript.ChangeOpponentForAds", "call QuickFightMenuScript.onRewardedVideoClosed false", "wait 2");
				game.Run("tap 960 140", "wait 8");
				Assert.Contains("scene: Gameplay", game.Host.Show());
			}
		}

		/// <summary>Fight while the opponent is still loading stays at the harbour.</summary>
		[Fact]
		public void S9FightWhileTheOpponentLoadsIsIgnored()
		{
			using (TestGame game = new TestGame())
			{
				game.Run("wait 3", "call InputNicknameMenu.OnNicknameChanged Captain", "call InputNicknameMenu.Confirm", "call QuickFightMenuScript.Show");
				Assert.True(BackendCommunicationHandler.instance.IsQuickFightOppLoading);
				game.Run("call QuickFightMenuScript.Fight", "wait 2");
				Assert.Contains("scene: Map", game.Host.Show());
				Assert.False(SecurePlayerPrefs.HasKey("quick_fight_flag"));
			}
		}

		/// <summary>A new player's quick-fight tutorial: the tap on Fight goes through the blackout's cutout and starts the fight.</summary>
		[Fact]
		public void S9TheQuickFightTutorialsFightTapStartsTheFight()
		{
			using (TestGame game = NewPlayerAtHarbour())
			{
				game.Run("tap 560 90", "wait 2", "tap 960 140", "wait 8");
				Assert.Contains("scene: Gameplay", game.Host.Show());
				Assert.True(SecurePlayerPrefs.HasKey("quick_fight_flag"));
			}
		}

		/// <summary>After the first quick-fight win the open-box tutorial cuts the blackout open over the chest, where the tap opens it.</summary>
		[Fact]
		public void S9TheOpenBoxTutorialsCutoutIsOverTheChest()
		{
			using (TestGame game = NewPlayerAtHarbour(() => SaveBoxes(true)))
			{
				Assert.True(EscHandlerMainMenu.InOpenLootboxTutorial);
				TutorialBlackout blackout = UnityEngine.Object.FindObjectOfType<TutorialBlackout>();
				Vector2 chest = Camera.main.WorldToScreenPoint(UnityEngine.Object.FindObjectOfType<LootboxHarborChest>().transform.position);
				Assert.False(blackout.IsRaycastLocationValid(chest, null));
				game.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", chest.x, chest.y), "wait 1");
				Assert.Contains("LootboxInfoMenu(lootbox_info)", game.Host.Show());
			}
		}

		/// <summary>A box won in the league before the quick fight opens on its timer: no open-box tutorial without the quick fight's rubies.</summary>
		[Fact]
		public void S9ALeagueBoxBeforeTheQuickFightOpensOnItsTimer()
		{
			using (TestGame game = NewPlayerAtHarbour(() => SaveBoxes(false)))
			{
				Assert.False(EscHandlerMainMenu.InOpenLootboxTutorial);
				game.Run("tap 184 236", "wait 1", "tap 960 290", "wait 3");
				Assert.Contains("text Chest0Timer: <sprite=\"button_icons\" index=5>14M", game.Host.Show());
			}
		}

		/// <summary>Saves a league box, and with the first quick-fight win its prize rubies.</summary>
		static void SaveBoxes(bool quickFightWon)
		{
			InventoryScript.Lootbox box = InventoryScript.Lootbox.DefaultValue();
			box.name = "League 1 fight chest";
			box.garanteedItems = "classic_harpoon";
			box.secToOpen = Constants.LootboxSecToOpenBase;
			InventoryScript.lootboxesInventory.lootboxesList.Add(box);
			InventoryScript.SaveLootboxes();
			if (quickFightWon)
			{
				SecurePlayerPrefs.SetBool("prize_rubies_for_open_box", true);
				SecurePlayerPrefs.SetFloat("ruby", LootboxHarborChest.GetSpeedupPrice(Constants.LootboxSecToOpenBase));
			}
		}

		// ---- S10 dialogs ----

		/// <summary>The level-up dialog writes the level in digits and hands on its reward; rate's "don't remind" is kept; too few rubies lead to the shop.</summary>
		[Fact]
		public void S10LevelUpRewardRateAndNotEnoughCurrency()
		{
			using (TestGame game = NewPlayerAtHarbour())
			{
				game.Run("call LvlUpDialog.Show 50 false", "wait 0.5");
				Assert.Contains("LvlUpDialog(lvl_up_dialog)", game.Host.Show());
				Assert.True(Active("Digit0"));
				Assert.False(Active("Digit1"));
				game.Run("call LvlUpDialog.ShowRewardDialog", "wait 0.5");
				string shown = game.Host.Show();
				Assert.Contains("RewardDialog(reward)", shown);
				Assert.Contains("text Amount: +50", shown);
				Assert.Contains("piastres: 50", shown);
				game.Run("call RewardDialog.Close", "wait 1");

				game.Run("call RateDialogScript.Show", "wait 0.5", "call RateDialogScript.DontRateDontRemember", "call RateDialogScript.Hide", "wait 1");
				Assert.Equal(1, Pref("dont_remind_rate"));
				Assert.DoesNotContain("RateDialogScript", game.Host.Show());

				game.Run("call LifeHandlerScript.RefillAllLives", "wait 0.5");
				Assert.Contains("NotEnoughCurrencyMenu(not_enough_currency)", game.Host.Show());
				// The dialog's shop button, tapped where it sits (0, -300 from the screen's centre).
				game.Run("tap 960 240", "wait 0.5");
				Assert.Contains("ShopDialog(shop)", game.Host.Show());
				// S12: the design event reaches both stand-ins under the game's name.
				Assert.Contains("design:Not Enough Currency:Ruby, Place - life_refill", GameAnalytics.Events);
				Assert.Contains("trackRichEvent(Not Enough Currency:Ruby, Place - life_refill, {Not Enough Currency:Ruby, Place - life_refill=})", AppsFlyer.Calls);
			}
		}

		/// <summary>A player who asked not to be reminded gets no rate prompt at the next level.</summary>
		[Fact]
		public void S10DontRemindKeepsTheRatePromptAway()
		{
			using (TestGame game = LeaguePlayerAtHarbour(10, dontRemindRate: true))
			{
				game.Run("call LeagueEndMenuScript.Hide", "wait 8");
				string shown = game.Host.Show();
				Assert.Contains("text Level: 2", shown);
				Assert.DoesNotContain("RateDialogScript", shown);
				Assert.Contains("HarborUIScript(harbor)", shown);
			}
		}

		/// <summary>After its show time the level-up dialog hides and the home screens go on.</summary>
		[Fact]
		public void S10LevelUpDialogHidesAfterItsTime()
		{
			using (TestGame game = NewPlayerAtHarbour())
			{
				game.Run("call LvlUpDialog.Show 0 false", "wait 3");
				string shown = game.Host.Show();
				Assert.DoesNotContain("lvl_up_dialog", shown);
				Assert.Contains("HarborUIScript(harbor)", shown);
			}
		}

		// ---- S11 Facebook ----

		/// <summary>The developer panel: unlock grants currency and items, wipe starts over at the nickname.</summary>
		[Fact]
		public void S11DeveloperPanelUnlocksAndWipes()
		{
			using (TestGame game = NewPlayerAtHarbour())
			{
				int items = InventoryScript.hullsInventory.hullsList.Count + InventoryScript.weaponInventory.weaponList.Count;
				game.Run("call FbLogin.OpenAllContent", "wait 3");
				Assert.Contains("piastres: 99999  rubies: 9999", game.Host.Show());
				Assert.Equal(items + 6, InventoryScript.hullsInventory.hullsList.Count + InventoryScript.weaponInventory.weaponList.Count);
				Assert.Equal(1, Pref("current_avatar_lvl"));

				game.Run("call FbLogin.Reset", "wait 3");
				string shown = game.Host.Show();
				Assert.Contains("InputNicknameMenu(input_nickname)", shown);
				Assert.Contains("rubies: -", shown);
			}
		}

		// ---- S12 analytics ----

		/// <summary>Rubies spent in the shop and on lives, and piastres earned, reach the stand-ins as the game's events.</summary>
		[Fact]
		public void S12CurrencySpentAndEarnedReachTheStandIns()
		{
			using (TestGame game = NewPlayerAtHarbour(() => SecurePlayerPrefs.SetInt("life_count", 3)))
			{
				SecurePlayerPrefs.SetFloat("ruby", 100f);
				game.Run("call ShopDialog.Show", "wait 0.5", "call ShopDialog.BuyPiastrePack 0", "wait 0.5");
				Assert.Contains(GameAnalytics.Events, e => e.StartsWith("resource:Sink:Ruby:10:"));
				Assert.Contains(GameAnalytics.Events, e => e.StartsWith("resource:Source:Piastre:500:"));
				game.Run("call LifeHandlerScript.RefillAllLives");
				Assert.Contains(AppsFlyer.Calls, c => c.StartsWith("trackRichEvent(Ruby_Spent, {Ruby_Spent=ruby_spent_"));
				Assert.Contains("trackRichEvent(Refill_All_Lives, {Refill_All_Lives=})", AppsFlyer.Calls);
			}
		}

		/// <summary>A sunk ship ends the league fight as a loss: the analytics get a failed progression, not a completed one.</summary>
		[Fact]
		public void S12ALostFightIsReportedAsFailed()
		{
			using (TestGame game = NewPlayerAtHarbour())
			{
				game.Run("call LeagueTableMenu.Show", "wait 2", "call LeagueTableMenu.Fight", "wait 20");
				SpecialEffectsHelper.playerScript.Damage(9999f);
				game.Run("wait 5");
				Assert.Contains("LevelFailedScript(lvl_failed)", game.Host.Show());
				Assert.Contains("progression:Fail:League1", GameAnalytics.Events);
				Assert.DoesNotContain("progression:Complete:League1", GameAnalytics.Events);
			}
		}

		// ---- S13 captain abilities ----

		/// <summary>A won league gives a point; leaving with it unspent is held back; spending it raises a tier with its price from the data.</summary>
		[Fact]
		public void S13AWonPointIsSpentOnAnAbilityTier()
		{
			using (TestGame game = LeaguePlayerAtHarbour(10))
			{
				game.Run("call LeagueEndMenuScript.Hide", "wait 8", "call CapAbilitiesMenuScript.Show", "wait 1");
				string shown = game.Host.Show();
				Assert.Contains("text Points: 1", shown);
				Assert.Contains("text Tier: 0/3", shown);

				game.Run("call EscHandlerMainMenu.BackByStack", "wait 1");
				Assert.Contains("CapAbilitiesMenuScript(cap_abilities)", game.Host.Show());

				game.Run("call CapAbilitiesMenuScript.RaiseAbilityTier 0", "wait 0.5", "call CapAbilitiesMenuScript.RaiseAbilityTier 1", "wait 0.5");
				CapAbilityData.AbuilityTier tier = CapAbilityData.abilitiesData[Constants.abilites[0]][0];
				shown = game.Host.Show();
				Assert.Contains("text Points: 0", shown);
				Assert.Contains("text Tier: 1/3", shown);
				Assert.Contains("index=2>" + tier.usePrice + " " + tier.duration.ToString("F1") + " SEC", shown);
				Assert.Equal(0, Pref(Constants.abilites[0] + "_current_tier"));
				Assert.False(SecurePlayerPrefs.HasKey(Constants.abilites[1] + "_current_tier"));

				game.Run("call EscHandlerMainMenu.BackByStack", "wait 1");
				shown = game.Host.Show();
				Assert.DoesNotContain("cap_abilities", shown);
				Assert.Contains("text Tier: 1", shown);
			}
		}
	}
}
