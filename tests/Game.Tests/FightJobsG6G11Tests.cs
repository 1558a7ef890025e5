using System.Globalization;
using System.Linq;
using SecPlayerPrefs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Fight jobs G6–G11: boss, abilities, level complete, pause and the HUD, versus fight, FPS counter.</summary>
	public class FightJobsG6G11Tests
	{
		/// <summary>
		/// A league fight as the harbour starts it: the map has been reached once (its missions rolled),
		/// the ship set-up saved with a cannon, the abilities owned and the mana held, then "Gameplay".
		/// </summary>
		static TestGame Fight(int level, int mana = 0, bool shieldLearned = true, params string[] learned)
		{
			TestGame game = new TestGame("InitScene");
			SecurePlayerPrefs.SetString("nickname", "Captain");
			SecurePlayerPrefs.SetInt("current_avatar_lvl", 1);
			SecurePlayerPrefs.SetBool("lvlup1_shown", true);
			game.Run("wait 3");
			InventoryScript.Init();
			SecurePlayerPrefs.SetInt("current_avatar_lvl", level);
			SecurePlayerPrefs.SetBool("cannon_is_learned", true);
			SecurePlayerPrefs.SetBool("drop_guarantee_used", true);
			foreach (string key in learned)
			{
				SecurePlayerPrefs.SetInt(key, 1);
			}
			BackendCommunicationHandler.ShipSetupData ship = BackendCommunicationHandler.ShipSetupData.DefaultValue();
			ship.NickName = "Captain";
			ship.Lvl = Mathf.Max(level, 1);
			ship.ShipName = InventoryScript.hullsInventory.hullsList[0].name;
			ship.ShipActiveSlots = new bool[] { true, false, false, false };
			ship.InstalledItemNames[0] = "classic_cannon";
			if (mana > 0)
			{
				SecurePlayerPrefs.SetInt("shield_current_tier", 0);
				if (shieldLearned)
				{
					SecurePlayerPrefs.SetBool("shield_is_learned", true);
				}
				SecurePlayerPrefs.SetInt("current_mana", mana);
				ship.ActiveAbilites.Add("shield0");
			}
			ship.Mana = mana;
			SecurePlayerPrefs.SetString("current_players_ship_setup", JsonUtility.ToJson(ship));
			SecurePlayerPrefs.SetString("current_players_ship_setup_mpopp", JsonUtility.ToJson(BackendCommunicationHandler.GeneratePlayer(level)));
			SecurePlayerPrefs.SetString("load_lvl", "Gameplay");
			LevelsLibrary.ClearUnlockedPatterns();
			EngineHost.LoadSceneNow("LoadingScene");
			game.Run("wait 8");
			return game;
		}

		/// <summary>The player's shots, as hits on what is on screen, until the final enemy has come.</summary>
		static void ClearWaves(TestGame game)
		{
			GeneratorScript generator = SpecialEffectsHelper.generator;
			for (int i = 0; i < 30; i++)
			{
				if (generator.currentPatternScript != null)
				{
					foreach (EnemyScript enemy in generator.currentPatternScript.GetAliveEnemies().ToList().Where(e => e.IsOnCamera))
					{
						enemy.GetComponent<HealthScript>().Damage(1000f, 0f, 503);
					}
				}
				game.Run("wait 1");
				if (i > 3 && ((generator.BossObject != null && generator.BossObject.activeInHierarchy) || (Opponent() != null && Opponent().activeInHierarchy)))
				{
					return;
				}
			}
		}

		static GameObject Opponent()
		{
			return Host.SceneBuilder.Get(SpecialEffectsHelper.generator, "opponentObj") as GameObject;
		}

		static string HpText(PlayerScript ship)
		{
			return ((TextMesh)Host.SceneBuilder.Get(ship, "hpText")).text;
		}

		/// <summary>The boss's first rocket, which its launcher gives the rocket-tap tutorial (or the boss-rocket one), once it is fired.</summary>
		static MoveBossRocketScript RocketWithItsTutorial(TestGame game, bool bossTutorial = false)
		{
			ClearWaves(game);
			MoveBossRocketScript rocket = null;
			for (int i = 0; i < 300 && rocket == null; i++)
			{
				game.Run("wait 0.1");
				rocket = Object.FindObjectsOfType<MoveBossRocketScript>().FirstOrDefault(r => bossTutorial ? r.showBossTapTutor : r.showTapTutor);
			}
			Assert.NotNull(rocket);
			return rocket;
		}

		static void HitBoss(float damage)
		{
			SpecialEffectsHelper.generator.BossObject.GetComponent<HealthScript>().Damage(damage, 0f, 503);
		}

		/// <summary>A level-5 boss (600 hp) beaten, finished with its three fatality hits, then the level complete with its stars.</summary>
		static TestGame BeatLevelFiveBoss(int mana = 0)
		{
			TestGame game = Fight(5, mana, true, "rocket_tap_is_learned", "boss_rocket_tap_is_learned");
			ClearWaves(game);
			HitBoss(700f);
			game.Run("wait 4");
			HitBoss(10f);
			HitBoss(10f);
			UnityEngine.Random.InitState(5);
			HitBoss(10f);
			game.Run("wait 8");
			return game;
		}

		// ---- G6 ----

		[Fact]
		public void G6_BossComesWithTheLevelsHitPointsIsFinishedByItsFatalityAndTheLevelCompletes()
		{
			using (TestGame game = BeatLevelFiveBoss())
			{
				BossScript boss = SpecialEffectsHelper.generator.BossObject.GetComponent<BossScript>();
				Assert.Equal("Boss", boss.name);
				Assert.Equal(10f, boss.weapons[0].damag);
				Assert.True(boss.Dead);
				Assert.Contains("LevelCompleteMenu(lvl_complete)", game.Host.Show());
				// The level is taken down behind the menu without an error (a boss level has no opponent).
				Assert.DoesNotContain("Exception", game.Output.ToString());
				// The ship's weapons, the slot's cannon too, have gone back to their pools.
				Assert.Empty(SpecialEffectsHelper.playerScript.GetComponentsInChildren<AngryWeapon>(true));
			}
		}

		[Fact]
		public void G6_BossRocketsAreDestroyedByATapAndAnEarlyTapDoesNotFreezeTime()
		{
			using (TestGame game = Fight(5, 0, true, "boss_rocket_tap_is_learned"))
			{
				MoveBossRocketScript rocket = RocketWithItsTutorial(game);
				// Tapped at once, before its tutorial hand shows.
				Vector3 screen = Camera.main.WorldToScreenPoint(rocket.transform.position);
				game.Host.Tap(screen.x, screen.y);
				Assert.True(SecurePlayerPrefs.HasKey("rocket_tap_is_learned"));
				// No hand has slowed time, so none is given back: time runs on at its speed.
				game.Run("wait 0.1");
				Assert.Equal(1f, Time.timeScale);
				game.Run("wait 3");
				Assert.False(rocket.gameObject.activeInHierarchy);
				Assert.Equal(1f, Time.timeScale);
			}
		}

		[Fact]
		public void G6_ARocketThatHitsTheShipBeforeItsHandShowsLeavesTheFightRunning()
		{
			using (TestGame game = Fight(5, 0, true, "boss_rocket_tap_is_learned"))
			{
				MoveBossRocketScript rocket = RocketWithItsTutorial(game);
				// On screen, its hand due in a second, it reaches the ship first and goes back to the pool.
				game.Run("wait 0.2");
				rocket.transform.position = SpecialEffectsHelper.playerScript.transform.position;
				game.Run("wait 0.1");
				Assert.False(rocket.gameObject.activeInHierarchy);
				game.Run("wait 3");
				Assert.Equal(1f, Time.timeScale);
				Assert.False(SecurePlayerPrefs.HasKey("rocket_tap_is_learned"));
			}
		}

		[Fact]
		public void G6_ARocketThatLeavesTheViewWhileItsHandSlowsTimeLeavesTheFightRunning()
		{
			using (TestGame game = Fight(5, 0, true, "boss_rocket_tap_is_learned"))
			{
				MoveBossRocketScript rocket = RocketWithItsTutorial(game);
				for (int i = 0; i < 30 && Time.timeScale == 1f; i++)
				{
					game.Run("wait 0.1");
				}
				Assert.True(Time.timeScale < 1f);
				// Its hand shows and time slows; then it leaves play (a carrier's rocket past the edge) for the pool.
				QuickPool.ObjectsPool.Despawn(rocket.gameObject);
				game.Run("wait 3");
				Assert.Equal(1f, Time.timeScale);
				Assert.False(SecurePlayerPrefs.HasKey("rocket_tap_is_learned"));
			}
		}

		[Fact]
		public void G6_TheBossRocketsHandWaitsForItsRocketInViewWhoseTapIsLearned()
		{
			using (TestGame game = Fight(5, 0, true, "rocket_tap_is_learned"))
			{
				MoveBossRocketScript rocket = RocketWithItsTutorial(game, true);
				// It climbs above the view and stays there past the time of its hand: time runs on.
				for (int i = 0; i < 30; i++)
				{
					rocket.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(1200f, 1300f, 0f));
					game.Run("wait 0.1");
				}
				Assert.Equal(1f, Time.timeScale);
				// Back in view, its hand comes and slows time; the tap on it lets the fight go on.
				Vector3 screen = new Vector3(1200f, 700f, 0f);
				for (int i = 0; i < 40 && Time.timeScale == 1f; i++)
				{
					rocket.transform.position = Camera.main.ScreenToWorldPoint(screen);
					game.Run("wait 0.1");
				}
				Assert.True(Time.timeScale < 1f);
				game.Host.Tap(screen.x, screen.y);
				game.Run("wait 3");
				Assert.Equal(1f, Time.timeScale);
				Assert.True(SecurePlayerPrefs.HasKey("boss_rocket_tap_is_learned"));
			}
		}

		[Fact]
		public void G6_LevelZeroBossWinsTakesTheCoinsAndResetsTheRubies()
		{
			using (TestGame game = Fight(0))
			{
				game.Run("call DialogsMenu.Next", "wait 0.5", "call DialogsMenu.Next", "wait 0.5", "call DialogsMenu.Next", "wait 3");
				ClearWaves(game);
				Assert.Equal(5000f, SpecialEffectsHelper.generator.BossObject.GetComponent<HealthScript>().hp);
				game.Run("wait 40");
				string shown = game.Host.Show();
				Assert.Contains("That monster was too strong", shown);
				Assert.Equal(20f, SecurePlayerPrefs.GetFloat("ruby"));
			}
		}

		// ---- G7 ----

		[Fact]
		public void G7_ShieldSpendsItsPriceAbsorbsAndIsUnavailableWithoutMana()
		{
			using (TestGame game = Fight(1, 3))
			{
				Assert.Contains("text Count: 3", game.Host.Show());
				// Mana enough for the shield's price: its button takes the tap.
				game.Run("tap 260 140");
				PlayerScript player = SpecialEffectsHelper.playerScript;
				Assert.True(player.GetComponent<CircleCollider2D>().enabled);
				Assert.Equal(0, SecurePlayerPrefs.GetInt("current_mana"));
				Assert.Contains("text Count: 0", game.Host.Show());
				game.Run("wait 6");
				Assert.False(player.GetComponent<CircleCollider2D>().enabled);
				// None left, the shield costs three: nothing happens.
				game.Run("call UIConsumable.Activate");
				Assert.False(player.GetComponent<CircleCollider2D>().enabled);
				Assert.Equal(0, SpecialEffectsHelper.playerShip.Mana);
			}
		}

		[Fact]
		public void G7_TheFirstShieldComesWithItsTutorialWhichThePressEnds()
		{
			using (TestGame game = Fight(2, 10, false, "rocket_tap_is_learned"))
			{
				// Its tutorial pattern comes first and time stops on it.
				Assert.Equal("pattern_18_1", SpecialEffectsHelper.generator.currentPatternScript.name);
				Assert.Equal(0f, Time.timeScale);
				game.Run("call UIConsumable.Activate", "wait 2");
				Assert.Equal(1f, Time.timeScale);
				Assert.True(SecurePlayerPrefs.GetBool("shield_is_learned"));
				Assert.Equal(7, SecurePlayerPrefs.GetInt("current_mana"));
			}
		}

		[Fact]
		public void G7_TheTeslaGunsBoltsAtATappedEnemyKillItAtLast()
		{
			using (TestGame game = Fight(2, 10, true, "rocket_tap_is_learned", "tesla_is_learned"))
			{
				EnemyScript enemy = SpecialEffectsHelper.generator.currentPatternScript.GetAliveEnemies().First(e => e.IsOnCamera);
				Assert.True(SpecialEffectsHelper.playerScript.SetTeslaGunEnabled(true));
				// Each bolt takes a share of what is left: the enemy dies once half a hit point or less remains.
				for (int i = 0; i < 20 && enemy.GetComponent<HealthScript>().hp > 0f; i++)
				{
					Vector3 at = Camera.main.WorldToScreenPoint(enemy.GetBodyTransform().position);
					game.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y), "wait 0.3");
				}
				Assert.Equal(0f, enemy.GetComponent<HealthScript>().hp);
			}
		}

		[Fact]
		public void G7_TheTeslaGunCutShortBySinkingResumesAfterTheResurrection()
		{
			using (TestGame game = Fight(2, 10, true, "rocket_tap_is_learned", "tesla_is_learned"))
			{
				PlayerScript player = SpecialEffectsHelper.playerScript;
				Assert.True(player.SetTeslaGunEnabled(true));
				game.Run("wait 2", "call PlayerScript.Damage 9999", "wait 3");
				Assert.Contains("LevelFailedScript(lvl_failed)", game.Host.Show());
				game.Run("call PlayerScript.ContinueButtonPresssed", "call EscHandler.BackByStack", "wait 1");
				Assert.True(((TeslaGunScript)Host.SceneBuilder.Get(player, "teslaGunScript")).IsEnabled);
			}
		}

		// ---- G8 ----

		[Fact]
		public void G8_LevelCompleteGivesStarsAndItsManaDropReachesTheMana()
		{
			using (TestGame game = BeatLevelFiveBoss(10))
			{
				Assert.Contains("stars: 3", game.Host.Show());
				game.Run("call LevelCompleteMenu.ShareRecord", "wait 1");
				Assert.NotNull(IndigoBunting.SocialSharing.SocialSharing.Shares.Last().Texture);
				game.Run("call LevelCompleteMenu.Proceed", "wait 2", "call DropPreviewMenu.TakeDrop", "wait 2");
				Assert.Contains("scene: Map", game.Host.Show());
				// The drop of 2 mana joins the mana the harbour and the next fight read.
				Assert.Equal(12, SecurePlayerPrefs.GetInt("current_mana"));
				Assert.Equal(3, SecurePlayerPrefs.GetInt("current_stars_count"));
			}
		}

		// ---- G9 ----

		[Fact]
		public void G9_PauseStopsTimeResumeRestoresItAndQuitCostsAStar()
		{
			using (TestGame game = Fight(2))
			{
				// The HUD's pause button, then the back key to resume.
				game.Run("tap 1840 880", "wait 1");
				Assert.Contains("PauseMenuScript(pause)", game.Host.Show());
				Assert.Equal(0f, Time.timeScale);
				game.Run("key Escape", "wait 1");
				Assert.Equal(1f, Time.timeScale);
				Assert.DoesNotContain("PauseMenuScript", game.Host.Show());
				// Leaving a league fight with stars costs one of them (lives go only when the app is left mid-fight).
				SecurePlayerPrefs.SetInt("current_stars_count", 2);
				game.Run("key Escape", "wait 1", "call PauseMenuScript.ToMainMenu", "wait 2");
				// The star breaks (2.6 s) before the loading screen shows and the scene changes.
				Assert.Contains("menus: PauseMenuScript(pause)\n", game.Host.Show());
				game.Run("wait 3");
				string shown = game.Host.Show();
				Assert.Contains("scene: Map", shown);
				Assert.Contains("lives: 5  level: 2  stars: 1", shown);
			}
		}

		// ---- G10 ----

		[Fact]
		public void G10_VersusOpponentFightsByItself()
		{
			using (TestGame game = Fight(2))
			{
				ClearWaves(game);
				PlayerScript opponent = Opponent().GetComponent<PlayerScript>();
				Assert.True(opponent.MPOpponent);
				// The announcement names both players.
				VersusAnnouncementScreen versus = Object.FindObjectOfType<VersusAnnouncementScreen>(true);
				Assert.Equal("Captain", ((UnityEngine.UI.Text)Host.SceneBuilder.Get(versus, "playerNick")).text);
				Assert.Equal(SpecialEffectsHelper.opponentShip.NickName, ((UnityEngine.UI.Text)Host.SceneBuilder.Get(versus, "enemyNick")).text);
				string before = HpText(SpecialEffectsHelper.playerScript);
				game.Run("wait 15");
				Assert.NotEqual(before, HpText(SpecialEffectsHelper.playerScript));
				// The player's shots sink it: a win, posted with the trophies.
				int posted = Backend.BackendServer.Instance.Fights.Count;
				opponent.Damage(100000f);
				game.Run("wait 5");
				Assert.Contains("LevelCompleteMenu(lvl_complete)", game.Host.Show());
				Assert.Equal(posted + 1, Backend.BackendServer.Instance.Fights.Count);
				Assert.Equal(0, Backend.BackendServer.Instance.Fights.Last().Result);
			}
		}

		[Fact]
		public void G10_AVersusLossIsPostedAndTheFailedMenuShows()
		{
			using (TestGame game = Fight(2))
			{
				ClearWaves(game);
				game.Run("wait 3");
				int posted = Backend.BackendServer.Instance.Fights.Count;
				SpecialEffectsHelper.playerScript.Damage(100000f);
				game.Run("wait 3");
				Assert.Contains("LevelFailedScript", game.Host.Show());
				Assert.Equal(posted + 1, Backend.BackendServer.Instance.Fights.Count);
				Assert.Equal(1, Backend.BackendServer.Instance.Fights.Last().Result);
			}
		}

		// ---- G11 ----

		[Fact]
		public void G11_FpsCounterCountsFrames()
		{
			using (TestGame game = Fight(1))
			{
				Assert.Contains("text FPS: 30", game.Host.Show());
			}
		}

		// ---- the fight's sea floor and the weapons' reach ----

		[Fact]
		public void ACoinDroppedBySinkingAnEnemyLiesOnTheSeaFloorWhereATapPicksItUp()
		{
			using (TestGame game = Fight(1))
			{
				EnemyScript enemy = SpecialEffectsHelper.generator.currentPatternScript.GetAliveEnemies().First(e => e.IsOnCamera);
				enemy.GetComponent<HealthScript>().Damage(1000f, 0f, 503);
				game.Run("wait 3");
				PiastreScript coin = Object.FindObjectsOfType<PiastreScript>().Single(c => c.gameObject.activeInHierarchy);
				Vector3 at = Camera.main.WorldToScreenPoint(coin.transform.position);
				Assert.InRange(at.y, 0f, 200f);
				game.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
				Assert.Equal(1, LevelCompleteMenu.coinsPickup);
			}
		}

		[Fact]
		public void AFullPullOfAHarpoonOnTheRearmostSlotHitsTheBoatTheStripHolds()
		{
			using (TestGame game = new TestGame())
			{
				// A level-1 league fight from the harbour, with a harpoon on the hull's first slot.
				game.Run("wait 4");
				SecurePlayerPrefs.SetBool("cannon_is_learned", true);
				game.Run("call LeagueTableMenu.Show", "wait 2", "call LeagueTableMenu.Fight");
				BackendCommunicationHandler.ShipSetupData ship = JsonUtility.FromJson<BackendCommunicationHandler.ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup"));
				ship.ShipActiveSlots = new[] { true, false, false, false };
				ship.InstalledItemNames[0] = "classic_harpoon";
				SecurePlayerPrefs.SetString("current_players_ship_setup", JsonUtility.ToJson(ship));
				game.Run("wait 22");
				// The wave's last boat has stopped in view, 2.5 units inside its right edge.
				EnemyScript held = SpecialEffectsHelper.generator.currentPatternScript.GetAliveEnemies().OrderBy(e => e.transform.position.x).Last();
				Assert.Equal(3.22f, held.transform.position.x, 2);
				// The harpoon turned 22.5 degrees up (the drag at twice that), pulled beyond the full pull.
				Vector3 at = Camera.main.WorldToScreenPoint(SpecialEffectsHelper.playerScript.CatSlots[0].transform.position);
				game.Run(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3} 1", at.x, at.y, at.x - 170f * Mathf.Cos(45f * Mathf.Deg2Rad), at.y - 170f * Mathf.Sin(45f * Mathf.Deg2Rad)), "wait 2");
				Assert.Equal(0f, held.GetComponent<HealthScript>().hp);
			}
		}
	}
}
