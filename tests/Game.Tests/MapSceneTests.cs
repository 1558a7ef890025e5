using Xunit;

namespace Game.Tests
{
	/// <summary>The harbour scene `Map` on a first start: the nickname entry, the harbour, a league fight.</summary>
	public class MapSceneTests
	{
		/// <summary>From the start through the loading to the harbour, where a first start asks for a nickname.</summary>
		[Fact]
		public void AFirstStartReachesTheHarbourAndAsksForANickname()
		{
			using (TestGame game = new TestGame())
			{
				game.Run("wait 3");
				string shown = game.Host.Show();
				Assert.Contains("scene: Map", shown);
				Assert.Contains("InputNicknameMenu(input_nickname)", shown);
				Assert.DoesNotContain("HarborUIScript(harbor)", shown);
			}
		}

		/// <summary>With a nickname entered and the captain's first story read, the harbour shows with its top panel.</summary>
		[Fact]
		public void WithANicknameTheHarbourShowsItsTopPanel()
		{
			using (TestGame game = new TestGame())
			{
				EnterHarbour(game);
				string shown = game.Host.Show();
				Assert.Contains("HarborUIScript(harbor)", shown);
				Assert.DoesNotContain("input_nickname", shown);
				Assert.Contains("text Nickname: Captain", shown);
				Assert.Contains("text Level: 1", shown);
				Assert.Contains("text Currency: ", shown);
				Assert.Contains("piastres: ", shown);
			}
		}

		/// <summary>The harbour's league button opens the table; its Fight goes through the loading scene to Gameplay.</summary>
		[Fact]
		public void ALeagueFightStartedFromTheHarbourReachesGameplay()
		{
			using (TestGame game = new TestGame())
			{
				EnterHarbour(game);
				game.Run("call LeagueTableMenu.Show", "wait 1.5");
				Assert.Contains("LeagueTableMenu(league_table)", game.Host.Show());
				game.Run("call LeagueTableMenu.Fight", "wait 8");
				Assert.Contains("scene: Gameplay", game.Host.Show());
			}
		}

		/// <summary>The first start's screens: the nickname, then the captain's story after league 1.</summary>
		static void EnterHarbour(TestGame game)
		{
			game.Run("wait 3", "call InputNicknameMenu.OnNicknameChanged Captain", "call InputNicknameMenu.Confirm", "wait 0.5");
			for (int line = 0; line < 10 && game.Host.Show().Contains("DialogsMenu(dialog)"); line++)
			{
				game.Run("call DialogsMenu.Next", "wait 0.5");
			}
			game.Run("wait 1");
		}
	}
}
