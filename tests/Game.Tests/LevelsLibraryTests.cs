using Xunit;

namespace Game.Tests
{
	public class LevelsLibraryTests
	{
		[Fact]
		public void LoadsALevelAndItsBossAndALaterLevelWithoutOneHasTheDefaultBoss()
		{
			using (new TestGame())
			{
				LevelsLibrary.LoadLevelData(5);
				Assert.Equal(3, LevelsLibrary.patternsInLvl);
				Assert.Equal(39, LevelsLibrary.enemyHP);
				Assert.Equal(8, LevelsLibrary.enemyDmg);
				Assert.Equal(240f, LevelsLibrary.piastresAmount);
				Assert.Equal(1, LevelsLibrary.bossIdx);
				Assert.Equal(600f, LevelsLibrary.bossHp);
				Assert.Equal(16f, LevelsLibrary.bossRocketDmg);

				LevelsLibrary.LoadLevelData(6);
				Assert.Equal(0, LevelsLibrary.bossIdx);
				Assert.Equal(45, LevelsLibrary.enemyHP);
			}
		}
	}
}
