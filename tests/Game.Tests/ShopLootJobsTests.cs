using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameAnalyticsSDK;
using SecPlayerPrefs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The shop and loot jobs H4-H7 run from the start: the shop, the boosters, the loot boxes, the part shop.</summary>
	public class ShopLootJobsTests
	{
		public ShopLootJobsTests()
		{
			GameAnalytics.Events.Clear();
			// The game's statics live as long as the process; a phone starts them afresh, the tests do it here.
			EscHandlerMainMenu.InOpenLootboxTutorial = false;
			EscHandlerMainMenu.InSetupItemTutorial = false;
			LootboxInfoMenu.ShowOpenLootboxAfterHide = false;
			HarborUIScript.newLootboxesIdxes.Clear();
		}

		/// <summary>A named player past the tutorials, with these rubies, who reaches the harbour.</summary>
		static TestGame PlayerAtHarbour(int rubies, int level = 1, Action before = null)
		{
			TestGame game = new TestGame();
			TestGame.SaveReturningPlayer(level);
			SecurePlayerPrefs.SetFloat("ruby", rubies);
			if (before != null)
			{
				before();
			}
			game.Run("wait 3");
			Assert.Contains("scene: Map", game.Host.Show());
			return game;
		}

		/// <summary>A stored league box of 15 minutes, with two random items and a cannon (and these piastres); started that long ago, or not; count of them.</summary>
		static void StoreBox(TimeSpan? startedAgo, int count = 1, int piastres = 0)
		{
			InventoryScript.Lootbox box = InventoryScript.Lootbox.DefaultValue();
			box.piastres = piastres;
			box.name = "League 1 chest";
			box.secToOpen = 900;
			box.randItemsCount = 2;
			box.garanteedItems = "classic_cannon";
			box.imgIdx = 2;
			if (startedAgo.HasValue)
			{
				box.openingStartTime = (DateTime.Now - startedAgo.Value).ToBinary().ToString(CultureInfo.InvariantCulture);
			}
			InventoryScript.LootboxesInventory boxes = new InventoryScript.LootboxesInventory(Enumerable.Repeat(box, count).ToList());
			SecurePlayerPrefs.SetString("lootboxes_inventory", JsonUtility.ToJson(boxes));
			// The game has already read its saved boxes while starting; it reads them again as a new start would.
			InventoryScript.LoadLootboxes();
		}

		static int Items()
		{
			return InventoryScript.hullsInventory.hullsList.Count + InventoryScript.weaponInventory.weaponList.Count;
		}

		static string Line(string shown, string start)
		{
			return shown.Split('\n').FirstOrDefault(l => l.StartsWith(start)) ?? "";
		}

		static int Count(string shown, string text)
		{
			return shown.Split('\n').Count(l => l.StartsWith(text));
		}

		static GameObject Active(string name)
		{
			return EngineHost.AllObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		// ---- H4 shop ----

		[Fact]
		public void H4_ThePiastrePackAndTheBoughtBoxCostRubiesAndTheRubyPacksAreNotPaid()
		{
			using (TestGame game = PlayerAtHarbour(100))
			{
				Assert.Contains("menus: HarborUIScript(harbor)", game.Host.Show());
				int items = Items();
				game.Run("call ShopDialog.Show", "wait 1");
				string shop = game.Host.Show();
				Assert.Contains("text RubyPack1Price: " + IapHandler.pack1Price, shop);
				Assert.Contains("text RubyPack6Price: " + IapHandler.pack6Price, shop);
				Assert.Contains("text Lootbox0Price: 20", shop);

				game.Run("call ShopDialog.BuyPiastrePack 0", "wait 0.5");
				Assert.Contains("piastres: 500  rubies: 90", game.Host.Show());

				// The wooden box for 20 rubies opens at once: two items join the inventory and show in the preview.
				game.Run("call ShopDialog.BuyLootbox 0", "wait 1");
				Assert.Contains("OpenLootboxMenuScript(open_lootbox)", game.Host.Show());
				game.Run("call OpenLootboxMenuScript.OpenLootbox", "wait 1.5");
				string drop = game.Host.Show();
				Assert.Contains("DropPreviewMenu(item_preview)", drop);
				Assert.Equal(2, Count(drop, "text Title: New item!"));
				Assert.Equal(items + 2, Items());
				Assert.Contains("rubies: 70", drop);
				game.Run("call DropPreviewMenu.TakeDrop", "wait 1");
				Assert.Contains("menus: ShopDialog(shop)", game.Host.Show());
				Assert.DoesNotContain("error:", game.Output.ToString());
			}
		}

		/// <summary>Too few rubies: nothing is bought, the not-enough-currency menu names what was wanted, and its Shop button leads back to the shop.</summary>
		[Fact]
		public void H4_TooFewRubiesShowNotEnoughCurrencyForAPackOrABox()
		{
			using (TestGame game = PlayerAtHarbour(30))
			{
				game.Run("call ShopDialog.Show", "wait 1", "call ShopDialog.BuyPiastrePack 1", "wait 0.5");
				Assert.Contains("menus: ShopDialog(shop), NotEnoughCurrencyMenu(not_enough_currency)", game.Host.Show());
				game.Run("key Escape", "wait 1", "call ShopDialog.BuyLootbox 1", "wait 0.5");
				string shown = game.Host.Show();
				Assert.Contains("NotEnoughCurrencyMenu(not_enough_currency)", shown);
				Assert.Contains("piastres: -  rubies: 30", shown);
				Assert.Contains("design:Not Enough Currency:Ruby, Place - buy piastre pack1", GameAnalytics.Events);
				Assert.Contains("design:Not Enough Currency:Ruby, Place - buy lootbox1", GameAnalytics.Events);
				// Its Shop button closes it over the open shop.
				game.Run("tap 960 240", "wait 1");
				Assert.Contains("menus: ShopDialog(shop)" + Environment.NewLine, game.Host.Show());
			}
		}

		/// <summary>A tab scrolls the shop to its section and is the only one toggled; scrolling by hand toggles the tab of the section in view.</summary>
		[Fact]
		public void H4_TheTabsFollowTheSectionInView()
		{
			using (TestGame game = PlayerAtHarbour(0))
			{
				Func<bool[]> untoggled = () => new[] { "PiastresTab", "RubiesTab", "LootboxesTab" }.Select(n => Active(n).GetComponent<Animator>().GetBool("untoggled")).ToArray();
				game.Run("call ShopDialog.Show", "wait 1");
				Assert.Equal(new[] { false, true, true }, untoggled());
				game.Run("call ShopDialog.ToggleFilter 2", "wait 1.2");
				Assert.Equal(new[] { true, true, false }, untoggled());
				RectTransform section = (RectTransform)Active("Section2").transform;
				RectTransform content = (RectTransform)section.parent;
				Assert.Equal(-section.anchoredPosition.x - 960f + 550f, content.anchoredPosition.x, 1);
				Assert.True(content.parent.GetComponent<UnityEngine.UI.ScrollRect>().enabled);

				// Scrolled back by hand to its start (where a fling to the right stops), the shop toggles the piastre packs' tab.
				content.anchoredPosition = new Vector2(7700f, content.anchoredPosition.y);
				game.Run("wait 0.2");
				Assert.Equal(new[] { false, true, true }, untoggled());
			}
		}

		// ---- H5 boosters ----

		[Fact]
		public void H5_BoosterPacksRaiseTheCountsForRubies()
		{
			using (TestGame game = PlayerAtHarbour(40))
			{
				game.Run("call BoosterShopDialog.Show", "wait 1", "call BoosterShopDialog.BuyThunderStrike false", "call BoosterShopDialog.BuyThunderStrike true", "wait 0.5");
				string shown = game.Host.Show();
				Assert.Equal(13, SecurePlayerPrefs.GetInt("UltraAttackCount"));
				Assert.Contains("rubies: 23", shown);
				Assert.Contains("index=1></size> 23", Line(shown, "text Currency:"));

				// Too few rubies for a second big pack after a third: the count stays.
				game.Run("call BoosterShopDialog.BuyThunderStrike true", "call BoosterShopDialog.BuyThunderStrike true", "wait 0.5");
				Assert.Equal(23, SecurePlayerPrefs.GetInt("UltraAttackCount"));
				Assert.Contains("NotEnoughCurrencyMenu(not_enough_currency)", game.Host.Show());
				Assert.Contains("rubies: 11", game.Host.Show());
			}
		}

		/// <summary>Each booster opens at its level: at level 1 only the thunderstrike packs, at level 3 all six, side by side.</summary>
		[Fact]
		public void H5_TheBoostersShownFollowThePlayersLevel()
		{
			using (TestGame game = PlayerAtHarbour(0, 1))
			{
				game.Run("call BoosterShopDialog.Show", "wait 1");
				string shown = game.Host.Show();
				Assert.Contains("text ThunderBigPrice: 12", shown);
				Assert.DoesNotContain("SlowMoSmallPrice", shown);
				Assert.DoesNotContain("ShieldSmallPrice", shown);
			}
			using (TestGame game = PlayerAtHarbour(0, 3))
			{
				game.Run("call BoosterShopDialog.Show", "wait 1");
				string[] names = { "ThunderSmall", "ThunderBig", "SlowMoSmall", "SlowMoBig", "ShieldSmall", "ShieldBig" };
				float[] xs = names.Select(n => Active(n).transform.localPosition.x).ToArray();
				Assert.Equal(new[] { -1425f, -855f, -285f, 285f, 855f, 1425f }, xs);
			}
		}

		/// <summary>A league won by time at the harbour raises the level; the slow-motion packs that open then take their places.</summary>
		[Fact]
		public void H5_BoostersThatOpenDuringTheVisitTakeTheirPlaces()
		{
			Backend.BackendServer.Reset();
			try
			{
				using (TestGame game = PlayerAtHarbour(0, 1, () => SecurePlayerPrefs.SetInt("current_stars_count", 9)))
				{
					game.Run("call BoosterShopDialog.Show", "wait 1", "key Escape", "wait 1");
					Backend.BackendServer.Instance.Clock = () => DateTime.UtcNow + Backend.BackendServer.Instance.LeagueDuration;
					game.Run("wait 2", "call LeagueEndMenuScript.Hide", "wait 8", "key Escape", "wait 1", "key Escape", "wait 1");
					Assert.Contains("level: 2", game.Host.Show());
					game.Run("call BoosterShopDialog.Show", "wait 1");
					string[] names = { "ThunderSmall", "ThunderBig", "SlowMoSmall", "SlowMoBig" };
					Assert.Equal(new[] { -855f, -285f, 285f, 855f }, names.Select(n => Active(n).transform.localPosition.x).ToArray());
				}
			}
			finally
			{
				Backend.BackendServer.Reset();
			}
		}

		// ---- H6 loot boxes ----

		[Fact]
		public void H6_TheChestStartsOpeningCountsDownAndOpensNowForRubies()
		{
			using (TestGame game = PlayerAtHarbour(10, 1, () => StoreBox(null)))
			{
				int items = Items();
				game.Run("call LootboxHarborChest.OpenDetailsMenu", "wait 1");
				Assert.Contains("text TimeToOpen: Unlock <sprite=\"button_icons\" index=5>15M 0S", game.Host.Show());
				game.Run("call LootboxInfoMenu.StartOpenProcess", "wait 3");
				string counting = game.Host.Show();
				Assert.Contains("text Chest0Timer: <sprite=\"button_icons\" index=5>14M 56S", counting);
				// (12 - 1) / 3540 * (896 - 60) + 1 rounds to 4 rubies.
				Assert.Contains("text OpenForRubyLabel: Open now <sprite=\"button_icons\" index=1>4", counting);
				Assert.NotEqual("", InventoryScript.lootboxesInventory.lootboxesList[0].openingStartTime);

				game.Run("call LootboxInfoMenu.SpeedupForRuby", "wait 1");
				Assert.Contains("OpenLootboxMenuScript(open_lootbox)", game.Host.Show());
				Assert.Contains("rubies: 6", game.Host.Show());
				game.Run("call OpenLootboxMenuScript.OpenLootbox", "wait 1.5");
				string drop = game.Host.Show();
				Assert.Contains("DropPreviewMenu(item_preview)", drop);
				Assert.Equal(3, Count(drop, "text Title: New item!"));
				Assert.Contains("text Name: Cannon", drop);
				Assert.Equal(items + 3, Items());
				Assert.Empty(InventoryScript.lootboxesInventory.lootboxesList);
				Assert.Contains("\"lootboxesList\":[]", SecurePlayerPrefs.GetString("lootboxes_inventory"));
				game.Run("call DropPreviewMenu.TakeDrop", "wait 1");
				Assert.Contains("menus: HarborUIScript(harbor)", game.Host.Show());
				Assert.DoesNotContain("error:", game.Output.ToString());
			}
		}

		/// <summary>A second box opened in the same visit shows its items after its piastres, as the first did.</summary>
		[Fact]
		public void H6_ASecondBoxOfTheVisitShowsItsItemsAfterItsPiastres()
		{
			using (TestGame game = PlayerAtHarbour(10, 1, () => StoreBox(null, 2, 50)))
			{
				for (int box = 0; box < 2; box++)
				{
					game.Run("call LootboxHarborChest.OpenDetailsMenu", "wait 1", "call LootboxInfoMenu.StartOpenProcess", "wait 1", "call LootboxInfoMenu.SpeedupForRuby", "wait 1",
						"call OpenLootboxMenuScript.OpenLootbox", "wait 1.5", "call DropPreviewMenu.TakeDrop", "wait 1");
					Assert.Contains("menus: DropPreviewMenu(item_preview)", game.Host.Show());
					game.Run("call DropPreviewMenu.TakeDrop", "wait 1");
					Assert.Contains("menus: HarborUIScript(harbor)", game.Host.Show());
				}
				Assert.Contains("piastres: 100", game.Host.Show());
			}
		}

		/// <summary>The time the game was closed counts: 10 of 15 minutes gone leave about 5; a box due while closed opens on entry.</summary>
		[Fact]
		public void H6_TheTimerRunsWhileTheGameIsClosed()
		{
			using (TestGame game = PlayerAtHarbour(0, 1, () => StoreBox(TimeSpan.FromMinutes(10))))
			{
				Assert.Matches("text Chest0Timer: <sprite=\"button_icons\" index=5>4M 5\\dS", game.Host.Show());
				Assert.Contains("text Chest0OpenPrice: <sprite=\"button_icons\" index=1>2", game.Host.Show());
			}
			using (TestGame game = PlayerAtHarbour(0, 1, () => StoreBox(TimeSpan.FromMinutes(16))))
			{
				Assert.Contains("OpenLootboxMenuScript(open_lootbox)", game.Host.Show());
			}
		}

		/// <summary>A box of 30 hours shows all its hours before and after it starts opening.</summary>
		[Fact]
		public void H6_AChestWithMoreThanADayLeftShowsAllItsHours()
		{
			using (TestGame game = PlayerAtHarbour(0, 1, () => { StoreBox(null); InventoryScript.Lootbox box = InventoryScript.lootboxesInventory.lootboxesList[0]; box.secToOpen = 30 * 3600; InventoryScript.lootboxesInventory.lootboxesList[0] = box; }))
			{
				game.Run("tap 184 236", "wait 1");
				Assert.Contains("text TimeToOpen: Unlock <sprite=\"button_icons\" index=5>30H ", game.Host.Show());
				game.Run("tap 960 290", "wait 1");
				Assert.Contains("text Chest0Timer: <sprite=\"button_icons\" index=5>29H 59M ", game.Host.Show());
			}
		}

		/// <summary>Too few rubies keep the box; a video opens it free.</summary>
		[Fact]
		public void H6_TooFewRubiesKeepTheBoxAndAVideoOpensItFree()
		{
			using (TestGame game = PlayerAtHarbour(1, 1, () => StoreBox(TimeSpan.FromMinutes(10))))
			{
				game.Run("call LootboxHarborChest.OpenDetailsMenu", "wait 1", "call LootboxInfoMenu.SpeedupForRuby", "wait 0.5");
				string refused = game.Host.Show();
				Assert.Contains("LootboxInfoMenu(lootbox_info), NotEnoughCurrencyMenu(not_enough_currency)", refused);
				Assert.Contains("rubies: 1", refused);

				game.Run("key Escape", "wait 1", "call LootboxInfoMenu.SpeedupForAds", "wait 5");
				Assert.Contains("OpenLootboxMenuScript(open_lootbox)", game.Host.Show());
				game.Run("call OpenLootboxMenuScript.OpenLootbox", "wait 1.5");
				Assert.Equal(3, Count(game.Host.Show(), "text Title: New item!"));
				Assert.Contains("rubies: 1", game.Host.Show());
				Assert.Empty(InventoryScript.lootboxesInventory.lootboxesList);
			}
		}

		/// <summary>The open-box tutorial's blackout takes a tap on a chest beneath it, away from its cutout.</summary>
		[Fact]
		public void H6_ATapOnTheTutorialBlackoutDoesNotReachTheChestBeneath()
		{
			using (TestGame game = PlayerAtHarbour(0, 1, () => { StoreBox(null, 4); SecurePlayerPrefs.DeleteKey("open_box_tutor_complete"); SecurePlayerPrefs.SetBool("prize_rubies_for_open_box", true); }))
			{
				// The fourth chest, at the quay's right end (world x 4.6).
				game.Run("tap 1736 236", "wait 1");
				Assert.DoesNotContain("LootboxInfoMenu", game.Host.Show());
			}
		}

		/// <summary>A reward card's double-for-video button plays the video and pays the piastres once more.</summary>
		[Fact]
		public void H6_DoubleForVideoPaysTheRewardAgain()
		{
			using (TestGame game = PlayerAtHarbour(0))
			{
				game.Run("call DropPreviewMenu.SetCurrencyDrop 80 0 0", "call DropPreviewMenu.Show", "wait 1");
				Assert.Contains("piastres: 80", game.Host.Show());
				Vector3 at = Active("DoubleForVideo").transform.position;
				game.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x + 960f, at.y + 540f), "wait 5");
				Assert.Contains("piastres: 160", game.Host.Show());
			}
		}

		// ---- H7 part shop ----

		[Fact]
		public void H7_ASetShowsItsLookOnEveryPart()
		{
			using (TestGame game = PlayerAtHarbour(0))
			{
				game.Run("call PaartShopSelectSetMenu.Show", "wait 1");
				Assert.Contains("PaartShopSelectSetMenu(part_shop_sets)", game.Host.Show());
				game.Run("call PartShopMenu.Show", "call PartShopMenu.SelectVikingSet", "wait 1", "call PartShopMenu.SelectItemByIdx 2");
				Assert.Contains("menus: PartShopMenu(part_shop)", game.Host.Show());
				List<GameObject> looks = EngineHost.AllObjects().Where(o => o.activeInHierarchy && o.transform.parent != null && o.transform.parent.name.StartsWith("Part_")
					&& (o.name == "Classic" || o.name == "Rome" || o.name == "Viking" || o.name == "China")).ToList();
				Assert.Equal(5, looks.Count);
				Assert.All(looks, o => Assert.Equal("Viking", o.name));
				game.Run("key Escape", "wait 1");
				Assert.Contains("PaartShopSelectSetMenu(part_shop_sets)", game.Host.Show());
				Assert.DoesNotContain("PartShopMenu(part_shop)", game.Host.Show());
			}
		}

		/// <summary>The part-fix tutorial leaves only the first set, locks back, scrolls to its part, and ends for good.</summary>
		[Fact]
		public void H7_TheFixTutorialLeadsToItsPart()
		{
			using (TestGame game = PlayerAtHarbour(0, 1, () => SecurePlayerPrefs.SetInt("must_show_fix_tutorial_idx", 1)))
			{
				game.Run("call PaartShopSelectSetMenu.Show", "wait 1");
				Assert.True(Active("ClassicSet").GetComponent<UnityEngine.UI.Button>().interactable);
				Assert.False(Active("VikingSet").GetComponent<UnityEngine.UI.Button>().interactable);
				game.Run("call PartShopMenu.Show", "call PartShopMenu.SelectClassicSet", "wait 1");
				Assert.Equal(-1140f, Active("Part_ship").transform.parent.localPosition.x);
				game.Run("call PartShopMenu.DisableFixTutorial", "wait 1");
				Assert.False(SecurePlayerPrefs.HasKey("must_show_fix_tutorial_idx"));
				Assert.Contains("PaartShopSelectSetMenu(part_shop_sets)", game.Host.Show());
				Assert.DoesNotContain("PartShopMenu(part_shop)", game.Host.Show());
				Assert.False(Active("VikingSet").GetComponent<UnityEngine.UI.Button>().interactable);
			}
		}
	}
}
