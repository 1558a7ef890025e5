using System.Linq;
using SecPlayerPrefs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The fight jobs G1–G5, from the start: the league table's fight button opens the level, the player
	/// drags the ship's weapons with touches in screen pixels. The camera looks at (0, 0) with 3.2 units
	/// each way up and down; the ship sails at x -3.49, its cap cannon's slot is at screen (548, 599).
	/// </summary>
	public class FightJobsTests
	{
		/// <summary>Starts the game, waits for the harbour, then presses the league table's fight button; the fight has begun when this returns.</summary>
		static TestGame LeagueFight(int level = 1, bool cannonLearned = false, string patterns = null)
		{
			TestGame game = new TestGame();
			game.Run("wait 4");
			SecurePlayerPrefs.SetInt("current_avatar_lvl", level);
			if (cannonLearned)
			{
				SecurePlayerPrefs.SetBool("cannon_is_learned", true);
			}
			if (level > 1)
			{
				SecurePlayerPrefs.SetBool("drop_guarantee_used", true);
			}
			if (patterns != null)
			{
				SecurePlayerPrefs.SetString("unlocked_patterns", patterns);
			}
			game.Run("call LeagueTableMenu.Show", "wait 2", "call LeagueTableMenu.Fight");
			return game;
		}

		static EnemyScript[] Enemies()
		{
			return Object.FindObjectsOfType<EnemyScript>().Where(e => e.gameObject.activeInHierarchy && !e.Dead).OrderBy(e => e.transform.position.x).ToArray();
		}

		static float Hp(Component c)
		{
			return c.GetComponent<HealthScript>().hp;
		}

		static bool Playing(string particles)
		{
			return Object.FindObjectsOfType<ParticleSystem>().Any(p => p.name == particles && p.isPlaying);
		}

		static Transform Layer(string name)
		{
			return Object.FindObjectsOfType<Transform>().First(t => t.name == name);
		}

		[Fact]
		public void G1_TheLevelsDataSetsZoneWeatherAndEnemiesAndTheSceneryScrolls()
		{
			using (TestGame game = LeagueFight(3, true))
			{
				game.Run("wait 16");
				Assert.Contains("scene: Gameplay", game.Host.Show());
				// Level 3 of Resources/Levels: zone 0, rain, enemies of 27 hit points and 6 damage, a versus opponent at the end.
				Assert.Equal(new[] { 0, 1, 27, 6, 0 }, new[] { LevelsLibrary.zoneIdx, LevelsLibrary.weatherEffectsIdx, LevelsLibrary.enemyHP, LevelsLibrary.enemyDmg, LevelsLibrary.bossIdx });
				Assert.Equal("Generator_Zone1", SpecialEffectsHelper.generator.name);
				Assert.True(Playing("Rain"));
				Assert.NotEmpty(Enemies());
				Assert.All(Enemies(), e => Assert.Equal(27f, Hp(e)));
				float shore = Layer("Shore").position.x;
				game.Run("wait 2");
				Assert.True(Layer("Shore").position.x < shore - 0.5f);
			}
		}

		[Fact]
		public void G1_ABossLevelAnnouncesItsBossAndAnotherZoneHasItsOwnGenerator()
		{
			using (TestGame game = LeagueFight(12, true))
			{
				game.Run("wait 8");
				// Level 12: zone 1 (the second generator), bubbles over the sea floor, no boss.
				Assert.Equal("Generator_Zone2", SpecialEffectsHelper.generator.name);
				Assert.True(Playing("GroundBubblesAll"));
				Assert.Equal(0, LevelsLibrary.bossIdx);
			}
			using (TestGame game = LeagueFight(5, true))
			{
				game.Run("wait 8");
				// Level 5 ends with boss 1, announced while the camera shows the level's end.
				Assert.Equal(1, LevelsLibrary.bossIdx);
				Assert.Equal(600f, LevelsLibrary.bossHp);
				Assert.Contains(Object.FindObjectsOfType<BossScript>(), b => b.name == "Boss" && b.gameObject.activeInHierarchy);
			}
		}

		[Fact]
		public void G2_EnemiesMoveWithTheirModifiersAndFireAtTheShip()
		{
			// Level 7 with air patterns: crows and a gull that bob, airships and crows with guns, gulls that drop green-circle bombs.
			using (TestGame game = LeagueFight(7, true, "pattern_base_air_1,pattern_base_air_2,pattern_base_air_3,pattern_base_air_3D"))
			{
				game.Run("wait 16");
				Assert.StartsWith("pattern_base_air_", SpecialEffectsHelper.generator.currentPatternScript.name);
				EnemyScript[] enemies = Enemies();
				float[] ys = enemies.Select(e => e.transform.position.y).ToArray();
				string before = HpLine(game.Host.Show());
				game.Run("wait 6");
				Assert.Contains(enemies, e => e.transform.position.y != ys[System.Array.IndexOf(enemies, e)]);
				Assert.NotEqual(before, HpLine(game.Host.Show()));
				// A bomb that bursts goes back to the pool still a bomb, as the ship tells a bomb from a boat by its tag.
				GreenCircleEnemyScript bomb = QuickPool.ObjectsPool.Spawn("Bomb", Vector3.zero, Quaternion.identity).GetComponent<GreenCircleEnemyScript>();
				bomb.ResetEnemy();
				bomb.Die();
				game.Run("wait 1.5");
				Assert.Equal("GreenCircleEnemy", bomb.tag);
			}
		}

		[Fact]
		public void G2_ARocketCarrierSunkMidVolleyFiresAgainWhenThePoolBringsItBack()
		{
			// Every pattern but one has two carriers of rocket volleys.
			using (TestGame game = LeagueFight(7, true, "pattern_base_boat_3D,pattern_base_sub_3D,pattern_base_air_3D,pattern_base_boat_1"))
			{
				SecurePlayerPrefs.SetBool("rocket_tap_is_learned", true);
				EnemyScript[] sunk = null;
				bool cleared = false, fired = false;
				for (int i = 0; i < 200 && !fired; i++)
				{
					game.Run("wait 0.5");
					bool rockets = Object.FindObjectsOfType<MoveRocketScript>().Any(r => r.gameObject.activeInHierarchy);
					EnemyScript[] carriers = Enemies().Where(e => e.DynamicEnemy && e.IsOnCamera).ToArray();
					if (sunk == null && rockets && carriers.Length > 0)
					{
						// The carriers on screen are sunk with the first rockets of their volley in the air.
						sunk = carriers;
					}
					cleared |= sunk != null && !rockets;
					fired = cleared && rockets && carriers.Any(c => sunk.Contains(c));
					foreach (EnemyScript enemy in Enemies().Where(e => e.IsOnCamera && (!e.DynamicEnemy || !cleared && sunk != null)))
					{
						enemy.GetComponent<HealthScript>().Damage(1000f, 0f, 503);
					}
				}
				// Back from the pool in a later pattern, they fire again.
				Assert.True(fired);
			}
		}

		[Fact]
		public void G2_ACarrierThatTeleportsIntoTheWaterLaneIsNotPlacedInTheAir()
		{
			using (TestGame game = LeagueFight(7, true, "pattern_base_boat_1D,pattern_base_air_1D,pattern_base_sub_1D,pattern_base_air_2D"))
			{
				SecurePlayerPrefs.SetBool("rocket_tap_is_learned", true);
				int inWater = 0;
				for (int i = 0; i < 120; i++)
				{
					game.Run("wait 0.25");
					foreach (EnemyScript carrier in Enemies().Where(e => e.DynamicEnemy && e.IsOnCamera && e.ExposedWeaponType == 2001))
					{
						// Exposed to what hits the water lane (2001), it sits below the air lanes (from 0.6 up).
						Assert.True(carrier.transform.localPosition.y < 0.6f, carrier.transform.localPosition.ToString());
						inWater++;
					}
				}
				Assert.True(inWater > 0);
			}
		}

		[Fact]
		public void G2_EachRocketHitSoundsAroundTheSamePitchAndVolume()
		{
			using (TestGame game = LeagueFight(7, true))
			{
				game.Run("wait 16");
				AudioSource hit = (AudioSource)Host.SceneBuilder.Get(SpecialEffectsHelper.sfxManager, "rocketHitAudio");
				for (int i = 0; i < 40; i++)
				{
					SpecialEffectsHelper.RocketHitExplosion(SpecialEffectsHelper.playerScript.transform.position);
					Assert.InRange(hit.pitch, 0.8f, 1.2f);
					Assert.InRange(hit.volume, 0.9f, 1f);
				}
			}
		}

		[Fact]
		public void G2_ABoosterOfTheShipBringsItsTutorialPatternFirstAndItsButtonEndsIt()
		{
			using (TestGame game = LeagueFight(7, true))
			{
				// The shield booster bought, its tutorial not yet seen.
				SecurePlayerPrefs.SetInt("shield_current_tier", 0);
				game.Run("wait 17");
				Assert.Equal("pattern_18_1", SpecialEffectsHelper.generator.currentPatternScript.name);
				Assert.Equal(8, SpecialEffectsHelper.currentTutorial);
				Assert.Equal(0f, Time.timeScale);
				game.Run("call UIConsumable.Activate", "wait 1.5");
				Assert.Equal(-1, SpecialEffectsHelper.currentTutorial);
				Assert.True(SecurePlayerPrefs.HasKey("shield_is_learned"));
				Assert.Equal(1f, Time.timeScale);
			}
		}

		[Fact]
		public void G2_TheTeslaTutorialsPressLeavesTheOtherBoostersOffUntilItEnds()
		{
			using (TestGame game = LeagueFight(2, true))
			{
				SecurePlayerPrefs.SetInt("tesla_current_tier", 0);
				SecurePlayerPrefs.SetInt("shield_current_tier", 0);
				SecurePlayerPrefs.SetBool("shield_is_learned", true);
				BackendCommunicationHandler.ShipSetupData ship = JsonUtility.FromJson<BackendCommunicationHandler.ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup"));
				ship.Mana = 10;
				SecurePlayerPrefs.SetString("current_players_ship_setup", JsonUtility.ToJson(ship));
				game.Run("wait 16");
				Assert.Equal(9, SpecialEffectsHelper.currentTutorial);
				Assert.Contains("Consumable_shield/Button 260 140 (off), Consumable_tesla/Button 435 140,", game.Host.Show());
				// The tesla's button, as its hand shows: the mana is spent and the tutorial goes on to its kill.
				game.Run("tap 435 140", "wait 0.5");
				string shown = game.Host.Show();
				Assert.Contains("text Count: 5", shown);
				Assert.Equal(9, SpecialEffectsHelper.currentTutorial);
				Assert.Contains("Consumable_shield/Button 260 140 (off)", shown);
			}
		}

		static string HpLine(string shown)
		{
			return shown.Split('\n').First(l => l.StartsWith("text HpText"));
		}

		[Fact]
		public void G3_ADragOnTheCannonAimsAndFiresTheShotThatHitsAndEndsItsTutorial()
		{
			using (TestGame game = LeagueFight())
			{
				// A new player's first pattern waits, time stopped, for the cannon tutorial's drag.
				game.Run("wait 15");
				Assert.Equal(0, SpecialEffectsHelper.currentTutorial);
				Assert.Equal(0f, Time.timeScale);
				EnemyScript first = Enemies()[0];
				Assert.Equal(15f, Hp(first));

				// Pulled less than 50 pixels from the cannon's tail: nothing is fired.
				game.Run("drag 548 599 520 590 0.3", "wait 0.5");
				Assert.DoesNotContain(Object.FindObjectsOfType<PlayerShotScript>(), s => s.gameObject.activeInHierarchy);
				Assert.Equal(0, SpecialEffectsHelper.currentTutorial);

				// Pulled back and down as the tutorial's hand shows: the shot flies, time comes back, the tutorial is learned.
				game.Run("drag 548 599 211 565 0.5");
				Assert.Contains(Object.FindObjectsOfType<PlayerShotScript>(), s => s.gameObject.activeInHierarchy && s.name == "CannonShot");
				Assert.True(SecurePlayerPrefs.HasKey("cannon_is_learned"));
				Assert.Equal(-1, SpecialEffectsHelper.currentTutorial);
				game.Run("wait 1.5");
				Assert.Equal(1f, Time.timeScale);
				// The cap cannon's 8 damage.
				Assert.Equal(7f, Hp(first));
			}
		}

		[Fact]
		public void G3_TheCannonTutorialSlowsTimeToAStopOverASecond()
		{
			using (TestGame game = LeagueFight())
			{
				for (int i = 0; i < 200 && Time.timeScale == 1f; i++)
				{
					game.Run("wait 0.1");
				}
				game.Run("wait 0.5");
				Assert.True(Time.timeScale > 0f);
				game.Run("wait 0.8");
				Assert.Equal(0f, Time.timeScale);
			}
		}

		[Fact]
		public void G3_AFullPullWithVibrationOffDoesNotVibrate()
		{
			using (TestGame game = LeagueFight(1, true))
			{
				SecurePlayerPrefs.SetBool("vibration_enabled", false);
				game.Run("wait 16");
				int before = AndroidJavaObject.CallLog.Count;
				game.Run("drag 548 599 211 565 0.5");
				Assert.DoesNotContain(AndroidJavaObject.CallLog.Skip(before), c => c.EndsWith(".vibrate(20)"));
			}
		}

		/// <summary>
		/// Where a player pulls a weapon to hit an enemy: from the weapon's slot, away from the aim at twice its
		/// angle (the weapon turns half as far as the finger), farther than the full pull; the enemy's way
		/// during the shot's flight is led.
		/// </summary>
		static string AimedDrag(AngryWeapon weapon, EnemyScript target)
		{
			Vector3 from = weapon.transform.position;
			float g = -((Vector3)Host.SceneBuilder.Get(weapon, "gravity")).y;
			float v = 80f * Mathf.Exp(6400f / 4000f) * 0.02f;
			BaseMoveScript mover = target.GetComponent<BaseMoveScript>();
			float speed = (bool)Host.SceneBuilder.Get(mover, "isStopped") ? 0f : (float)Host.SceneBuilder.Get(mover, "currentSpeed");
			float best = float.MaxValue, angle = 0f;
			for (float a = -10f; a <= 70f; a += 0.25f)
			{
				float r = a * Mathf.Deg2Rad, t = 0f, dx = target.transform.position.x - from.x;
				for (int k = 0; k < 5; k++)
				{
					t = dx / (v * Mathf.Cos(r));
					dx = target.transform.position.x - from.x - speed * (0.2f + t);
				}
				float miss = Mathf.Abs(from.y + v * Mathf.Sin(r) * t - 0.5f * g * t * t - target.transform.position.y);
				if (miss < best)
				{
					best = miss;
					angle = a;
				}
			}
			Vector3 at = Camera.main.WorldToScreenPoint(from);
			float twice = 2f * angle * Mathf.Deg2Rad;
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3} 0.2", at.x, at.y, at.x - 170f * Mathf.Cos(twice), at.y - 170f * Mathf.Sin(twice));
		}

		[Fact]
		public void G3_TheSniperFliesStraightAndTakesTheAirBonus()
		{
			using (TestGame game = LeagueFight(7, true, "pattern_base_air_1,pattern_base_air_2,pattern_base_air_2D,pattern_16_1"))
			{
				BackendCommunicationHandler.ShipSetupData ship = JsonUtility.FromJson<BackendCommunicationHandler.ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup"));
				ship.ShipActiveSlots = new[] { true, true, false, false };
				ship.InstalledItemNames[0] = "classic_cannon";
				ship.InstalledItemNames[1] = "classic_sniper";
				SecurePlayerPrefs.SetString("current_players_ship_setup", JsonUtility.ToJson(ship));
				game.Run("wait 19");
				EnemyScript target = Enemies().First(e => !(e is GreenCircleEnemyScript));
				Assert.Equal(51f, Hp(target));
				AngryWeapon sniper = Object.FindObjectsOfType<RifleScript>().Single(w => w.gameObject.activeInHierarchy);
				string drag = AimedDrag(sniper, target);
				game.Run(drag, "wait 1");
				// The sniper's 10 damage and its 8 against what flies (its code ends in 2, as the air lane's type).
				Assert.Equal(33f, Hp(target));
			}
		}

		[Theory]
		[InlineData("stun_shots", 2)]
		[InlineData("electric_shots", 3)]
		public void G3_AShotModifierBoosterStunsTheEnemyOrChainsToTheNext(string booster, int price)
		{
			using (TestGame game = LeagueFight())
			{
				SecurePlayerPrefs.SetInt(booster + "_current_tier", 0);
				BackendCommunicationHandler.ShipSetupData ship = JsonUtility.FromJson<BackendCommunicationHandler.ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup"));
				ship.Mana = 50;
				SecurePlayerPrefs.SetString("current_players_ship_setup", JsonUtility.ToJson(ship));
				game.Run("wait 15");
				EnemyScript[] enemies = Enemies();
				// The booster's button (its first tier's mana), then the tutorial's shot at the first ship.
				game.Run("call UIConsumable.Activate", "wait 0.1", "drag 548 599 211 565 0.5", "wait 1.5");
				Assert.Contains("text Count: " + (50 - price), game.Host.Show());
				Assert.Equal(7f, Hp(enemies[0]));
				if (booster == "stun_shots")
				{
					Assert.True((bool)Host.SceneBuilder.Get(enemies[0], "freeze"));
					Assert.Contains(Object.FindObjectsOfType<StunStarsScript>(), s => s.gameObject.activeInHierarchy);
					Assert.Equal(15f, Hp(enemies[1]));
				}
				else
				{
					// Half the shot's damage jumps to the next ship on screen.
					Assert.Equal(11f, Hp(enemies[1]));
				}
			}
		}

		[Fact]
		public void G3_TappingAnEnemyRocketDestroysItWithItsTutorialTheFirstTime()
		{
			// Every pattern has a rocket carrier.
			using (TestGame game = LeagueFight(7, true, "pattern_base_boat_1D,pattern_base_air_1D,pattern_base_sub_1D,pattern_base_air_2D"))
			{
				game.Run("wait 16");
				MoveBossRocketScript rocket = null;
				for (int i = 0; i < 60 && rocket == null; i++)
				{
					game.Run("wait 0.5");
					rocket = Object.FindObjectsOfType<MoveBossRocketScript>().FirstOrDefault(r => r.gameObject.activeInHierarchy && r.showTapTutor && Time.timeScale == 0f);
				}
				// The first rocket waits, time stopped, with the hand on it.
				Assert.NotNull(rocket);
				Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "BossRocketTapHandTutorial" && t.gameObject.activeInHierarchy);
				Vector3 at = Camera.main.WorldToScreenPoint(rocket.transform.position);
				// The carrier is held where a rocket's first leg (up to 2 units right) keeps all of the rocket in view.
				Assert.True(Enemies().Last().transform.position.x + 2.3f < Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)).x);
				game.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y), "wait 1.5");
				Assert.True(SecurePlayerPrefs.HasKey("rocket_tap_is_learned"));
				Assert.Equal(1f, Time.timeScale);
				Assert.False(rocket.gameObject.activeInHierarchy);
			}
		}

		[Fact]
		public void G4_KillsScoreAComboAndDropACoinThatATapPicksUp()
		{
			using (TestGame game = LeagueFight())
			{
				game.Run("wait 15", "drag 548 599 211 565 0.5", "wait 1.5", "drag 548 599 378 595 0.2", "wait 1.5", "drag 548 599 389 657 0.2", "wait 1.5");
				EnemyScript dead = Object.FindObjectsOfType<EnemyScript>().Single(e => e.Dead);
				Assert.Equal("DeadEnemy", dead.tag);
				Assert.Equal(0f, Hp(dead));
				string shown = game.Host.Show();
				Assert.Contains("text Text: Combo: X1", shown);
				LevelCompleteMenu complete = Object.FindObjectOfType<LevelCompleteMenu>(true);
				Assert.Equal(1, complete.ScoreEarned);

				PiastreScript coin = Object.FindObjectsOfType<PiastreScript>().Single(c => c.gameObject.activeInHierarchy);
				Vector3 at = Camera.main.WorldToScreenPoint(coin.transform.position);
				game.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
				Assert.Equal(1, (int)Host.SceneBuilder.Get(complete, "piastresPickedUp"));

			}
		}

		[Fact]
		public void G5_TheShipSinksAndTheFirstResurrectionIsFreeTheNextNeedsRubies()
		{
			using (TestGame game = LeagueFight(1, true))
			{
				SecurePlayerPrefs.SetInt("current_stars_count", 2);
				game.Run("wait 20");
				string before = HpLine(game.Host.Show());
				game.Run("wait 30");
				string shown = game.Host.Show();
				Assert.NotEqual(before, HpLine(shown));
				Assert.Contains("menus: LevelFailedScript(lvl_failed)", shown);
				Assert.Contains("text HpText: 0", shown);
				Assert.Contains("text Title: Game over", shown);
				// The damage states: smoke, fire and holes on, the sails down.
				Transform ship = SpecialEffectsHelper.playerScript.transform;
				Assert.Equal(new[] { true, true, true, false }, new[] { "Smoke", "Fire", "Holes", "Sails" }.Select(n => ship.Find(n).gameObject.activeSelf).ToArray());
				// The defeat costs a league star.
				Assert.Equal(1, SecurePlayerPrefs.GetInt("current_stars_count"));

				// Continue (free the first time), and the menu goes back to the fight.
				game.Run("call PlayerScript.ContinueButtonPresssed", "call EscHandler.BackByStack", "wait 1");
				shown = game.Host.Show();
				Assert.Contains("menus: GameplayScreenMenu(game)", shown);
				Assert.Contains("text HpText: 96", shown);
				Assert.True(SecurePlayerPrefs.HasKey("used_free_ressurect"));
				Assert.Equal(new[] { false, false, false, true }, new[] { "Smoke", "Fire", "Holes", "Sails" }.Select(n => ship.Find(n).gameObject.activeSelf).ToArray());
				Assert.Equal(1f, Time.timeScale);
				// The enemies that stopped when the ship sank move on.
				Assert.All(SpecialEffectsHelper.generator.currentPatternScript.GetAliveEnemies(), e => Assert.False((bool)Host.SceneBuilder.Get(e.GetComponent<MoveEnemyScript>(), "isStopped")));

				// Sunk again with no rubies: the next continue costs 5, and the shop's not-enough-currency menu shows.
				game.Run("wait 40");
				Assert.Contains("menus: LevelFailedScript(lvl_failed)", game.Host.Show());
				game.Run("call PlayerScript.ContinueButtonPresssed", "wait 0.5");
				shown = game.Host.Show();
				Assert.Contains("NotEnoughCurrencyMenu", shown);
				Assert.Contains("text HpText: 0", shown);

				// Back to the harbour.
				game.Run("call LevelFailedScript.ToMainMenu", "wait 4");
				Assert.Contains("scene: Map", game.Host.Show());
			}
		}

		[Fact]
		public void G5_TheSunkShipsPauseHoldsUntilTheFailedMenu()
		{
			using (TestGame game = LeagueFight(1, true))
			{
				game.Run("wait 16", "call PlayerScript.Damage 9999", "wait 1");
				Assert.DoesNotContain("LevelFailedScript", game.Host.Show());
				Assert.Equal(0f, Time.timeScale);
			}
		}

		[Fact]
		public void G3_ATorpedoFiredDownwardPassesThroughItsOwnHull()
		{
			using (TestGame game = LeagueFight(7, true, "pattern_base_air_1,pattern_base_air_2,pattern_base_air_2D,pattern_16_1"))
			{
				BackendCommunicationHandler.ShipSetupData ship = JsonUtility.FromJson<BackendCommunicationHandler.ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup"));
				ship.InstalledItemNames[0] = "classic_torpedo";
				SecurePlayerPrefs.SetString("current_players_ship_setup", JsonUtility.ToJson(ship));
				game.Run("wait 16");
				PlayerScript player = SpecialEffectsHelper.playerScript;
				// Aimed 40 degrees down from the deck: the pull is at twice the angle, away from the aim.
				Vector3 at = Camera.main.WorldToScreenPoint(Object.FindObjectsOfType<TorpedoLauncherScript>().Single(w => w.gameObject.activeInHierarchy).transform.position);
				float twice = -80f * Mathf.Deg2Rad;
				game.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3} 0.2", at.x, at.y, at.x - 170f * Mathf.Cos(twice), at.y - 170f * Mathf.Sin(twice)), "wait 0.5");
				PlayerShotScript torpedo = Object.FindObjectsOfType<PlayerShotScript>().Single(s => s.gameObject.activeInHierarchy && s.name == "TorpedoShot");
				// Below the deck and past the hull's right end, still flying.
				Assert.True(torpedo.transform.position.y < player.transform.position.y && torpedo.transform.position.x > player.transform.position.x + 1.2f, torpedo.transform.position.ToString());
				Assert.True(torpedo.GetComponent<Collider2D>().enabled);
			}
		}

		[Fact]
		public void G5_TheShipSunkByABossShowsTheFailedMenu()
		{
			using (TestGame game = LeagueFight(5, true))
			{
				// The waves shot down as they come, until the boss is on.
				game.Run("wait 8");
				GeneratorScript generator = SpecialEffectsHelper.generator;
				for (int i = 0; i < 60 && (generator.currentPatternScript != null || !generator.BossObject.activeInHierarchy); i++)
				{
					foreach (EnemyScript enemy in Enemies().Where(e => e.IsOnCamera))
					{
						enemy.GetComponent<HealthScript>().Damage(1000f, 0f, 503);
					}
					game.Run("wait 1");
				}
				Assert.True(generator.BossObject.activeInHierarchy);
				Assert.Null(generator.currentPatternScript);
				game.Run("call PlayerScript.Damage 9999", "wait 3");
				Assert.Contains("menus: LevelFailedScript(lvl_failed)", game.Host.Show());
				Assert.DoesNotContain("Exception", game.Output.ToString());
			}
		}

		[Fact]
		public void ALeagueFightAboveLevelOneStartsForAPlayerWhoNeverWonAQuickFight()
		{
			using (TestGame game = new TestGame())
			{
				game.Run("wait 4");
				SecurePlayerPrefs.SetInt("current_avatar_lvl", 12);
				SecurePlayerPrefs.SetBool("cannon_is_learned", true);
				game.Run("call LeagueTableMenu.Show", "wait 2", "call LeagueTableMenu.Fight", "wait 16");
				// Level 12 asks for five patterns; without the quick-fight drop guarantee the two boats are all there is.
				Assert.NotNull(SpecialEffectsHelper.playerScript);
				Assert.StartsWith("pattern_base_boat_", SpecialEffectsHelper.generator.currentPatternScript.name);
				Assert.DoesNotContain("Exception", game.Output.ToString());
			}
		}

		[Fact]
		public void BackAndGoingToTheBackgroundWaitForTheShipThenPause()
		{
			using (TestGame game = LeagueFight(1, true))
			{
				// The announcement and the camera's pan: the ship has not sailed in yet.
				game.Run("wait 7");
				Assert.Null(GameplayScreenMenu.player);
				game.Run("key Escape", "wait 0.5", "app pause", "app resume", "wait 0.5");
				Assert.Contains("menus: GameplayScreenMenu(game)", game.Host.Show());
				game.Run("wait 8", "key Escape", "wait 0.5");
				Assert.Contains("menus: PauseMenuScript(pause)", game.Host.Show());
				Assert.DoesNotContain("Exception", game.Output.ToString());
			}
		}

		[Fact]
		public void ThePauseButtonTakesTapsOnceTheShipIsIn()
		{
			using (TestGame game = LeagueFight(1, true))
			{
				// The HUD's pause button, before the ship has sailed in and after.
				game.Run("wait 7", "tap 1840 880", "wait 0.5");
				Assert.Contains("menus: GameplayScreenMenu(game)", game.Host.Show());
				game.Run("wait 8", "tap 1840 880", "wait 0.5");
				Assert.Contains("menus: PauseMenuScript(pause)", game.Host.Show());
				Assert.DoesNotContain("Exception", game.Output.ToString());
			}
		}
	}
}
