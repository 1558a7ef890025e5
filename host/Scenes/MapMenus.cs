// The screen of the `Map` scene: the top panel, the harbour screen and every menu the harbour opens.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Host
{
	internal sealed partial class MapSceneBuilder
	{
		RectTransform canvasRect;
		AbilitiesPanel abilitiesPanel;
		GameObject missionsBadge;
		Animator missionsHand;

		/// <summary>The 1920x1080 canvas with everything on screen; the menus sleep until they are shown.</summary>
		void BuildCanvas()
		{
			// The rect is set first because the shipyard's HarborScript and the shop both receive
			// canvasRect while they are built below.
			canvasRect = canvas.AddComponent<RectTransform>();
			canvasRect.sizeDelta = new Vector2(ScreenWidth, ScreenHeight);

			// The order matters. The top panel must exist before the shipyard (its back button's
			// rect) and the drop preview (the panel itself). The harbour screen must come before
			// the shipyard (the damage labels), the missions (badge and hand) and the drop preview
			// (the abilities panel). Harbour wiring goes last because it reads the menus every
			// builder stores.
			BuildTopPanel();
			BuildHarbourScreen();
			BuildMapMenu();
			BuildShipyard();
			BuildBoosterShop();
			BuildMissions();
			BuildLeagueTable();
			BuildLeagueEnd();
			BuildQuickFight();
			BuildLootboxMenus();
			BuildLifeRefill();
			// The shop lies over the screens and dialogs that stay on under it when their not-enough
			// dialog opens it, and that dialog, among the dialogs, over the shop.
			BuildShop();
			// The not-enough-currency dialog built here reads shopDialog only when its button is
			// clicked, so it also works if the shop is built later.
			BuildDialogs();
			BuildCaptainAbilities();
			BuildPartShop();
			// The curtain is the last object added to the canvas. Unity UI draws later siblings on
			// top, so it covers everything, the tutorial blackout included.
			BuildCurtainAndBlackout();
			// Wiring must run after every Build call. Each listener keeps the menu it was given at
			// this moment, so a menu built afterwards would be wired as null.
			WireHarbourButtons();
		}

		/// <summary>Currencies, nickname, level and stars; back, add-currency and the settings toggles.</summary>
		void BuildTopPanel()
		{
			// The panel is kept in topPanel and its back button in topPanelBackBtn. Later builders
			// read both: the shipyard takes the button's rect and the drop preview takes the
			// panel.
			GameObject panel = Ui(canvas, "TopPanel", 0f, 480f, ScreenWidth, 120f);
			panel.AddComponent<Animator>();
			// The remaining parts are handed to UiTopPanel by member name through
			// SceneBuilder.Set. Each name must match the component's member exactly.
			topPanel = panel.AddComponent<UiTopPanel>();
			topPanelBackBtn = Btn(panel, "BackButton", -860f, 0f, 120f, 100f);
			// The panel's back button takes one step back on the escHandler's back-button stack,
			// the same action as each screen's own BackButton.
			topPanelBackBtn.onClick.AddListener(escHandler.BackByStack);
			// As the game sets it for the harbour, until the first screen is shown.
			topPanelBackBtn.interactable = false;
			SceneBuilder.Set(topPanel, "backBtn", topPanelBackBtn);
			SceneBuilder.Set(topPanel, "currencyLabel", Tmp(panel, "Currency", -500f, 0f, 500f, 80f));
			addCurrencyButton = Btn(panel, "AddCurrencyButton", -150f, 0f, 80f, 80f);
			SceneBuilder.Set(topPanel, "addCurrencyBtn", addCurrencyButton);
			SceneBuilder.Set(topPanel, "nicknameLabel", Tmp(panel, "Nickname", 150f, 0f, 400f, 80f));
			SceneBuilder.Set(topPanel, "lvlLabel", Label(panel, "Level", 380f, 0f, 100f, 80f));
			SceneBuilder.Set(topPanel, "starsCounter", Tmp(panel, "Stars", 520f, 0f, 150f, 80f));
			// The flying star starts 100 below the counter at the same x (520). StarCorner is a
			// separate rect beside the counter, at x 470.
			RectTransform star = (RectTransform)Img(panel, "FlyingStar", 520f, -100f, 60f, 60f, false).transform;
			SceneBuilder.Set(topPanel, "starRect", star);
			SceneBuilder.Set(topPanel, "starCornerRect", (RectTransform)Ui(panel, "StarCorner", 470f, 0f, 60f, 60f).transform);
			// gameplay is false because this panel belongs to the Map scene.
			SceneBuilder.Set(topPanel, "gameplay", false);
			GameObject settings = Ui(panel, "Settings", 860f, 0f, 120f, 400f);
			// The settings button toggles the column that holds the music and notifications
			// buttons. These sit 120 apart below it, at y 0, -120 and -240 inside a 400-tall
			// holder.
			Btn(settings, "SettingsButton", 0f, 0f, 100f, 100f).onClick.AddListener(topPanel.ToggleSettings);
			Button music = Btn(settings, "MusicSfxButton", 0f, -120f, 100f, 100f);
			music.onClick.AddListener(topPanel.ToggleMusicSfxMode);
			SceneBuilder.Set(topPanel, "musicSfxBtnImage", music.GetComponent<Image>());
			// Modes: 0 music and sound, 1 sound only, 2 silence.
			SceneBuilder.Set(topPanel, "musicSfxModeSprites", NoSprites(3));
			Button notifications = Btn(settings, "NotificationsButton", 0f, -240f, 100f, 100f);
			notifications.onClick.AddListener(topPanel.ToggleNotifications);
			SceneBuilder.Set(topPanel, "notificationBtnImage", notifications.GetComponent<Image>());
			// One sprite for each notifications state, two in all, as musicSfxModeSprites has one
			// for each of its three modes.
			SceneBuilder.Set(topPanel, "notificationSprites", NoSprites(2));
		}

		/// <summary>
		/// The harbour screen (the bottom of the back-button stack): its buttons, the lives, the captain's
		/// abilities and mana, the league's timer, the missions' badge, the ship's damage and the friends' board.
		/// </summary>
		void BuildHarbourScreen()
		{
			// The harbour screen is kept by the escHandler as harborUi. The HarborScript that
			// drives its ship is created separately, in BuildShipyard.
			HarborUIScript harbour = Menu<HarborUIScript>("HarbourScreen", "harbor", true);
			GameObject screen = harbour.gameObject;
			escHandler.harborUi = harbour;
			SceneBuilder.Set(harbour, "lootboxChests", chests);
			// The tutorial hand is a scene object under harbourRoot, drawn by a SpriteRenderer
			// beside the chests, not an element of the canvas.
			GameObject hand = scene.Child(harbourRoot, "OpenLootboxTutorHand", false);
			hand.AddComponent<SpriteRenderer>();
			hand.AddComponent<Animator>();
			SceneBuilder.Set(harbour, "openLootboxTutorHand", hand);
			// The open-box tutorial's cutout: the chest, and not the harbour's buttons below it.
			SceneBuilder.Set(harbour, "tutorCutoutSize", 170);

			// The buttons are stored in HarbourButtons order. WireHarbourButtons pairs index i
			// with the i-th menu it lists.
			harbourButtons = new Button[HarbourButtons.Length];
			for (int i = 0; i < HarbourButtons.Length; i++)
			{
				// Each button stands 200 to the right of the one before, from x -800 for i 0 to x
				// 600 for i 7. Being 180 wide leaves a 20 gap between them.
				harbourButtons[i] = Btn(screen, HarbourButtons[i], -800f + 200f * i, -450f, 180f, 120f);
			}
			// The league and missions buttons are found by the names they got from HarbourButtons
			// in the loop above. Renaming an entry there makes Find return null, and the lines
			// after it would then fail.
			Transform leagueButton = screen.transform.Find("LeagueButton");
			// The league timer's component lives under managers, but its "ends in" label sits 80
			// above the league button.
			LeagueAndLootboxTimeoutsHandler timeouts = scene.Child(managers, "LeagueTimer").AddComponent<LeagueAndLootboxTimeoutsHandler>();
			SceneBuilder.Set(timeouts, "leagueEndsIn", Tmp(leagueButton.gameObject, "LeagueEndsIn", 0f, 80f, 200f, 40f));
			Transform missionsButton = screen.transform.Find("MissionsButton");
			// The badge and the hand are created here on the missions button and kept in fields.
			// BuildMissions hands them to the MissionsDialog, so this method must run first.
			missionsBadge = Img(missionsButton.gameObject, "NewMissions", 60f, 50f, 40f, 40f, false).gameObject;
			missionsHand = Animated(missionsButton.gameObject, "OpenMissionsHand", 0f, 100f, false);

			// Lives: five bottles, solid or broken, and the time to the next one.
			GameObject lives = Ui(screen, "Lives", -600f, 350f, 400f, 100f);
			// The harbour's bottles animate (withAnimation true); the refill dialog builds its own
			// set without animation.
			harbourBottles = Bottles(lives, true);
			livesRefillButton = Btn(lives, "RefillButton", 250f, 0f, 80f, 80f);

			// One abilities panel is shared: the escHandler gets it here, and the drop preview
			// gets it in BuildLootboxMenus.
			abilitiesPanel = AbilitiesPanelOn(screen);
			escHandler.abilityPanel = abilitiesPanel;

			// The ship's damage against submarines, boats and aircraft, shown over the ship.
			GameObject damage = Ui(screen, "ShipDamage", 0f, 250f, 600f, 80f);
			// Index order is fixed: 0 submarine, 1 water, 2 air. BuildShipyard passes the labels
			// to the HarborScript by these indices.
			harbourTotals = new TextMeshProUGUI[]
			{
				Tmp(damage, "SubmarineDamage", -200f, 0f, 180f, 60f),
				Tmp(damage, "WaterDamage", 0f, 0f, 180f, 60f),
				Tmp(damage, "AirDamage", 200f, 0f, 180f, 60f),
			};
		}

		/// <summary>
		/// Filled by BuildHarbourScreen and read by BuildShipyard, which therefore has to run
		/// later.
		/// </summary>
		TextMeshProUGUI[] harbourTotals;

		/// <summary>
		/// The harbour's buttons, each opening its screen. The map opens from the league table, whose
		/// camera slides back down to the harbour when it shows again.
		/// </summary>
		static readonly string[] HarbourButtons = { "ShipyardButton", "LeagueButton", "QuickFightButton", "ShopButton", "MissionsButton", "BoostersButton", "AbilitiesButton", "PartShopButton" };
		/// <summary>
		/// These fields are filled by the individual builders and read at wiring time or at click
		/// time.
		/// </summary>
		Button[] harbourButtons;
		Button livesRefillButton;
		Button addCurrencyButton;
		ShopDialog shopDialog;
		LeagueTableMenu leagueTable;
		QuickFightMenuScript quickFightMenu;
		BoosterShopDialog boosterShop;
		PaartShopSelectSetMenu partShopSets;

		/// <summary>
		/// Adds the listener and returns the same button, so creating it, wiring it and handing it
		/// to a component fit in one expression.
		/// </summary>
		static Button OnClick(Button button, UnityEngine.Events.UnityAction action)
		{
			button.onClick.AddListener(action);
			return button;
		}

		/// <summary>What the harbour's buttons (and the top panel's add-currency button) open.</summary>
		void WireHarbourButtons()
		{
			// Index i opens the menu for HarbourButtons[i]: Shipyard, League, QuickFight, Shop,
			// Missions, Boosters, Abilities, PartShop. The loop runs over harbourButtons.Length,
			// so a shorter list here would fail at startup.
			BaseUIMenu[] opens =
			{
				escHandler.ShipyardUI, leagueTable, quickFightMenu, shopDialog, escHandler.DailyQuestsMenu,
				boosterShop, escHandler.capAbilities, partShopSets,
			};
			for (int i = 0; i < harbourButtons.Length; i++)
			{
				// Copying the element into a local gives each lambda its own menu instead of
				// sharing the loop variable.
				BaseUIMenu menu = opens[i];
				harbourButtons[i].onClick.AddListener(() => menu.Show(false));
			}
			// These two lambdas read their fields only when clicked, so they depend on the dialogs
			// existing by the first click, not by wiring time.
			livesRefillButton.onClick.AddListener(() => lifeRefillDialog.Show(false));
			addCurrencyButton.onClick.AddListener(() => shopDialog.Show(false));
		}

		/// <summary>A back button of a screen: one step back on the back-button stack.</summary>
		Button BackButton(GameObject screen)
		{
			// It uses the same offsets as the top panel's back button, whose panel sits at y 480.
			// It performs the same single step back on the stack.
			return OnClick(Btn(screen, "BackButton", -860f, 480f, 120f, 100f), escHandler.BackByStack);
		}

		/// <summary>Five bottles (each pair under an animated holder) and the regeneration timer.</summary>
		UILifeBottelsScript Bottles(GameObject parent, bool withAnimation)
		{
			// The component goes on the given parent itself, and the bottles are built as its
			// children.
			UILifeBottelsScript bottles = parent.AddComponent<UILifeBottelsScript>();
			Image[] solid = new Image[5];
			Image[] broken = new Image[5];
			for (int i = 0; i < 5; i++)
			{
				// The holders stand 60 apart from x -160: -160, -100, -40, 20, 80. Being 50 wide
				// leaves a 10 gap between them.
				GameObject holder = Ui(parent, "Bottle" + i, -160f + 60f * i, 0f, 50f, 80f);
				holder.AddComponent<Animator>();
				// Entry i of solid and broken shares holder i. Only the solid image is made
				// without the false flag, so the broken one starts in its other state.
				solid[i] = Img(holder, "Solid", 0f, 0f, 50f, 80f);
				broken[i] = Img(holder, "Broken", 0f, 0f, 50f, 80f, false);
			}
			SceneBuilder.Set(bottles, "solidBottles", solid);
			SceneBuilder.Set(bottles, "brokenBottles", broken);
			// The regeneration label sits 60 below the row of bottles.
			SceneBuilder.Set(bottles, "regenTimerLabel", Label(parent, "NextLifeIn", 0f, -60f, 200f, 40f));
			SceneBuilder.Set(bottles, "withAnimation", withAnimation);
			return bottles;
		}

		/// <summary>The map: the camera slides up to the league circles.</summary>
		void BuildMapMenu()
		{
			// The escHandler keeps the map as mapUi. The league table's Map button opens it
			// through that field.
			MapUIScript map = Menu<MapUIScript>("MapScreen", "map", true);
			escHandler.mapUi = map;
			// The map gets both the decorations and harbourRoot, the two parts of the scene its
			// camera moves between.
			SceneBuilder.Set(map, "mapDecorations", mapDecorations.transform);
			SceneBuilder.Set(map, "harborStuff", harbourRoot.transform);
		}

		/// <summary>
		/// The shipyard: the card strip of the inventory, the selected item with its tiers and fuse bar, the
		/// fuse and sell labels, the slots' weapon tabs, and the harbour camera's pan and zoom while it is open.
		/// </summary>
		void BuildShipyard()
		{
			// The shipyard is kept by the escHandler as ShipyardUI, which WireHarbourButtons reads
			// for the first harbour button.
			ShipyardUIScript shipyard = Menu<ShipyardUIScript>("ShipyardScreen", "shipyard", true);
			GameObject screen = shipyard.gameObject;
			escHandler.ShipyardUI = shipyard;
			GameObject bg = Ui(screen, "Background", 0f, 0f, ScreenWidth, ScreenHeight);
			SceneBuilder.Set(shipyard, "shipyardBgTransform", bg.transform);
			SceneBuilder.Set(shipyard, "shipyardBgAnimator", bg.AddComponent<Animator>());
			// The drop zones' animator and the upgrade and sell colliders are scene objects
			// created before BuildCanvas. GetComponent returns null if the drop zones carry no
			// Animator.
			SceneBuilder.Set(shipyard, "dropZonesAnimator", dropZones.GetComponent<Animator>());
			SceneBuilder.Set(shipyard, "upgradeZoneCollider", upgradeZone);
			SceneBuilder.Set(shipyard, "sellZoneCollider", sellZone);
			SceneBuilder.Set(shipyard, "exitShipyardTutorHand", Animated(screen, "ExitTutorHand", -860f, 380f, false));
			// This is the top panel's back button, so BuildTopPanel must have run.
			SceneBuilder.Set(shipyard, "backBtnRect", (RectTransform)topPanelBackBtn.transform);

			// The harbour's ship and its items are managed by the HarborScript, awake from the start.
			GameObject harbourManager = scene.Child(managers, "Harbor");
			// harborScript is stored in the builder field, and the escHandler also keeps it. It
			// gets the same canvasRect as the shop.
			harborScript = harbourManager.AddComponent<HarborScript>();
			escHandler.harborScript = harborScript;
			SceneBuilder.Set(harborScript, "escHandler", escHandler);
			SceneBuilder.Set(harborScript, "shipsContainer", shipsContainer);
			SceneBuilder.Set(harborScript, "aboveShipUITransform", aboveShipUi);
			SceneBuilder.Set(harborScript, "canvasRect", canvasRect);

			GameObject strip = Ui(screen, "Inventory", 0f, -380f, ScreenWidth, 320f);
			strip.AddComponent<Image>();
			// The scroll is horizontal only: vertical is switched off, and the content is as wide
			// as the screen and 300 tall inside the 320-tall strip.
			ScrollRect scroll = strip.AddComponent<ScrollRect>();
			GameObject content = Ui(strip, "Content", 0f, 0f, ScreenWidth, 300f);
			scroll.content = (RectTransform)content.transform;
			scroll.vertical = false;
			SnapScrolling snap = content.AddComponent<SnapScrolling>();
			SceneBuilder.Set(snap, "scrollRect", scroll);
			// The strip's drags tell the snapping when a finger holds the content.
			EventTrigger drags = strip.AddComponent<EventTrigger>();
			// There are two entries: true for BeginDrag and false for EndDrag. Each lambda keeps
			// its own begin, because a foreach variable is fresh in every pass. A drag start calls
			// Scrolling(true) and its end calls Scrolling(false).
			foreach (bool begin in new[] { true, false })
			{
				EventTrigger.Entry entry = new EventTrigger.Entry { eventID = begin ? EventTriggerType.BeginDrag : EventTriggerType.EndDrag };
				entry.callback.AddListener(_ => snap.Scrolling(begin));
				drags.triggers.Add(entry);
			}
			SceneBuilder.Set(harborScript, "inventoryScroll", scroll);
			SceneBuilder.Set(harborScript, "inventoryScrollContent", (RectTransform)content.transform);
			// The spacing between inventory cards is handed to the HarborScript as 30.
			SceneBuilder.Set(harborScript, "inventoryElementsOffset", 30f);

			GameObject item = Ui(screen, "SelectedItem", -600f, 150f, 600f, 500f);
			// Both icon containers sit at the same spot. The hull's is 400 wide against 250 for
			// the others.
			SceneBuilder.Set(harborScript, "itemImageContainer", (RectTransform)Ui(item, "Icon", 0f, 100f, 250f, 250f).transform);
			SceneBuilder.Set(harborScript, "itemImageContainerHull", (RectTransform)Ui(item, "HullIcon", 0f, 100f, 400f, 250f).transform);
			SceneBuilder.Set(harborScript, "itemName", Tmp(item, "Name", 0f, 240f, 500f, 60f));
			SceneBuilder.Set(harborScript, "itemStats", Tmp(item, "Stats", 0f, -80f, 560f, 60f));
			// The tier marks start at x -250 and step by 55, one image for each entry of
			// Prefabs.TierMarks().
			SceneBuilder.Set(harborScript, "itemTierIcons", Images(item, "Tier", Prefabs.TierMarks(), -250f, -140f, 55f));
			// The current and added fuse bars are the same size at the same spot, so the added one
			// lies over the current one.
			Image fuse = Img(item, "FuseProgress", 0f, -200f, 500f, 30f);
			SceneBuilder.Set(harborScript, "currentFuzeProgress", fuse);
			SceneBuilder.Set(harborScript, "addFuzeProgress", Img(item, "FuseProgressAdded", 0f, -200f, 500f, 30f));
			// These are TextMeshPro rich-text opening tags, given as plain strings for the
			// HarborScript to prefix to its texts.
			SceneBuilder.Set(harborScript, "textColorGreenHex", "<color=#3CC83C>");
			SceneBuilder.Set(harborScript, "textColorRedHex", "<color=#DC3C3C>");
			SceneBuilder.Set(harborScript, "textColorNormalHex", "<color=#FFFFFF>");
			// The damage labels come from the harbour screen, in the index order set there.
			SceneBuilder.Set(harborScript, "totalSubmarineDmg", harbourTotals[0]);
			SceneBuilder.Set(harborScript, "totalWaterDmg", harbourTotals[1]);
			SceneBuilder.Set(harborScript, "totalAirDmg", harbourTotals[2]);
			// The fuse tooltip holds its text 40 above the centre and the price 40 below.
			GameObject fuseTooltip = Ui(screen, "FuseTooltip", -800f, 0f, 300f, 200f);
			SceneBuilder.Set(harborScript, "fuseTooltipText", Tmp(fuseTooltip, "FuseTooltip", 0f, 40f, 300f, 60f));
			SceneBuilder.Set(harborScript, "fusePriceTxt", Tmp(fuseTooltip, "FusePrice", 0f, -40f, 300f, 60f));
			SceneBuilder.Set(harborScript, "sellPriceText", Tmp(screen, "SellPrice", 800f, -400f, 300f, 60f));

			// A tap on a slot of the ship opens the tab of that slot's weapon.
			GameObject tabs = Ui(screen, "SlotTabs", 600f, 150f, 600f, 500f);
			// There are four slot tabs; contents[i] and tabButtons[i] belong to slot i.
			TabView slotTabs = tabs.AddComponent<TabView>();
			GameObject[] contents = new GameObject[4];
			Button[] tabButtons = new Button[4];
			for (int i = 0; i < 4; i++)
			{
				// tab is copied from i so each button selects its own index. The loop variable
				// itself would be 4 by the time any click runs.
				int tab = i;
				// The tabs stand 150 apart from x -225: -225, -75, 75, 225.
				tabButtons[i] = OnClick(Btn(tabs, "SlotTab" + i, -225f + 150f * i, 200f, 140f, 80f), () => slotTabs.ActivateTabByIdx(tab));
				contents[i] = Ui(tabs, "Slot" + i + "Content", 0f, -50f, 600f, 400f, false);
				// The titles count from one (Slot 1 to Slot 4) while the tab indices count from
				// zero.
				Tmp(contents[i], "SlotTabTitle", 0f, 150f).text = "Slot " + (i + 1);
			}
			SceneBuilder.Set(slotTabs, "tabsContent", contents);
			SceneBuilder.Set(slotTabs, "tabButtons", tabButtons);

			// Pan and zoom of the harbour camera, inside the harbour's bounds.
			GameObject cameraControl = Ui(screen, "HarbourCamera", 0f, 0f, 10f, 10f);
			HarborPreviewCameraControl control = cameraControl.AddComponent<HarborPreviewCameraControl>();
			// The multiplication comes before the division, so the aspect ratio is not cut short.
			// With a CameraSize of 5, 5 * 1920 / 1080 gives about 8.89.
			float halfWidth = CameraSize * ScreenWidth / ScreenHeight;
			// The four bounds are placed around HarbourY: CameraSize above and below it, halfWidth
			// to the left and right of x 0.
			SceneBuilder.Set(control, "topBoundMarker", Marker("HarbourTopBound", 0f, HarbourY + CameraSize));
			SceneBuilder.Set(control, "bottomMarkerBound", Marker("HarbourBottomBound", 0f, HarbourY - CameraSize));
			SceneBuilder.Set(control, "leftBoundMarker", Marker("HarbourLeftBound", -halfWidth, HarbourY));
			SceneBuilder.Set(control, "rightBoundMarker", Marker("HarbourRightBound", halfWidth, HarbourY));
			// maxZoom is CameraSize, the same value the bounds are measured from.
			control.maxZoom = CameraSize;
		}

		/// <summary>
		/// Each marker is a child of harbourRoot placed in scene space, not a canvas element.
		/// </summary>
		Transform Marker(string name, float x, float y)
		{
			GameObject marker = scene.Child(harbourRoot, name);
			Place(marker, x, y);
			return marker.transform;
		}

		/// <summary>The shop: piastre packs for rubies, ruby packs (store prices), loot boxes; three section tabs.</summary>
		void BuildShop()
		{
			// The shop is kept in shopDialog. The Shop harbour button, the add-currency button and
			// the not-enough dialog all open this one instance.
			ShopDialog shop = Menu<ShopDialog>("ShopScreen", "shop", true);
			shopDialog = shop;
			GameObject screen = shop.gameObject;
			GameObject view = Ui(screen, "Scroll", 0f, -50f, ScreenWidth, 700f);
			view.AddComponent<Image>();
			ScrollRect scroll = view.AddComponent<ScrollRect>();
			// The content opens at x 7700 (ShopDialog.Show), its right end, with the first section on screen;
			// each move of it picks the tab of the section in view.
			GameObject content = Ui(view, "Content", 0f, 0f, 2f * 7700f + ScreenWidth, 700f);
			scroll.content = (RectTransform)content.transform;
			scroll.vertical = false;
			// Every scroll move, whether a drag or a programmatic change, calls
			// HandlePartitionChange.
			scroll.onValueChanged.AddListener(_ => shop.HandlePartitionChange());
			SceneBuilder.Set(shop, "scroll", scroll);
			SceneBuilder.Set(shop, "contentRect", (RectTransform)content.transform);
			SceneBuilder.Set(shop, "restorePurchasesBtn", Btn(screen, "RestorePurchases", 800f, -450f).gameObject);
			SceneBuilder.Set(shop, "canvasRect", canvasRect);
			// The screen's left and right edges are 1-by-1 rects at plus and minus half the screen
			// width. They are compared with each section's edge markers.
			SceneBuilder.Set(shop, "LeftScreenEdge", (RectTransform)Ui(screen, "LeftEdge", -ScreenWidth / 2f, 0f, 1f, 1f).transform);
			SceneBuilder.Set(shop, "RightScreenEdge", (RectTransform)Ui(screen, "RightEdge", ScreenWidth / 2f, 0f, 1f, 1f).transform);

			// Sections along the content: piastre packs, ruby packs, loot boxes.
			float x = -7700f - 410f;
			// The piastre arrays are sized from Constants.PiastresPackPrices. That keeps them the
			// same length as the price list the shop reads.
			int packs = Constants.PiastresPackPrices.Length;
			TextMeshProUGUI[] packPrices = new TextMeshProUGUI[packs];
			TextMeshProUGUI[] packAmounts = new TextMeshProUGUI[packs];
			ShopFirstItemOfPartition[] markers = new ShopFirstItemOfPartition[3];
			markers[0] = Partition(content, 0, x);
			for (int i = 0; i < packs; i++, x += 1100f)
			{
				GameObject pack = Ui(content, "PiastrePack" + i, x, 0f, 500f, 600f);
				packAmounts[i] = Tmp(pack, "PiastrePack" + i + "Amount", 0f, 100f);
				// idx is copied so each Buy button passes its own pack index to BuyPiastrePack.
				int idx = i;
				Button buy = OnClick(Btn(pack, "Buy", 0f, -200f), () => shop.BuyPiastrePack(idx));
				packPrices[i] = Tmp(buy.gameObject, "PiastrePack" + i + "Price");
			}
			SceneBuilder.Set(shop, "piastrePackPrices", packPrices);
			SceneBuilder.Set(shop, "piastrePackAmounts", packAmounts);
			markers[1] = Partition(content, 1, x);
			// The ruby packs are numbered 1 to 6, and the shop's members they fill are named
			// IapPack1Amount to IapPack6Price.
			for (int i = 1; i <= 6; i++, x += 1100f)
			{
				GameObject pack = Ui(content, "RubyPack" + i, x, 0f, 500f, 600f);
				SceneBuilder.Set(shop, "IapPack" + i + "Amount", Tmp(pack, "RubyPack" + i + "Amount", 0f, 100f));
				Button buy = Btn(pack, "Buy", 0f, -200f);
				SceneBuilder.Set(shop, "IapPack" + i + "Price", Tmp(buy.gameObject, "RubyPack" + i + "Price"));
			}
			markers[2] = Partition(content, 2, x);
			// There is one loot box for each entry of Constants.LootboxPrices, and a Buy button
			// passes its index to BuyLootbox.
			int boxes = Constants.LootboxPrices.Length;
			TextMeshProUGUI[] boxPrices = new TextMeshProUGUI[boxes];
			for (int i = 0; i < boxes; i++, x += 1100f)
			{
				GameObject box = Ui(content, "Lootbox" + i, x, 0f, 500f, 600f);
				int idx = i;
				Button buy = OnClick(Btn(box, "Buy", 0f, -200f), () => shop.BuyLootbox(idx));
				boxPrices[i] = Tmp(buy.gameObject, "Lootbox" + i + "Price");
			}
			SceneBuilder.Set(shop, "lootboxPrices", boxPrices);
			// The markers are in section order, and each carries its index as Type: 0 piastres, 1
			// rubies, 2 loot boxes.
			SceneBuilder.Set(shop, "partitionMarkers", markers);

			GameObject tabs = Ui(screen, "Tabs", 0f, 380f, 900f, 100f);
			Animator[] toggles = new Animator[3];
			string[] tabNames = { "PiastresTab", "RubiesTab", "LootboxesTab" };
			// The tabs stand 300 apart (x -300, 0, 300). toggles[i] is the animator of tab i,
			// whose click passes i to ToggleFilter.
			for (int i = 0; i < 3; i++)
			{
				int type = i;
				Button tab = OnClick(Btn(tabs, tabNames[i], -300f + 300f * i, 0f, 280f, 90f), () => shop.ToggleFilter(type));
				toggles[i] = tab.gameObject.AddComponent<Animator>();
			}
			SceneBuilder.Set(shop, "filterTogglesAnimators", toggles);
		}

		/// <summary>The first item of a shop section, with its edges, which tell whether the section is on screen.</summary>
		static ShopFirstItemOfPartition Partition(GameObject content, int type, float x)
		{
			// The marker object is 500 by 600, the same size as a shop item, so it covers the
			// first item of its section.
			GameObject go = Ui(content, "Section" + type, x, 0f, 500f, 600f);
			ShopFirstItemOfPartition marker = go.AddComponent<ShopFirstItemOfPartition>();
			marker.Type = type;
			marker.isStart = true;
			marker.mRect = (RectTransform)go.transform;
			// The edge markers sit at plus and minus 250, the halves of the 500 width.
			marker.LeftEdgeMarker = (RectTransform)Ui(go, "LeftEdge", -250f, 0f, 1f, 1f).transform;
			marker.RightEdgeMarker = (RectTransform)Ui(go, "RightEdge", 250f, 0f, 1f, 1f).transform;
			return marker;
		}

		/// <summary>Boosters for rubies: small and big packs of thunderstrike, slow motion and shield.</summary>
		void BuildBoosterShop()
		{
			BoosterShopDialog boosters = Menu<BoosterShopDialog>("BoosterShopScreen", "booster_shop", true);
			boosterShop = boosters;
			GameObject screen = boosters.gameObject;
			// The escHandler gets the booster shop by member name, besides the builder field that
			// WireHarbourButtons reads.
			SceneBuilder.Set(escHandler, "boosterShop", boosters);
			GameObject content = Ui(screen, "Content", 0f, 0f, 3520f, 700f);
			SceneBuilder.Set(boosters, "contentRect", (RectTransform)content.transform);
			// The two name lists share their order. The lower-case one builds the shop's member
			// names, such as thunderBigPrice; the capitalised one builds object names, such as
			// ThunderBig.
			string[] kinds = { "thunder", "slowMo", "shield" };
			string[] Kinds = { "Thunder", "SlowMo", "Shield" };
			BoosterStoreItem[] items = new BoosterStoreItem[6];
			for (int i = 0; i < 6; i++)
			{
				// Two items per kind, small first. i 0 and 1 are thunderstrike small and big, 2
				// and 3 slow motion, 4 and 5 shield.
				int kind = i / 2;
				bool big = i % 2 == 1;
				GameObject go = Ui(content, Kinds[kind] + (big ? "Big" : "Small"), 0f, 0f, 520f, 600f);
				BoosterStoreItem item = go.AddComponent<BoosterStoreItem>();
				item.BuyButton = Btn(go, "Buy", 0f, -200f);
				// big is declared inside the loop, so each lambda keeps the value of its own pass.
				if (kind == 0)
				{
					item.BuyButton.onClick.AddListener(() => boosters.BuyThunderStrike(big));
				}
				else if (kind == 1)
				{
					item.BuyButton.onClick.AddListener(() => boosters.BySlowMo(big));
				}
				else
				{
					item.BuyButton.onClick.AddListener(() => boosters.BuyShield(big));
				}
				// Each booster opens at its own level: thunderstrike first, then slow motion, then the shield.
				item.openedFromLvl = 1 + kind;
				// packWithFewBoosters is simply the opposite of big.
				item.packWithFewBoosters = !big;
				// The price label goes on the Buy button and the quantity label 150 above the
				// item's centre.
				SceneBuilder.Set(boosters, kinds[kind] + (big ? "Big" : "Small") + "Price", Tmp(item.BuyButton.gameObject, go.name + "Price"));
				SceneBuilder.Set(boosters, kinds[kind] + (big ? "Big" : "Small") + "Quantity", Label(go, go.name + "Quantity", 0f, 150f));
				items[i] = item;
			}
			SceneBuilder.Set(boosters, "shopItems", items);
			SceneBuilder.Set(boosters, "buyThunderTutorialHand", Animated(screen, "BuyThunderHand", 0f, 0f, false));
			SceneBuilder.Set(boosters, "buySlowMoTutorialHand", Animated(screen, "BuySlowMoHand", 0f, 0f, false));
			SceneBuilder.Set(boosters, "buyShieldTutorialHand", Animated(screen, "BuyShieldHand", 0f, 0f, false));
			SceneBuilder.Set(boosters, "openBoosterShopTutorHand", Animated(screen, "OpenBoosterShopHand", 0f, 0f, false));
			// closeBtn is a BackButton, so closing the booster shop is one step back on the stack.
			SceneBuilder.Set(boosters, "closeBtn", BackButton(screen));
		}

		/// <summary>The daily missions: four rows (each named, for the claim button), the reroll for a video, the timer.</summary>
		void BuildMissions()
		{
			// The escHandler keeps the missions dialog as DailyQuestsMenu, which the Missions
			// harbour button opens.
			MissionsDialog missions = Menu<MissionsDialog>("MissionsScreen", "missions", true);
			GameObject screen = missions.gameObject;
			escHandler.DailyQuestsMenu = missions;
			GameObject[] rows = new GameObject[4];
			for (int i = 0; i < rows.Length; i++)
			{
				// The rows stand 180 apart from y 250: 250, 70, -110, -290. They are named
				// Mission0 to Mission3.
				GameObject row = Ui(screen, "Mission" + i, 0f, 250f - 180f * i, 1400f, 160f);
				UiMissionView view = row.AddComponent<UiMissionView>();
				view.icons = Objects(row, "Icon", 6);
				view.missionText = Label(row, row.name + "Text", -200f, 20f, 800f, 60f);
				view.rewardAmount = Label(row, row.name + "Reward", 450f, 20f, 200f, 60f);
				// The claim lambda passes the row's name, not its index. The dialog picks the
				// mission by that name.
				string rowName = row.name;
				view.claimBtn = OnClick(Btn(row, "Claim", 550f, -30f, 250f, 90f), () => missions.ClaimRewardForMission(rowName)).gameObject;
				view.completeProgress = Ui(row, "Progress", 0f, -50f, 800f, 40f);
				view.completeProgressFill = Img(view.completeProgress, "Fill", 0f, 0f, 800f, 40f);
				view.completeProgressText = Label(view.completeProgress, row.name + "Progress", 0f, 0f, 300f, 40f);
				rows[i] = row;
			}
			// The dialog gets the rows themselves; each UiMissionView is reached through its row
			// object.
			SceneBuilder.Set(missions, "allMissionViews", rows);
			// The badge and the hand built on the harbour's missions button are handed over here.
			SceneBuilder.Set(missions, "newMissionsIcon", missionsBadge);
			GameObject hand = Ui(screen, "ClaimHand", 0f, 0f, 150f, 150f, false);
			hand.AddComponent<Image>();
			SceneBuilder.Set(missions, "claimRewardHand", hand.AddComponent<Animator>());
			SceneBuilder.Set(missions, "backBtn", BackButton(screen));
			SceneBuilder.Set(missions, "toUpdateTimer", Label(screen, "NewMissionsIn", 0f, 420f, 900f, 60f));
			// The reroll button calls UpdateMissions, and its label shows the reroll's price.
			Button update = OnClick(Btn(screen, "RerollButton", 600f, -450f, 400f, 100f), missions.UpdateMissions);
			SceneBuilder.Set(missions, "updateMissionsBtn", update);
			SceneBuilder.Set(missions, "missionsUpdatePrice", Tmp(update.gameObject, "RerollLabel"));
			missions.openMissionDialogHand = missionsHand;
		}

		/// <summary>The league table: the players from the backend, the next opponent, the countdown, Fight.</summary>
		void BuildLeagueTable()
		{
			// The league table is kept in leagueTable, which WireHarbourButtons reads for the
			// League button.
			LeagueTableMenu table = Menu<LeagueTableMenu>("LeagueTableScreen", "league_table", true);
			leagueTable = table;
			GameObject screen = table.gameObject;
			// The rows' view, a vertical scroll view that clips its rows: the content hangs from its top, where the
			// table's scroll positions are measured from (at -880 the first row is at the top).
			GameObject players = Ui(screen, "Players", -400f, 400f, 900f, 800f);
			((RectTransform)players.transform).pivot = new Vector2(0.5f, 1f);
			players.AddComponent<Image>();
			players.AddComponent<RectMask2D>();
			ScrollRect rows = players.AddComponent<ScrollRect>();
			rows.horizontal = false;
			SceneBuilder.Set(table, "playersTableStuff", players);
			// The content is 1760 tall, twice the view's 800 plus 160.
			GameObject content = Ui(players, "Content", 0f, -880f, 900f, 1760f);
			// VerticalLayout stacks the rows in the content.
			content.AddComponent<VerticalLayout>();
			rows.content = (RectTransform)content.transform;
			SceneBuilder.Set(table, "tableContent", (RectTransform)content.transform);
			SceneBuilder.Set(table, "loadingObjStuff", Ui(screen, "Loading", -400f, 0f, 200f, 200f));
			// The loading error, with its Retry button, shows while the table's animator has it.
			GameObject loadingError = Ui(screen, "LoadingError", -400f, 0f, 600f, 300f, false);
			SceneBuilder.Set(table, "loadingErrorStuff", loadingError);
			OnClick(Btn(loadingError, "RetryButton", 0f, -100f, 300f, 100f), table.RetryLoadHighscore);
			ShownWhileAnimatorBool.Add(screen, screen.GetComponent<Animator>(), "loading_error_visible", loadingError);
			SceneBuilder.Set(table, "fightButton", OnClick(Btn(screen, "FightButton", 600f, -400f, 400f, 140f), table.Fight));
			// The Map button reads escHandler.mapUi when clicked, and BuildMapMenu has set it by
			// then.
			SceneBuilder.Set(table, "mapButton", OnClick(Btn(screen, "MapButton", 200f, -400f, 200f, 140f), () => escHandler.mapUi.Show(false)));
			SceneBuilder.Set(table, "sceneTableStuffAnimator", sceneTableStuff);
			SceneBuilder.Set(table, "tableShipContainer", tableShipContainer);
			// Fixed colours named gold, silver and bronze are handed to the table by member name.
			SceneBuilder.Set(table, "GoldColor", new Color32(255, 200, 40, 255));
			SceneBuilder.Set(table, "SilverColor", new Color32(200, 200, 210, 255));
			SceneBuilder.Set(table, "BronzeColor", new Color32(200, 120, 60, 255));
			SceneBuilder.Set(table, "lvlStartTutorHand", Animated(screen, "FightHand", 600f, -300f, false));
		}

		void BuildLeagueEnd()
		{
			// The escHandler keeps the league end as LeagueEndMenu. Its OK button calls Hide on
			// the screen itself.
			LeagueEndMenuScript end = Menu<LeagueEndMenuScript>("LeagueEndScreen", "league_end", true);
			escHandler.LeagueEndMenu = end;
			GameObject screen = end.gameObject;
			SceneBuilder.Set(end, "titleText", Tmp(screen, "Title", 0f, 350f, 900f, 80f));
			SceneBuilder.Set(end, "starsCount", Tmp(screen, "Stars", 0f, 200f));
			SceneBuilder.Set(end, "position", Tmp(screen, "Position", 0f, 100f));
			Button ok = OnClick(Btn(screen, "OkButton", 0f, -380f), end.Hide);
			SceneBuilder.Set(end, "okBtnText", Tmp(ok.gameObject, "OkLabel"));
			// The loot box image and the Lost image share one spot, 300 by 300 at y -100.
			SceneBuilder.Set(end, "lootbox", Img(screen, "Lootbox", 0f, -100f, 300f, 300f).gameObject);
			SceneBuilder.Set(end, "looseStuff", Img(screen, "Lost", 0f, -100f, 300f, 300f).gameObject);
		}

		/// <summary>The quick fight: the player's ship left, the backend's opponent right.</summary>
		void BuildQuickFight()
		{
			// The quick fight is kept in quickFightMenu for the QuickFight harbour button.
			QuickFightMenuScript quickFight = Menu<QuickFightMenuScript>("QuickFightScreen", "quick_fight", true);
			quickFightMenu = quickFight;
			GameObject screen = quickFight.gameObject;
			SceneBuilder.Set(quickFight, "opponentNicknameText", Tmp(screen, "OpponentNickname", 500f, 300f));
			SceneBuilder.Set(quickFight, "opponentlvlText", Label(screen, "OpponentLevel", 500f, 220f, 200f, 60f));
			SceneBuilder.Set(quickFight, "FightBtn", OnClick(Btn(screen, "FightButton", 0f, -400f, 400f, 140f), quickFight.Fight));
			SceneBuilder.Set(quickFight, "ChangeOppForAdsBtn", OnClick(Btn(screen, "ChangeOpponentButton", 500f, -400f, 400f, 140f), quickFight.ChangeOpponentForAds));
			// The loading error, with its Retry button, shows while the scenery's animator has it.
			GameObject loadingError = Ui(screen, "LoadingError", 0f, 0f, 600f, 300f, false);
			OnClick(Btn(loadingError, "RetryButton", 0f, 0f, 300f, 100f), quickFight.RetryLoadOpponent);
			// Here the error follows the scenery's animator, quickFightBg, and not the screen's
			// own as in the league table.
			ShownWhileAnimatorBool.Add(screen, quickFightBg, "loading_error_visible", loadingError);
			SceneBuilder.Set(quickFight, "playerContainer", quickFightPlayer);
			SceneBuilder.Set(quickFight, "opponentContainer", quickFightOpponent);
			SceneBuilder.Set(quickFight, "opponentDeck", quickFightOpponentDeck);
			SceneBuilder.Set(quickFight, "bgStuffAnimator", quickFightBg);
			// The opponent's animator is read with GetComponent from a scene object created before
			// BuildCanvas, and it is null if that object has none.
			SceneBuilder.Set(quickFight, "oppContainerAnimator", quickFightOpponent.GetComponent<Animator>());
			SceneBuilder.Set(quickFight, "fightStartTutorHand", Animated(screen, "FightHand", 0f, -300f, false));
		}

		/// <summary>
		/// Loot boxes: the info of a chest (start opening, open now for rubies or a video), the box to tap open,
		/// and the dropped items, page by page.
		/// </summary>
		void BuildLootboxMenus()
		{
			// The info menu's own animator drives both panels below. can_open_box shows the start
			// button; open_in_progress shows the timer and the two open-now buttons.
			lootboxInfoMenu = Menu<LootboxInfoMenu>("LootboxInfoScreen", "lootbox_info", false);
			escHandler.lootboxInfoMenu = lootboxInfoMenu;
			GameObject info = lootboxInfoMenu.gameObject;
			SceneBuilder.Set(lootboxInfoMenu, "title", Tmp(info, "Title", 0f, 350f, 900f, 80f));
			// The start shows while the box can be started, the timer and the open-now buttons while it opens.
			GameObject canOpen = Ui(info, "CanOpen", 0f, 0f, ScreenWidth, ScreenHeight, false);
			ShownWhileAnimatorBool.Add(info, info.GetComponent<Animator>(), "can_open_box", canOpen);
			GameObject opening = Ui(info, "OpenInProgress", 0f, 0f, ScreenWidth, ScreenHeight, false);
			ShownWhileAnimatorBool.Add(info, info.GetComponent<Animator>(), "open_in_progress", opening);
			Button start = OnClick(Btn(canOpen, "StartOpenButton", 0f, -250f, 400f, 120f), lootboxInfoMenu.StartOpenProcess);
			SceneBuilder.Set(lootboxInfoMenu, "startOpenBtnRect", (RectTransform)start.transform);
			SceneBuilder.Set(lootboxInfoMenu, "timeToOpen", Tmp(start.gameObject, "TimeToOpen"));
			Button ruby = OnClick(Btn(opening, "OpenForRubyButton", -250f, -250f, 400f, 120f), lootboxInfoMenu.SpeedupForRuby);
			SceneBuilder.Set(lootboxInfoMenu, "speedupRubyBtnTransform", (RectTransform)ruby.transform);
			// The ruby price, the video label and the timer are kept in builder fields. They are
			// shared with every harbour chest below.
			lootboxInfoSpeedupPrice = Tmp(ruby.gameObject, "OpenForRubyLabel");
			Button ads = OnClick(Btn(opening, "OpenForVideoButton", 250f, -250f, 400f, 120f), lootboxInfoMenu.SpeedupForAds);
			// The close button takes one step back on the stack, as the other dialogs' close
			// buttons do.
			OnClick(Btn(info, "CloseButton", 700f, 350f, 100f, 100f), escHandler.BackByStack);
			SceneBuilder.Set(lootboxInfoMenu, "speedupForAdsBtn", ads);
			lootboxInfoSpeedupAds = Tmp(ads.gameObject, "OpenForVideoLabel");
			lootboxInfoTimer = Tmp(opening, "OpensIn", 0f, 100f, 500f, 60f);
			SceneBuilder.Set(lootboxInfoMenu, "startLootboxOpenTutorHand", Animated(info, "StartOpenHand", 0f, -150f, false));
			SceneBuilder.Set(lootboxInfoMenu, "openForRubyTutorHand", Animated(info, "OpenForRubyHand", -250f, -150f, false));
			// Every chest in chests gets the same three labels of the one info menu. The chests
			// must exist before BuildCanvas runs.
			foreach (LootboxHarborChest chest in chests)
			{
				SceneBuilder.Set(chest, "lootboxMenuInfoTimer", lootboxInfoTimer);
				SceneBuilder.Set(chest, "lootboxMenuInfoSpeedupPrice", lootboxInfoSpeedupPrice);
				SceneBuilder.Set(chest, "lootboxMenuInfoSpeedupAds", lootboxInfoSpeedupAds);
			}

			// The box to tap open: the league box (2), and the shop's boxes by their index.
			OpenLootboxMenuScript open = Menu<OpenLootboxMenuScript>("OpenLootboxScreen", "open_lootbox", true);
			escHandler.TapOnOpenedLootboxMenu = open;
			// There is one icon for each entry of Constants.LootboxPrices, so the icons index like
			// the shop's boxes.
			SceneBuilder.Set(open, "lootboxIcons", Objects(open.gameObject, "Lootbox", Constants.LootboxPrices.Length));
			// A 600 by 600 button in the middle calls OpenLootbox on the box being shown.
			OnClick(Btn(open.gameObject, "TapToOpen", 0f, 0f, 600f, 600f), open.OpenLootbox);

			DropPreviewMenu drop = Menu<DropPreviewMenu>("DropPreviewScreen", "item_preview", true);
			escHandler.DropPreviewMenu = drop;
			GameObject view = Ui(drop.gameObject, "Scroll", 0f, 0f, ScreenWidth, 800f);
			view.AddComponent<Image>();
			ScrollRect dropScroll = view.AddComponent<ScrollRect>();
			SceneBuilder.Set(drop, "scroll", dropScroll);
			SceneBuilder.Set(drop, "scrollContent", (RectTransform)Ui(view, "Content", 0f, 0f, 1100f, 800f).transform);
			// onMapScene is true here, and the preview gets the top panel and the abilities panel
			// built earlier in BuildCanvas.
			SceneBuilder.Set(drop, "onMapScene", true);
			SceneBuilder.Set(drop, "topPanel", topPanel);
			SceneBuilder.Set(drop, "abilityPanel", abilitiesPanel);
			SceneBuilder.Set(drop, "takeDropBtn", OnClick(Btn(drop.gameObject, "TakeButton", 0f, -450f, 400f, 120f), drop.TakeDrop));
		}

		/// <summary>The dialogs of the harbour's sequence and its small messages.</summary>
		void BuildDialogs()
		{
			// The nickname field shows the typed text. The error label sits just below the field
			// and OK calls Confirm.
			InputNicknameMenu nickname = Menu<InputNicknameMenu>("NicknameScreen", "input_nickname", true);
			escHandler.inputNickMenu = nickname;
			GameObject field = Ui(nickname.gameObject, "NicknameField", 0f, 100f, 800f, 120f);
			field.AddComponent<Image>();
			SceneBuilder.Set(nickname, "nicknameText", Tmp(field, "TypedNickname", 0f, 0f, 760f, 100f));
			SceneBuilder.Set(nickname, "errorText", Tmp(nickname.gameObject, "Error", 0f, -20f, 800f, 60f));
			SceneBuilder.Set(nickname, "okBtn", OnClick(Btn(nickname.gameObject, "OkButton", 0f, -200f), nickname.Confirm));

			DailyRewardMenu daily = Menu<DailyRewardMenu>("DailyRewardScreen", "daily_reward", false);
			escHandler.dailyRewardMenu = daily;
			GameObject days = Ui(daily.gameObject, "Days", 0f, 100f, 1500f, 200f);
			GameObject[] taken = new GameObject[7];
			GameObject[] current = new GameObject[7];
			// The seven day tiles stand 210 apart from x -630 to 630. taken[i] and current[i]
			// belong to day i + 1.
			for (int i = 0; i < 7; i++)
			{
				GameObject day = Img(days, "Day" + (i + 1), -630f + 210f * i, 0f, 190f, 190f).gameObject;
				taken[i] = Img(day, "Taken", 0f, 0f, 80f, 80f, false).gameObject;
				current[i] = Img(day, "Today", 0f, 0f, 190f, 190f, false).gameObject;
			}
			SceneBuilder.Set(daily, "dayTakenMarks", taken);
			SceneBuilder.Set(daily, "dayCurrentMarks", current);
			SceneBuilder.Set(daily, "dayText", Tmp(daily.gameObject, "Day", 0f, 350f));
			SceneBuilder.Set(daily, "rewardText", Tmp(daily.gameObject, "Reward", 0f, -150f));
			OnClick(Btn(daily.gameObject, "ClaimButton", 0f, -350f), daily.Claim);

			DialogsMenu dialogs = Menu<DialogsMenu>("StoryDialog", "dialog", false);
			escHandler.dialogsMenu = dialogs;
			SceneBuilder.Set(dialogs, "dialogText", Tmp(dialogs.gameObject, "Story", 200f, -300f, 1200f, 200f));
			SceneBuilder.Set(dialogs, "captains", Objects(dialogs.gameObject, "Captain", 1, false));
			// The Next button covers the whole screen, so any tap on the story dialog calls Next.
			OnClick(Btn(dialogs.gameObject, "Next", 0f, 0f, ScreenWidth, ScreenHeight), dialogs.Next);

			LvlUpDialog lvlUp = Menu<LvlUpDialog>("LevelUpDialog", "lvl_up_dialog", false);
			escHandler.lvlUpDialog = lvlUp;
			// The level-up dialog is also handed to the escHandler by the member name LvlUpDialog,
			// besides the lvlUpDialog field above.
			SceneBuilder.Set(escHandler, "LvlUpDialog", lvlUp);
			GameObject digits = Ui(lvlUp.gameObject, "Level", 0f, 100f, 300f, 200f);
			Text3DImg level = digits.AddComponent<Text3DImg>();
			// Ten digit sprites, one for each digit, and two digit images, so the number shows at
			// most two digits.
			SceneBuilder.Set(level, "digitSprites", NoSprites(10));
			SceneBuilder.Set(level, "digitImages", Images(digits, "Digit", 2, -60f, 0f, 120f));
			SceneBuilder.Set(lvlUp, "lvlText", level);
			SceneBuilder.Set(lvlUp, "captains", Objects(lvlUp.gameObject, "Captain", 1, false));

			RewardDialog reward = Menu<RewardDialog>("RewardDialog", "reward", false);
			escHandler.Reward = reward;
			SceneBuilder.Set(reward, "rewardIcons", Objects(reward.gameObject, "Reward", 3, false));
			SceneBuilder.Set(reward, "amountText", Tmp(reward.gameObject, "Amount", 0f, -100f));
			OnClick(Btn(reward.gameObject, "OkButton", 0f, -350f), reward.Close);

			RateDialogScript rate = Menu<RateDialogScript>("RateDialog", "rate", false);
			escHandler.rateDialog = rate;
			Tmp(rate.gameObject, "Title", 0f, 300f, 1200f).text = "Rate the game";
			// Each rate button calls its choice first and then Hide, so the dialog closes whatever
			// the choice.
			OnClick(Btn(rate.gameObject, "RateButton", -400f, -300f), () => { rate.RateGame(); rate.Hide(); });
			OnClick(Btn(rate.gameObject, "DontRemindButton", 0f, -300f), () => { rate.DontRateDontRemember(); rate.Hide(); });
			OnClick(Btn(rate.gameObject, "LaterButton", 400f, -300f), () => { rate.Dissmissed(); rate.Hide(); });

			NotEnoughCurrencyMenu notEnough = Menu<NotEnoughCurrencyMenu>("NotEnoughCurrency", "not_enough_currency", false);
			escHandler.NotEnoughCurrency = notEnough;
			Tmp(notEnough.gameObject, "Title", 0f, 300f, 1200f).text = "Not enough currency";
			// Over the open shop, the Shop button only closes the dialog.
			OnClick(Btn(notEnough.gameObject, "ShopButton", 0f, -300f), () => { if (shopDialog.isActiveAndEnabled) escHandler.BackByStack(); else shopDialog.Show(false); });
			OnClick(Btn(notEnough.gameObject, "CloseButton", 700f, 350f, 100f, 100f), escHandler.BackByStack);
		}

		/// <summary>The captain's abilities: the points to spend and a tier per ability.</summary>
		void BuildCaptainAbilities()
		{
			// The escHandler keeps the abilities screen as capAbilities, which the Abilities
			// harbour button opens.
			CapAbilitiesMenuScript abilities = Menu<CapAbilitiesMenuScript>("CaptainAbilitiesScreen", "cap_abilities", true);
			escHandler.capAbilities = abilities;
			GameObject screen = abilities.gameObject;
			// Every array here is sized from Constants.abilites. Row i is named after abilites[i]
			// and stands 150 below the one before, from y 250.
			int count = Constants.abilites.Length;
			SceneBuilder.Set(abilities, "pointsText", Tmp(screen, "Points", 0f, 380f));
			TextMeshProUGUI[] tiers = new TextMeshProUGUI[count];
			TextMeshProUGUI[] infos = new TextMeshProUGUI[count];
			Button[] upgrades = new Button[count];
			for (int i = 0; i < count; i++)
			{
				GameObject row = Ui(screen, Constants.abilites[i], 0f, 250f - 150f * i, 1400f, 130f);
				tiers[i] = Tmp(row, "Tier", -550f, 0f, 200f, 60f);
				infos[i] = Tmp(row, "Info", 0f, 0f, 800f, 60f);
				// ability is copied so each Upgrade button passes its own index to
				// RaiseAbilityTier.
				int ability = i;
				upgrades[i] = OnClick(Btn(row, "Upgrade", 550f, 0f, 200f, 100f), () => abilities.RaiseAbilityTier(ability));
			}
			SceneBuilder.Set(abilities, "abilityTierTexts", tiers);
			SceneBuilder.Set(abilities, "abilityInfoTexts", infos);
			SceneBuilder.Set(abilities, "upgradeButtons", upgrades);
		}

		/// <summary>
		/// The set order is used three times: it lays out the set buttons, it pairs with the four
		/// Select actions in BuildPartShop, and its first entry is the look each part item starts
		/// with.
		/// </summary>
		static readonly string[] PartSets = { "Classic", "Rome", "Viking", "China" };
		/// <summary>
		/// The part order fixes each item's idxInScroll and its position along the content.
		/// </summary>
		static readonly string[] PartNames = { "ship", "cannon", "torpedo", "sniper", "harpoon" };

		/// <summary>The part shop: choose a set, then its parts.</summary>
		void BuildPartShop()
		{
			// The set screen is kept in partShopSets for the PartShop harbour button, and the
			// escHandler gets it by member name.
			PaartShopSelectSetMenu select = Menu<PaartShopSelectSetMenu>("PartShopSetsScreen", "part_shop_sets", true);
			partShopSets = select;
			SceneBuilder.Set(escHandler, "partShopSelectSetMenu", select);
			GameObject sets = select.gameObject;
			Button[] setButtons = new Button[PartSets.Length];
			Text[] levels = new Text[PartSets.Length];
			Text[] collections = new Text[PartSets.Length];
			for (int i = 0; i < PartSets.Length; i++)
			{
				// The set buttons stand 450 apart from x -675: -675, -225, 225, 675.
				setButtons[i] = Btn(sets, PartSets[i] + "Set", -675f + 450f * i, 0f, 400f, 500f);
				levels[i] = Label(setButtons[i].gameObject, "Level", 0f, 150f, 300f, 60f);
				collections[i] = Label(setButtons[i].gameObject, "Collection", 0f, -150f, 300f, 60f);
			}
			SceneBuilder.Set(select, "setsButtons", setButtons);
			SceneBuilder.Set(select, "lvlTexts", levels);
			SceneBuilder.Set(select, "collectionText", collections);
			SceneBuilder.Set(select, "backButton", BackButton(sets));
			// The hand for selecting a set sits over the first, Classic, set button.
			SceneBuilder.Set(select, "selectClassicSetTutorHand", Animated(sets, "SelectSetHand", -675f, 100f, false));
			SceneBuilder.Set(select, "goBackTutorHand", Animated(sets, "GoBackHand", -860f, 380f, false));

			PartShopMenu shop = Menu<PartShopMenu>("PartShopScreen", "part_shop", true);
			SceneBuilder.Set(escHandler, "partShopMenu", shop);
			GameObject screen = shop.gameObject;
			// The content is as wide as the parts at 570 each: 5 * 570 = 2850.
			GameObject content = Ui(screen, "Content", 0f, 0f, 570f * PartNames.Length, 600f);
			shop.items = new PartShopItem[PartNames.Length];
			for (int i = 0; i < PartNames.Length; i++)
			{
				shop.items[i] = PartItem(content, i);
			}
			shop.itemFeatureIcon = Img(screen, "FeatureIcon", -700f, 350f, 80f, 80f);
			shop.itemTypeIcon = Img(screen, "TypeIcon", -600f, 350f, 80f, 80f);
			shop.itemCurrentLevel = Label(screen, "CurrentLevel", -400f, 350f, 200f, 60f);
			shop.itemCurrentValue = Label(screen, "CurrentValue", -200f, 350f, 200f, 60f);
			// There are four weapon feature icons and two for the ship's body, set directly and
			// not by member name.
			shop.weaponFeatureIcons = NoSprites(4);
			shop.bodyFeatureIcons = NoSprites(2);
			SceneBuilder.Set(shop, "fixTutorialHand", (RectTransform)Animated(screen, "FixHand", 0f, 0f, false).transform);
			SceneBuilder.Set(shop, "goBackTutorHand", (RectTransform)Animated(screen, "GoBackHand", -860f, 380f, false).transform);
			SceneBuilder.Set(shop, "backButton", BackButton(screen));
			// The actions are in PartSets order, so set button i selects set i.
			UnityEngine.Events.UnityAction[] selectSet = { shop.SelectClassicSet, shop.SelectRomeSet, shop.SelectVikingSet, shop.SelectChinaSet };
			for (int i = 0; i < setButtons.Length; i++)
			{
				UnityEngine.Events.UnityAction selectThis = selectSet[i];
				// A set button shows the part shop first and then selects its set. selectThis is
				// copied so each button keeps its own action.
				setButtons[i].onClick.AddListener(() => { shop.Show(false); selectThis(); });
			}
			SceneBuilder.Set(shop, "scrollContentRect", (RectTransform)content.transform);
			SceneBuilder.Set(shop, "lvlText", Label(screen, "Level", 600f, 400f, 200f, 60f));
			SceneBuilder.Set(shop, "collectionText", Label(screen, "Collection", 600f, 330f, 300f, 60f));
		}

		static PartShopItem PartItem(GameObject content, int idx)
		{
			// The parts stand 570 apart from x -1140 to 1140. Each is 520 wide, so the outermost
			// edges reach 1400, inside the content's half width of 1425.
			GameObject go = Ui(content, "Part_" + PartNames[idx], -1140f + 570f * idx, 0f, 520f, 600f);
			go.AddComponent<Animator>();
			PartShopItem item = go.AddComponent<PartShopItem>();
			SceneBuilder.Set(item, "partName", PartNames[idx]);
			SceneBuilder.Set(item, "idxInScroll", idx);
			foreach (string set in PartSets)
			{
				// The flag is true only for the first set, so each item starts with the Classic
				// look.
				GameObject look = Ui(go, set, 0f, 100f, 400f, 300f, set == PartSets[0]);
				// The member names come from the set's lower-case name, such as classicStuff, and
				// from the set's name as it stands, such as fixedClassicIcon.
				SceneBuilder.Set(item, set.ToLowerInvariant() + "Stuff", new GameObject[] { look });
				SceneBuilder.Set(item, "fixed" + set + "Icon", Img(look, "Fixed", 0f, 0f, 300f, 300f));
				SceneBuilder.Set(item, "broken" + set + "Icon", Img(look, "Broken", 0f, 0f, 300f, 300f));
			}
			// The fix and buy buttons share one spot, 200 below the item's centre.
			Button fix = Btn(go, "FixButton", 0f, -200f);
			SceneBuilder.Set(item, "fixBtn", fix.gameObject);
			SceneBuilder.Set(item, "fixPrice", Tmp(fix.gameObject, "FixPrice"));
			Button buy = Btn(go, "BuyButton", 0f, -200f);
			SceneBuilder.Set(item, "buyBtn", buy.gameObject);
			SceneBuilder.Set(item, "buyPrice", Tmp(buy.gameObject, "BuyPrice"));
			return item;
		}

		/// <summary>Lives' refill: all for rubies, one for a video.</summary>
		void BuildLifeRefill()
		{
			// lifeRefillDialog is a builder field, read when the harbour's refill button is
			// clicked.
			lifeRefillDialog = Menu<LifeRefillDialog>("LifeRefillDialog", "life_refill", false);
			GameObject dialog = lifeRefillDialog.gameObject;
			GameObject bottles = Ui(dialog, "Lives", 0f, 200f, 400f, 100f);
			// These bottles are separate from the harbour's, and without animation.
			refillDialogBottles = Bottles(bottles, false);
			SceneBuilder.Set(lifeRefillDialog, "lifeCount", Label(dialog, "LifeCount", 0f, 320f, 100f, 60f));
			SceneBuilder.Set(lifeRefillDialog, "newLifeInText", Ui(dialog, "NewLifeIn", 0f, 80f, 400f, 60f));
			SceneBuilder.Set(lifeRefillDialog, "timerToNewLife", Ui(dialog, "Timer", 0f, 20f, 400f, 60f));
			// Members are set by the names the dialog uses, refilForForAds and refilForForFb, as
			// they stand.
			SceneBuilder.Set(lifeRefillDialog, "refilForForAds", Btn(dialog, "RefillForVideo", -300f, -250f, 400f, 120f));
			OnClick(Btn(dialog, "CloseButton", 700f, 350f, 100f, 100f), escHandler.BackByStack);
			SceneBuilder.Set(lifeRefillDialog, "refilForForFb", Btn(dialog, "RefillForFacebook", 300f, -250f, 400f, 120f));
			Button all = Btn(dialog, "RefillAll", 0f, -400f, 500f, 120f);
			SceneBuilder.Set(lifeRefillDialog, "refillAllButton", all);
			// The refill-all price label is kept in a builder field rather than handed to the
			// dialog here.
			refillAllPriceText = Tmp(all.gameObject, "RefillAllLabel", 0f, 0f, 480f, 100f);
		}

		/// <summary>The curtain over a scene change (it covers the scene as it opens, then lifts), and the tutorial blackout.</summary>
		void BuildCurtainAndBlackout()
		{
			// The blackout is created before the curtain, so the curtain lies above it.
			TutorialBlackout tutorBlackout = TutorialBlackoutOn(canvas);
			escHandler.TutorBlackout = tutorBlackout;

			GameObject curtain = Ui(canvas, "LoadingCurtain", 0f, 0f, ScreenWidth, ScreenHeight);
			curtain.AddComponent<Image>();
			curtain.AddComponent<Animator>();
			LoadingTransition transition = curtain.AddComponent<LoadingTransition>();
			// The curtain carries the menu id loading. As in the top panel, gameplay is false
			// because this is the Map scene.
			transition.menuId = "loading";
			transition.escHandler = escHandler;
			SceneBuilder.Set(transition, "gameplay", false);
			SceneBuilder.Set(transition, "lvlText", Label(curtain, "Level", 0f, 100f, 800f, 80f));
			SceneBuilder.Set(transition, "titleObj", Ui(curtain, "Title", 0f, 200f, 800f, 100f));
			SceneBuilder.Set(transition, "waterFill", Img(curtain, "Water", 0f, -300f, ScreenWidth, 400f).gameObject);
			// The escHandler keeps the curtain as LoadingScreen.
			escHandler.LoadingScreen = transition;
		}
	}
}
