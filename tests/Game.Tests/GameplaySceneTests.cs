using System.Linq;
using SecPlayerPrefs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A league fight started as the harbour starts it: its ship set-ups saved, then the loading scene opens "Gameplay".</summary>
	public class GameplaySceneTests
	{
		/// <summary>
		/// A fight started as the harbour starts a league fight: in the harbour (its inventory and missions
		/// loaded), the player's ship set-up written by HarborScript, the opponent's saved, "Gameplay" to load,
		/// then the loading scene.
		/// </summary>
		static TestGame LeagueFight(int level, bool cannonLearned = true)
		{
			TestGame game = new TestGame("InitScene");
			SecurePlayerPrefs.SetInt("current_avatar_lvl", level);
			game.Run("wait 3");
			Assert.Contains("scene: Map", game.Host.Show());
			if (cannonLearned)
			{
				SecurePlayerPrefs.SetBool("cannon_is_learned", true);
			}
			game.Run("call HarborScript.WriteCurrentPlayerShipSetup");
			SecurePlayerPrefs.SetString("current_players_ship_setup_mpopp", JsonUtility.ToJson(BackendCommunicationHandler.GeneratePlayer(level)));
			SecurePlayerPrefs.SetString("load_lvl", "Gameplay");
			LevelsLibrary.ClearUnlockedPatterns();
			EngineHost.LoadSceneNow("LoadingScene");
			return game;
		}

		[Fact]
		public void LeagueFightLoadsTheLevelAndSendsTheFirstPattern()
		{
			using (TestGame game = LeagueFight(1))
			{
				game.Run("wait 2");
				Assert.Contains("scene: Gameplay", game.Host.Show());
				// Level 1 of Resources/Levels: zone 0, two patterns, enemies of 15 hit points and 4 damage, no boss.
				Assert.Equal(0, LevelsLibrary.zoneIdx);
				Assert.Equal(2, LevelsLibrary.patternsInLvl);
				Assert.Equal(15, LevelsLibrary.enemyHP);
				Assert.Equal(4, LevelsLibrary.enemyDmg);
				Assert.Equal(0, LevelsLibrary.bossIdx);
				Assert.True(SpecialEffectsHelper.generator.gameObject.activeInHierarchy);

				// The announcement (3 s), the camera's pan, the ship sails in, then the first pattern comes.
				game.Run("wait 6");
				Assert.NotNull(SpecialEffectsHelper.playerScript);
				Assert.Equal(SpecialEffectsHelper.playerShip.ShipName, SpecialEffectsHelper.playerScript.name);
				EnemyPatternScript pattern = SpecialEffectsHelper.generator.currentPatternScript;
				Assert.NotNull(pattern);
				Assert.StartsWith("pattern_", pattern.name);
				var enemies = pattern.GetAliveEnemies().ToList();
				Assert.Equal(pattern.EnemiesInPattern.Count, enemies.Count);
				Assert.All(enemies, e => Assert.True(e.HP >= 15f));
				float[] before = enemies.Select(e => e.transform.position.x).ToArray();
				game.Run("wait 1");
				float[] after = enemies.Select(e => e.transform.position.x).ToArray();
				Assert.True(Enumerable.Range(0, before.Length).Any(i => after[i] < before[i] - 0.3f), game.Output.ToString());
				Assert.DoesNotContain("Exception", game.Output.ToString());
			}
		}

		[Fact]
		public void NewCaptainsFirstPatternIsTheCannonTutorial()
		{
			using (TestGame game = LeagueFight(1, false))
			{
				game.Run("wait 8");
				Assert.Equal("pattern_base_boat_0", SpecialEffectsHelper.generator.currentPatternScript.name);
				Assert.Equal(0, SpecialEffectsHelper.currentTutorial);
				// The tutorial slows the fight to a stop while the hand shows the cannon's drag.
				game.Run("wait 2");
				Assert.Equal(0f, Time.timeScale);
				Assert.DoesNotContain("Exception", game.Output.ToString());
			}
		}
	}
}
