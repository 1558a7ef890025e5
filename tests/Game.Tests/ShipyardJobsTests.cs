/*
 * Plays the shipyard through gestures given in screen pixels and checks the inventory that
 * InventoryScript keeps and saves. Returning and ReturningToTutorial write a hull list and a
 * weapon list as JSON into the saved keys, then restart the game so that it loads them and reaches
 * the harbour. The tests then open the shipyard, tap, drag or pinch at fixed points, and read back
 * InventoryScript's static lists, the saved JSON and the text dump. Installed reduces the weapon
 * list to name@slot strings, where -1 means the weapon is not on the ship.
 */
using System.Linq;
using SecPlayerPrefs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The shipyard jobs H1-H3 as a player does them: the inventory kept between runs, the cards and the ship,
	/// drag and drop onto the ship's slots and the fuse and sell zones. Screen points are those of the
	/// 1920x1080 screen: the strip of cards at y 160, the ship's slots at y 535 (x 736, 877, 1019), the fuse
	/// zone at the left edge and the sell zone at the bottom-right corner.
	/// </summary>
	public class ShipyardJobsTests
	{
		/// <summary>A tap on the middle of the active screen object of that name (the canvas spans the screen from its centre).</summary>
		static string TapOn(string name)
		{
			GameObject target = EngineHost.AllObjects().First(o => o.activeInHierarchy && o.name == name);
			Vector3 at = target.transform.position;
			// A position of (-765, -380) becomes "tap 195 160".
			return "tap " + (at.x + 960f) + " " + (at.y + 540f);
		}

		/// <summary>
		/// Both properties find the button's position each time they are read, so they must be read
		/// while that button is active.
		/// </summary>
		static string OpenShipyard { get { return TapOn("ShipyardButton"); } }

		static string Back { get { return TapOn("BackButton"); } }
		/// <summary>
		/// A fast 0.1-second swipe from x 1500 to 700 along the strip scrolls it to its last cards.
		/// </summary>
		const string ScrollStripToTheEnd = "drag 1500 160 700 160 0.1";

		static string Weapon(string name, int tier = 0, int points = 0)
		{
			// The weapon is built at nominal stats with the given tier and fuse points. Its
			// installedSlotIdx of -1 is the only -1 in the string, which is what lets a test's
			// Replace("-1", "0") put it into slot 0.
			return "{\"name\":\"" + name + "\",\"currentTier\":" + tier + ",\"installedSlotIdx\":-1,\"dmgFromNominal\":1.0,\"extraDmgFromNominal\":1.0,"
				+ "\"realodFromNominal\":1.0,\"critChanceFromNominal\":1.0,\"isNew\":false,\"fuzePoints\":" + points + "}";
		}

		/// <summary>
		/// A returning player with two hulls (the wooden boat with two slots on the ship, the metal boat with
		/// three) and the weapons given, who has seen the tutorials; the game starts again and reaches the harbour.
		/// </summary>
		static TestGame Returning(float money, params string[] weapons)
		{
			return ReturningToTutorial(money, null, weapons);
		}

		/// <summary>The same player, with the install tutorial of that weapon waiting (its first sniper dropped).</summary>
		static TestGame ReturningToTutorial(float money, string installTutorial, params string[] weapons)
		{
			// The caller owns the returned game and must dispose of it, as the tests do with
			// using.
			TestGame game = new TestGame();
			// The tutorials' statics, which a phone would start afresh with the app.
			EscHandlerMainMenu.InStartLeagueTutor = EscHandlerMainMenu.InSetupItemTutorial = ShipyardUIScript.inExitShipyardTutorial = false;
			// Null means no install tutorial is waiting.
			if (installTutorial != null)
			{
				SecurePlayerPrefs.SetString("show_item_install_tutor", installTutorial);
			}
			SecurePlayerPrefs.SetString("nickname", "Captain");
			// These keys mark the tutorials, the rate prompt and the first sniper drop as done, so
			// start-up goes straight to the harbour.
			foreach (string done in new[] { "lvlup1_shown", "dialog_after_1_showed", "quickfight_tutr_complete", "open_box_tutor_complete", "start_lvl_tutorial_complete", "dont_remind_rate", "first_sniper_dropped" })
			{
				SecurePlayerPrefs.SetBool(done, true);
			}
			SecurePlayerPrefs.SetFloat("money", money);
			// The wooden boat is on the ship and has slots 0 and 1 open; the metal boat has three
			// slots open and 1.05 hp.
			SecurePlayerPrefs.SetString("hulls_inventory", "{\"hullsList\":["
				+ "{\"name\":\"wooden_boat\",\"currentTier\":0,\"activeSlots\":[true,true,false,false],\"hpFromNominal\":1.0,\"selected\":true,\"isNew\":false,\"fuzePoints\":0},"
				+ "{\"name\":\"metal_boat\",\"currentTier\":0,\"activeSlots\":[true,true,true,false],\"hpFromNominal\":1.05,\"selected\":false,\"isNew\":false,\"fuzePoints\":0}]}");
			// With no weapons the list is joined to an empty JSON array.
			SecurePlayerPrefs.SetString("weapon_inventory", "{\"weaponList\":[" + string.Join(",", weapons) + "]}");
			// The restart makes the game read the keys written above, and the wait lets it reach
			// the harbour.
			game.Host.Start();
			game.Run("wait 3");
			return game;
		}

		static string[] Installed()
		{
			// The strings follow inventory order, so tests can compare the whole array.
			return InventoryScript.weaponInventory.weaponList.Select(w => w.name + "@" + w.installedSlotIdx).ToArray();
		}

		[Fact]
		public void H1TheStartingShipIsKeptAndReadBackOnTheNextRun()
		{
			using (TestGame game = new TestGame())
			{
				game.Run("wait 3");
				// A new player has only the wooden boat, with one slot open, a random hp
				// multiplier within the constants' range, and no weapons.
				InventoryScript.InventoryHullData first = InventoryScript.hullsInventory.hullsList.Single();
				Assert.Equal("wooden_boat", first.name);
				Assert.Equal(new[] { true, false, false, false }, first.activeSlots);
				Assert.InRange(first.hpFromNominal, 1f + Constants.HullHpMultMinRand, 1f + Constants.HullHpMultMaxRand);
				Assert.Empty(InventoryScript.weaponInventory.weaponList);

				game.Host.Start();
				game.Run("wait 3");
				// The same hp after a restart shows that the rolled value was saved and not rolled
				// again.
				Assert.Equal(first.hpFromNominal, InventoryScript.hullsInventory.hullsList.Single().hpFromNominal);
				Assert.Equal(3, InventoryScript.hullsData["wooden_boat"].supportedItemTypesPerSlot[0].Length);
			}
		}

		[Fact]
		public void H1ARolledWeaponHasStatsWithinTheRangesAndAHullItsForcedSlots()
		{
			using (TestGame game = new TestGame())
			{
				// Twenty draws give the random multipliers a fair chance to leave their ranges.
				for (int i = 0; i < 20; i++)
				{
					InventoryScript.InventoryWeaponData weapon = InventoryScript.DropWeapon("cat_metal");
					Assert.Contains("metal", weapon.name);
					Assert.InRange(weapon.dmgFromNominal, Constants.WeaponMinDmgMult, Constants.WeaponMaxDmgMult);
					Assert.InRange(weapon.extraDmgFromNominal, Constants.WeaponMinExtraDmgMult, Constants.WeaponMaxExtraDmgMult);
					Assert.InRange(weapon.realodFromNominal, Constants.WeaponMinReloadMult, Constants.WeaponMaxReloadMult);
					Assert.InRange(weapon.critChanceFromNominal, Constants.WeaponMinCritChanceMult, Constants.WeaponMaxCritChanceMult);
				}
				InventoryScript.InventoryHullData hull = InventoryScript.DropHull("hull_metal_boat3");
				Assert.Equal("metal_boat", hull.name);
				// Three of the hull's slots must be open.
				Assert.Equal(3, hull.activeSlots.Count(s => s));
			}
		}

		[Fact]
		public void H1AnAddedItemIsSavedAndUnlocksItsEnemyPatterns()
		{
			using (TestGame game = new TestGame())
			{
				// The unlocked patterns are cleared and reloaded, so pattern_15_1 can only come
				// from adding the submarine.
				LevelsLibrary.ClearUnlockedPatterns();
				LevelsLibrary.LoadAvailiblePatterns();
				InventoryScript.AddToInventory(InventoryScript.DropHull("metal_submarine"));
				Assert.Contains("pattern_15_1", LevelsLibrary.unlockedPatterns);
				Assert.Contains("metal_submarine", SecurePlayerPrefs.GetString("hulls_inventory"));
			}
		}

		/// <summary>A drag over the strip carries the cards with the finger; a card is dragged out only after a hold.</summary>
		[Fact]
		public void H2ADragOverTheStripCarriesTheCardsWithTheFinger()
		{
			using (TestGame game = Returning(300f, Weapon("classic_torpedo"), Weapon("classic_harpoon"), Weapon("classic_sniper"), Weapon("metal_cannon")))
			{
				game.Run(OpenShipyard, "wait 1.5");
				Transform card = Object.FindObjectsOfType<InventoryUIItem>().First(c => c.gameObject.activeInHierarchy).transform;
				float before = card.position.x;
				// A two-second drag 600 pixels to the left, with no hold, must move a card by
				// about that much and pull nothing out.
				game.Run("drag 1500 160 900 160 2");
				Assert.InRange(card.position.x, before - 620f, before - 590f);
				Assert.Equal(new[] { "classic_torpedo@-1", "classic_harpoon@-1", "classic_sniper@-1", "metal_cannon@-1" }, Installed());
			}
		}

		[Fact]
		public void H2ATapWhoseFingerSlipsATinyBitDownSelectsTheCard()
		{
			using (TestGame game = Returning(300f))
			{
				// The finger slips half a pixel down; that still counts as a tap, so the card's
				// details show and no dragged world item appears.
				game.Run(OpenShipyard, "wait 1.5", "drag 1740 160 1740 159.5 0.1", "wait 0.5");
				Assert.Contains("text Name: Iron boat", game.Host.Show());
				Assert.Null(Object.FindObjectOfType<InventoryWorldItem>());
			}
		}

		[Fact]
		public void H2ACardShowsItsItemAndDraggingAHullAndAWeaponOntoTheShipFitsThem()
		{
			using (TestGame game = Returning(300f, Weapon("classic_torpedo"), Weapon("classic_harpoon"), Weapon("classic_sniper"), Weapon("metal_cannon")))
			{
				game.Run(OpenShipyard, "wait 1.5", "tap 1740 160", "wait 0.3");
				string card = game.Host.Show();
				Assert.Contains("ShipyardUIScript(shipyard)", card);
				Assert.Contains("text Name: Iron boat", card);
				// The card at x 1740 is the metal boat, and its card shows its hp of 157.
				Assert.Contains("index=6>157", card);

				// The hull card is dragged onto the ship at (960, 405), which selects the metal
				// boat. After scrolling, the harpoon card at x 195 is dropped on slot 0 at x 736.
				game.Run("drag 1740 160 960 405 1 0.3", "wait 0.5", ScrollStripToTheEnd, "wait 1", "drag 195 160 736 535 1 0.3", "wait 0.5");
				Assert.True(InventoryScript.hullsInventory.hullsList[1].selected);
				Assert.Contains("classic_harpoon@0", Installed());

				game.Run(Back, "wait 1");
				string harbour = game.Host.Show();
				// Back at the harbour, the panel shows the new hull's 157 hp.
				Assert.Contains("text HpText: 157", harbour);
				Assert.Contains("text WaterDamage: 31", harbour);
				Assert.Contains("classic_harpoon", SecurePlayerPrefs.GetString("weapon_inventory"));
			}
		}

		[Fact]
		public void H2ASlotRefusesAWeaponItDoesNotSupportAndAWeaponDraggedOffTheShipComesOff()
		{
			using (TestGame game = Returning(300f, Weapon("classic_torpedo"), Weapon("classic_harpoon"), Weapon("classic_sniper"), Weapon("metal_cannon")))
			{
				// The wooden boat's slot 1 takes torpedoes, snipers and cannons, not harpoons.
				game.Run(OpenShipyard, "wait 1.5", ScrollStripToTheEnd, "wait 1", "drag 195 160 877 535 1 0.3", "wait 0.5");
				Assert.Contains("classic_harpoon@-1", Installed());
				// The same card dropped on slot 0 is accepted.
				game.Run("drag 195 160 736 535 1 0.3", "wait 0.5");
				Assert.Contains("classic_harpoon@0", Installed());
				// Dragging it from slot 0 to slot 1 is refused and leaves it in slot 0.
				game.Run("drag 736 535 877 535 0.5", "wait 0.5");
				Assert.Contains("classic_harpoon@0", Installed());
				// Dropping it away from the ship at (960, 800) takes it off the ship, leaving
				// every weapon at -1.
				game.Run("drag 736 535 960 800 0.5", "wait 0.5");
				Assert.Equal(new[] { "classic_torpedo@-1", "classic_harpoon@-1", "classic_sniper@-1", "metal_cannon@-1" }, Installed());
			}
		}

		[Fact]
		public void H2AHullThatRefusesAWeaponInSlotZeroTakesItOffAndTheShipyardOpensOnTheHullOnTheShip()
		{
			using (TestGame game = new TestGame())
			{
				TestGame.SaveReturningPlayer();
				SecurePlayerPrefs.SetString("hulls_inventory", "{\"hullsList\":["
					+ "{\"name\":\"wooden_boat\",\"currentTier\":0,\"activeSlots\":[true,false,false,false],\"hpFromNominal\":1.0,\"selected\":true,\"isNew\":false,\"fuzePoints\":0},"
					+ "{\"name\":\"metal_submarine\",\"currentTier\":0,\"activeSlots\":[true,false,false,false],\"hpFromNominal\":1.0,\"selected\":false,\"isNew\":false,\"fuzePoints\":0}]}");
				// The harpoon starts in slot 0 of the wooden boat.
				SecurePlayerPrefs.SetString("weapon_inventory", "{\"weaponList\":[" + Weapon("classic_harpoon").Replace("-1", "0") + "]}");
				game.Host.Start();
				game.Run("wait 3");
				// The submarine card is dragged onto the ship while the harpoon sits in slot 0.
				game.Run(OpenShipyard, "wait 1.5", "drag 1740 160 960 405 1 0.3", "wait 0.5");
				// The submarine's slot 0 takes torpedoes and cannons only.
				Assert.Equal(new[] { "classic_harpoon@-1" }, Installed());
				// Started again, the shipyard opens on the hull on the ship.
				game.Run(Back, "wait 1");
				game.Host.Start();
				// The daily reward shown at this start is claimed before the shipyard is opened.
				game.Run("wait 3", "call DailyRewardMenu.Claim", "wait 1");
				game.Run(OpenShipyard, "wait 1.5");
				Assert.Contains("text Name: Iron submarine", game.Host.Show());
			}
		}

		[Fact]
		public void H2TappingASlotOpensItsTabAndTheCameraZoomsEachTimeTheShipyardOpens()
		{
			using (TestGame game = Returning(300f))
			{
				// (884, 506) lies on the ship's second slot, so its tab opens with the title Slot
				// 2.
				game.Run(OpenShipyard, "wait 1.5", "tap 884 506", "wait 0.3");
				Assert.Contains("text SlotTabTitle: Slot 2", game.Host.Show());
				game.Run(Back, "wait 1");
				game.Run(OpenShipyard, "wait 1.5", "pinch 960 700 200 600 0.5", "wait 0.5");
				// After the shipyard is reopened the pinch must still zoom, bringing the
				// orthographic size below 3.
				Assert.True(Camera.main.orthographicSize < 3f);
			}
		}

		[Fact]
		public void H2TwoFingersHeldStillKeepTheZoom()
		{
			using (TestGame game = Returning(300f))
			{
				game.Run(OpenShipyard, "wait 1.5", "pinch 960 700 400 400 0.1");
				float size = Camera.main.orthographicSize;
				game.Run("pinch 960 700 400 400 3");
				// Holding the same pinch for three seconds must not change the size, to three
				// decimal places.
				Assert.Equal(size, Camera.main.orthographicSize, 3);
			}
		}

		[Fact]
		public void H2TheInstallTutorialEndsWhenItsWeaponIsOnTheShip()
		{
			using (TestGame game = ReturningToTutorial(300f, "classic_sniper", Weapon("classic_torpedo"), Weapon("classic_harpoon"), Weapon("classic_sniper"), Weapon("metal_cannon")))
			{
				// The tutorial's card is brought to the middle of the strip and the hand points at a slot for it.
				game.Run(OpenShipyard, "wait 1.5");
				// The tutorial's card is brought to x 960 and the strip is locked so it stays
				// there.
				Assert.True(InventoryUIItem.scrollDisabledForTutor);
				Assert.NotNull(Object.FindObjectOfType<ConnectTutorialHand>());
				game.Run("drag 960 160 736 535 1 0.3", "wait 0.5");
				Assert.Contains("classic_sniper@0", Installed());
				// Installing the tutorial's weapon removes the tutorial key and starts the exit
				// tutorial.
				Assert.False(SecurePlayerPrefs.HasKey("show_item_install_tutor"));
				Assert.True(ShipyardUIScript.inExitShipyardTutorial);
				// The blackout leaves only the back button to tap.
				game.Run(Back, "wait 2");
				Assert.False(ShipyardUIScript.inExitShipyardTutorial);
				Assert.Contains("MapUIScript(map)", game.Host.Show());
			}
		}

		[Fact]
		public void H3FusingRaisesTheTierAndSellingPaysWhatTheLabelSays()
		{
			using (TestGame game = Returning(400f, Weapon("classic_torpedo"), Weapon("classic_harpoon"), Weapon("classic_sniper"), Weapon("metal_cannon"), Weapon("golden_sniper")))
			{
				// A golden sniper into a classic one: (20 base points) * 1.5 same type * 2 better by two materials = 60,
				// past the 50 of the first tier, for 60 * 3 piastres.
				game.Run(OpenShipyard, "wait 1.5", ScrollStripToTheEnd, "wait 1", "tap 195 160", "wait 0.3");
				Assert.Contains("index=10>18 ", game.Host.Show());
				game.Run("drag 795 160 60 540 1 0.3", "wait 4");
				string upgraded = game.Host.Show();
				Assert.Contains("text Title: Upgrade complete!", upgraded);
				// The fuse costs 60 points times 3 piastres, which is 180, so 400 leaves 220.
				Assert.Equal(220f, SecurePlayerPrefs.GetFloat("money"));
				InventoryScript.InventoryWeaponData sniper = InventoryScript.weaponInventory.weaponList.Single(w => w.name == "classic_sniper");
				Assert.Equal(1, sniper.currentTier);
				// 60 points minus the 50 needed for tier 1 leaves 10 points on the sniper.
				Assert.Equal(10, sniper.fuzePoints);
				Assert.DoesNotContain(InventoryScript.weaponInventory.weaponList, w => w.name == "golden_sniper");

				// The upgraded sniper sold: (10 + 20 + 50) / 2 piastres, as the sell label says.
				game.Run("call DropPreviewMenu.TakeDrop", "wait 1", "drag 495 160 1900 20 1 0.3", "wait 1");
				Assert.Contains("text SellPrice: <sprite=\"button_icons\" index=\"0\">40", game.Host.Show());
				// The sale adds 40, so 220 becomes 260, and three weapons are left.
				Assert.Equal(260f, SecurePlayerPrefs.GetFloat("money"));
				Assert.Equal(3, InventoryScript.weaponInventory.weaponList.Count);
				// Five cards remain, for the three weapons and the two hulls.
				Assert.Equal(5, Object.FindObjectsOfType<InventoryUIItem>().Length);
			}
		}

		[Fact]
		public void H3AFuseWithTooFewPiastresChangesNothing()
		{
			using (TestGame game = Returning(10f, Weapon("classic_torpedo"), Weapon("classic_harpoon"), Weapon("classic_sniper"), Weapon("metal_cannon"), Weapon("golden_sniper")))
			{
				// With 10 piastres the fuse is refused, so no money is spent and none of the five
				// weapons is removed.
				game.Run(OpenShipyard, "wait 1.5", ScrollStripToTheEnd, "wait 1", "tap 195 160", "wait 0.3", "drag 795 160 60 540 1 0.3", "wait 2");
				Assert.Contains("NotEnoughCurrencyMenu(not_enough_currency)", game.Host.Show());
				Assert.Equal(10f, SecurePlayerPrefs.GetFloat("money"));
				Assert.Equal(5, InventoryScript.weaponInventory.weaponList.Count);
			}
		}

		[Fact]
		public void H3SellingTheSelectedLastCardLeavesAValidSelection()
		{
			using (TestGame game = Returning(300f, Weapon("classic_torpedo"), Weapon("classic_harpoon"), Weapon("classic_sniper"), Weapon("metal_cannon")))
			{
				// After the scroll, the cannon at x 795 is the last card. It is selected and then
				// sold.
				game.Run(OpenShipyard, "wait 1.5", ScrollStripToTheEnd, "wait 1", "tap 795 160", "wait 0.3", "drag 795 160 1900 20 1 0.3", "wait 1");
				Assert.DoesNotContain(InventoryScript.weaponInventory.weaponList, w => w.name == "metal_cannon");
				// The tap at x 630 picks the sniper card; selecting it after the sale must not
				// throw.
				string output = game.Run("tap 630 160", "wait 0.3");
				Assert.DoesNotContain("Exception", output);
				Assert.Contains("text Name: Sniper rifle", game.Host.Show());
			}
		}

		[Fact]
		public void H3SellingTheSelectedCardShowsTheCardThatTakesItsPlace()
		{
			using (TestGame game = Returning(300f, Weapon("classic_torpedo"), Weapon("classic_harpoon"), Weapon("classic_sniper"), Weapon("metal_cannon")))
			{
				game.Run(OpenShipyard, "wait 1.5", ScrollStripToTheEnd, "wait 1", "tap 495 160", "wait 0.3", "drag 495 160 1900 20 1 0.3", "wait 1");
				Assert.DoesNotContain(InventoryScript.weaponInventory.weaponList, w => w.name == "classic_sniper");
				// The cannon takes the sold sniper's place and its details show at once.
				Assert.Contains("text Name: Iron cannon", game.Host.Show());
			}
		}

		[Fact]
		public void H3FusingAwayTheHullOnTheShipPutsTheOtherHullOnIt()
		{
			using (TestGame game = Returning(300f))
			{
				// The metal boat card is selected, then the wooden boat card at x 1210 is dropped
				// in the fuse zone.
				game.Run(OpenShipyard, "wait 1.5", "tap 1740 160", "wait 0.3", "drag 1210 160 60 540 1 0.3", "wait 4");
				InventoryScript.InventoryHullData left = InventoryScript.hullsInventory.hullsList.Single();
				Assert.Equal("metal_boat", left.name);
				Assert.True(left.selected);
				// Only the metal boat is left. It becomes the selected hull and its 157 hp shows.
				Assert.Contains("text HpText: 157", game.Host.Show());
			}
		}
	}
}
