// The harbour scene `Map`, as the host builds it: the harbour with its managers and menus, and the world map above it.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildMap()
		{
			SceneBuilder scene = new SceneBuilder();
			new MapSceneBuilder(scene).Build();
			scene.Finish();
		}
	}

	/// <summary>
	/// What the `Map` scene file holds. The camera looks at the harbour (y -6.91); the world map with the
	/// league circles lies above it (y 0, x 0..20.5), where the map menu slides the camera. The screen is a
	/// 1920x1080 canvas: the top panel, the harbour screen and every menu, asleep until shown.
	/// </summary>
	internal sealed partial class MapSceneBuilder
	{
		/// <summary>The harbour's camera height, where the league table and the map slide it back to.</summary>
		internal const float HarbourY = -6.91f;

		/// <summary>Half the height the camera sees: 5.77 / (16:9), the size MapSceneManager keeps on wider screens.</summary>
		internal const float CameraSize = 3.2f;

		internal const float ScreenWidth = 1920f;
		internal const float ScreenHeight = 1080f;

		readonly SceneBuilder scene;

		// The objects the parts of the scene refer to one another by.
		GameObject cameraObject;
		GameObject mapRoot;
		GameObject mapDecorations;
		GameObject harbourRoot;
		GameObject canvas;
		GameObject managers;
		EscHandlerMainMenu escHandler;
		UiTopPanel topPanel;
		Button topPanelBackBtn;
		LootboxHarborChest[] chests;
		LootboxInfoMenu lootboxInfoMenu;
		TextMeshProUGUI lootboxInfoTimer;
		TextMeshProUGUI lootboxInfoSpeedupPrice;
		TextMeshProUGUI lootboxInfoSpeedupAds;
		UILifeBottelsScript harbourBottles;
		UILifeBottelsScript refillDialogBottles;
		TextMeshProUGUI refillAllPriceText;
		LifeRefillDialog lifeRefillDialog;
		HarborScript harborScript;

		public MapSceneBuilder(SceneBuilder scene)
		{
			this.scene = scene;
		}

		public void Build()
		{
			// The camera first: the map circles reach it through Camera.main while the scene wakes.
			cameraObject = Scenes.MainCamera(scene, CameraSize);
			cameraObject.transform.position = new Vector3(0f, HarbourY, -10f);
			BuildSound();
			BuildEventSystem();
			BuildWorldMap();
			BuildHarbourWorld();
			// The managers wake last: the scene's sequence starts from them and looks at all the rest.
			canvas = scene.Root("Canvas");
			managers = scene.Root("Managers");
			escHandler = managers.AddComponent<EscHandlerMainMenu>();
			BuildCanvas();
			BuildManagers();
			// Over the screens, the pop-ups and the top panel, the menus built with the managers too: the
			// tutorials' blackout and the curtain.
			escHandler.TutorBlackout.transform.SetAsLastSibling();
			escHandler.LoadingScreen.transform.SetAsLastSibling();
			BuildCameraScripts();
		}

		/// <summary>The scene's event system, which the world buttons ask whether a touch is over the screen's UI.</summary>
		void BuildEventSystem()
		{
			scene.Root("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
		}

		/// <summary>Music (kept across scenes by itself, so on its own root) and the sounds of the menus.</summary>
		void BuildSound()
		{
			GameObject music = scene.Root("Music");
			music.AddComponent<MusicControllerScript>();
			GameObject sfx = scene.Root("Sfx");
			sfx.AddComponent<SfxManager>();
		}

		/// <summary>The managers of the harbour: back-button stack, the scene's sequence, missions, lives, notifications.</summary>
		void BuildManagers()
		{
			SceneBuilder.Set(escHandler, "CreditsMenu", PlainMenu("CreditsMenu", "credits", true, "Credits"));
			BaseUIMenu exit = PlainMenu("ExitConfirmMenu", "exit", false, "Leave the harbour?");
			SceneBuilder.Set(escHandler, "ExitConfirmMenu", exit);
			escHandler.NewLvlSoon = PlainMenu("NewLvlSoonMenu", "new_lvl_soon", false, "New leagues soon");
			escHandler.NoInternetMenu = PlainMenu("NoInternetMenu", "no_internet", false, "No connection");
			escHandler.topPanel = topPanel;

			GameObject sceneManager = scene.Child(managers, "MapSceneManager");
			MapSceneManager mapSceneManager = sceneManager.AddComponent<MapSceneManager>();
			SceneBuilder.Set(mapSceneManager, "escHandler", escHandler);
			SceneBuilder.Set(mapSceneManager, "harborStuff", harbourRoot.transform);
			Btn(exit.gameObject, "YesButton", -250f, -200f).onClick.AddListener(mapSceneManager.Exit);
			Btn(exit.gameObject, "NoButton", 250f, -200f).onClick.AddListener(escHandler.BackByStack);

			scene.Child(managers, "Missions").AddComponent<MissionsControllerScript>();

			LifeHandlerScript lives = scene.Child(managers, "Lives").AddComponent<LifeHandlerScript>();
			SceneBuilder.Set(lives, "uiElementsToUpdate", new UILifeBottelsScript[] { harbourBottles, refillDialogBottles });
			SceneBuilder.Set(lives, "escHandler", escHandler);
			SceneBuilder.Set(lives, "lifeRefillPriceTexts", new TextMeshProUGUI[] { refillAllPriceText });
			SceneBuilder.Set(lives, "isGameplay", false);
			SceneBuilder.Set(lifeRefillDialog, "lifeHandler", lives);
			SceneBuilder.Set(lives, "lifeRefillDialog", lifeRefillDialog);
			((Button)SceneBuilder.Get(lifeRefillDialog, "refillAllButton")).onClick.AddListener(lives.RefillAllLives);
			((Button)SceneBuilder.Get(lifeRefillDialog, "refillAllButton")).onClick.AddListener(lifeRefillDialog.UpdateMenuViews);
			((Button)SceneBuilder.Get(lifeRefillDialog, "refilForForAds")).onClick.AddListener(lives.RefillLifeForAds);
			((Button)SceneBuilder.Get(lifeRefillDialog, "refilForForFb")).onClick.AddListener(lives.RefillLifeForFb);

			scene.Child(managers, "Notifications").AddComponent<NotificationHandler>();
			scene.Child(managers, "Facebook").AddComponent<FbLogin>();
			scene.Child(managers, "Store").AddComponent<IapHandler>();
		}

		/// <summary>The map's touch scrolling and the map itself live on the main camera, where the circles look for them.</summary>
		void BuildCameraScripts()
		{
			GameMapScript gameMap = cameraObject.AddComponent<GameMapScript>();
			TouchCamera touch = cameraObject.AddComponent<TouchCamera>();
			SceneBuilder.Set(touch, "movedWithCamera", new Transform[] { mapDecorations.transform, harbourRoot.transform });
			escHandler.gameMap = gameMap;
			SceneBuilder.Set(escHandler, "cameraTouch", touch);
			SetUpWorldMap(gameMap);
		}

		// ---- helpers: what a scene file's objects are made of ----

		/// <summary>A screen object (with a RectTransform) under a screen parent, at a place of the 1920x1080 canvas.</summary>
		internal static GameObject Ui(GameObject parent, string name, float x = 0f, float y = 0f, float width = 100f, float height = 100f, bool active = true)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent.transform, false);
			RectTransform rect = (RectTransform)go.transform;
			rect.anchoredPosition = new Vector2(x, y);
			rect.sizeDelta = new Vector2(width, height);
			if (!active)
			{
				go.SetActive(false);
			}
			return go;
		}

		internal static TextMeshProUGUI Tmp(GameObject parent, string name, float x = 0f, float y = 0f, float width = 400f, float height = 80f)
		{
			return Ui(parent, name, x, y, width, height).AddComponent<TextMeshProUGUI>();
		}

		internal static Text Label(GameObject parent, string name, float x = 0f, float y = 0f, float width = 400f, float height = 80f)
		{
			return Ui(parent, name, x, y, width, height).AddComponent<Text>();
		}

		internal static Image Img(GameObject parent, string name, float x = 0f, float y = 0f, float width = 100f, float height = 100f, bool active = true)
		{
			return Ui(parent, name, x, y, width, height, active).AddComponent<Image>();
		}

		/// <summary>A button: an image that takes the touch, and the Button that reacts to it.</summary>
		internal static Button Btn(GameObject parent, string name, float x = 0f, float y = 0f, float width = 300f, float height = 120f)
		{
			GameObject go = Ui(parent, name, x, y, width, height);
			go.AddComponent<Image>();
			return go.AddComponent<Button>();
		}

		/// <summary>The tutorials' full-screen blackout, asleep, with its cutout.</summary>
		internal static TutorialBlackout TutorialBlackoutOn(GameObject canvas)
		{
			GameObject blackout = Ui(canvas, "TutorialBlackout", 0f, 0f, ScreenWidth, ScreenHeight, false);
			blackout.AddComponent<Image>();
			blackout.AddComponent<Animator>();
			TutorialBlackout tutorBlackout = blackout.AddComponent<TutorialBlackout>();
			SceneBuilder.Set(tutorBlackout, "cutout", (RectTransform)Ui(blackout, "Cutout", 0f, 0f, 600f, 600f).transform);
			return tutorBlackout;
		}

		/// <summary>The captain's abilities panel: an icon and a tier text for each ability, the unspent-points mark and the mana.</summary>
		internal static AbilitiesPanel AbilitiesPanelOn(GameObject parent)
		{
			GameObject abilities = Ui(parent, "Abilities", 600f, 350f, 500f, 100f);
			AbilitiesPanel panel = abilities.AddComponent<AbilitiesPanel>();
			int abilitiesCount = Constants.abilites.Length;
			GameObject[] icons = new GameObject[abilitiesCount];
			TextMeshProUGUI[] tiers = new TextMeshProUGUI[abilitiesCount];
			for (int i = 0; i < abilitiesCount; i++)
			{
				icons[i] = Img(abilities, Constants.abilites[i], -200f + 100f * i, 0f, 80f, 80f, false).gameObject;
				tiers[i] = Tmp(icons[i], "Tier", 0f, -50f, 80f, 30f);
			}
			SceneBuilder.Set(panel, "abilityIcons", icons);
			SceneBuilder.Set(panel, "abilityTierTexts", tiers);
			SceneBuilder.Set(panel, "unspentPointsMark", Img(abilities, "UnspentPoints", 240f, 40f, 40f, 40f, false).gameObject);
			SceneBuilder.Set(panel, "manaText", Tmp(abilities, "Mana", 0f, -80f, 200f, 50f));
			return panel;
		}

		internal static GameObject[] Objects(GameObject parent, string prefix, int count, bool active = true)
		{
			GameObject[] objects = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				objects[i] = Ui(parent, prefix + i, 0f, 0f, 100f, 100f, active);
			}
			return objects;
		}

		internal static Image[] Images(GameObject parent, string prefix, int count, float x = 0f, float y = 0f, float step = 60f)
		{
			Image[] images = new Image[count];
			for (int i = 0; i < count; i++)
			{
				images[i] = Img(parent, prefix + i, x + step * i, y, 50f, 50f);
			}
			return images;
		}

		internal static TextMeshProUGUI[] Tmps(GameObject parent, string prefix, int count, float x = 0f, float y = 0f, float step = 100f)
		{
			TextMeshProUGUI[] texts = new TextMeshProUGUI[count];
			for (int i = 0; i < count; i++)
			{
				texts[i] = Tmp(parent, prefix + i, x, y - step * i);
			}
			return texts;
		}

		internal static Text[] Labels(GameObject parent, string prefix, int count, float x = 0f, float y = 0f, float step = 100f)
		{
			Text[] texts = new Text[count];
			for (int i = 0; i < count; i++)
			{
				texts[i] = Label(parent, prefix + i, x, y - step * i);
			}
			return texts;
		}

		internal static Button[] Buttons(GameObject parent, string prefix, int count, float x = 0f, float y = 0f, float step = 350f)
		{
			Button[] buttons = new Button[count];
			for (int i = 0; i < count; i++)
			{
				buttons[i] = Btn(parent, prefix + i, x + step * i, y);
			}
			return buttons;
		}

		/// <summary>An animated screen object, e.g. a tutorial hand.</summary>
		internal static Animator Animated(GameObject parent, string name, float x = 0f, float y = 0f, bool active = true)
		{
			GameObject go = Ui(parent, name, x, y, 150f, 150f, active);
			go.AddComponent<Image>();
			return go.AddComponent<Animator>();
		}

		/// <summary>An empty sprite (missing art): the null sprite that a blank placeholder shows.</summary>
		internal static Sprite[] NoSprites(int count)
		{
			return new Sprite[count];
		}

		/// <summary>
		/// A menu of the canvas: asleep until shown, with its Animator (the "visible" fade), the script, its
		/// menuId as the back-button stack compares it, and whether it covers the screen beneath.
		/// </summary>
		T Menu<T>(string name, string menuId, bool fullScreen) where T : BaseUIMenu
		{
			return Menu<T>(canvas, escHandler, name, menuId, fullScreen, false);
		}

		internal static T Menu<T>(GameObject canvas, EscHandler escHandler, string name, string menuId, bool fullScreen, bool active) where T : BaseUIMenu
		{
			GameObject go = Ui(canvas, name, 0f, 0f, ScreenWidth, ScreenHeight, active);
			go.AddComponent<Animator>();
			if (!fullScreen)
			{
				// A pop-up's backdrop: it takes the taps meant for the screen beneath it.
				go.AddComponent<Image>();
			}
			T menu = go.AddComponent<T>();
			menu.menuId = menuId;
			menu.fullScreen = fullScreen;
			menu.escHandler = escHandler;
			return menu;
		}

		/// <summary>A menu that only shows itself (its buttons call other scripts), with its title.</summary>
		BaseUIMenu PlainMenu(string name, string menuId, bool fullScreen, string title)
		{
			BaseUIMenu menu = Menu<BaseUIMenu>(name, menuId, fullScreen);
			Tmp(menu.gameObject, "Title", 0f, 300f, 1200f).text = title;
			return menu;
		}

		/// <summary>A world object with a box the touch and the 2D triggers find.</summary>
		internal static BoxCollider2D Box(GameObject go, float width, float height)
		{
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(width, height);
			return box;
		}

		static void Place(GameObject go, float x, float y)
		{
			go.transform.position = new Vector3(x, y, 0f);
		}
	}
}
