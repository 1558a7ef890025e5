using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartGoesFromSplashThroughLoadingToTheHarbour()
		{
			using (TestGame game = new TestGame())
			{
				Assert.Contains("scene: InitScene", game.Host.Show());
				game.Run("wait 0.4");
				string loading = game.Host.Show();
				Assert.Contains("scene: LoadingScene", loading);
				Assert.Contains("text lvlText: Level 0", loading);
				game.Run("wait 2");
				Assert.Contains("scene: Map", game.Host.Show());
			}
		}
	}
}
