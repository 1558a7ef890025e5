// The screen of the `Gameplay` scene: the game screen with the battle HUD, the top panel and every menu of a fight.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	internal sealed partial class GameplaySceneBuilder
	{
		/// <summary>The boosters of the HUD: the ability names of Constants.abilites and the ids UIConsumable acts on.</summary>
		static readonly string[] ConsumableNames =
		{
			"underwater_thunderstrike", "water_thunderstrike", "air_thunderstrike", "slowmo", "shield", "tesla",
			"breakthrough_shots", "stun_shots", "electric_shots",
		};
		static readonly short[] ConsumableIds = { 6, 16, 26, 7, 8, 9, 15, 25, 35 };

		Image rageProgress;
		AbilitiesPanel abilitiesPanel;

		/// <summary>The 1920x1080 canvas: the game screen first (the bottom of the back-button stack), then the menus, asleep until shown.</summary>
		void BuildCanvas()
		{
			canvas = scene.Root("Canvas");
			canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(ScreenWidth, ScreenHeight);

			BuildGameScreen();
			BuildTopPanel();
			BuildPauseMenu();
			BuildLevelFailed();
			BuildDropPreview();
			BuildLevelComplete();
			BuildSmallMenus();
			BuildVersus();
			BuildCurtainAndBlackout();

			escHandler.pauseMenu = Find<PauseMenuScript>();
			escHandler.failedMenu = Find<LevelFailedScript>();
			escHandler.lvlComplete = Find<LevelCompleteMenu>();
			escHandler.NotEnoughCurrency = Find<NotEnoughCurrencyMenu>();
			escHandler.enemyPreview = Find<EnemyPreviewDialog>();
			escHandler.dialogsMenu = Find<DialogsMenu>();
			escHandler.versusAnnounce = Find<VersusAnnouncementScreen>();
			escHandler.LoadingScreen = Find<LoadingTransition>();
			escHandler.TutorBlackout = Find<TutorialBlackout>();
		}

		T Find<T>() where T : Component
		{
			return canvas.GetComponentInChildren<T>(true);
		}

		/// <summary>
		/// The game screen (menuId "game") and on it the battle HUD: the pause button, mana, the combo label, the
		/// tutorial blackout and hand, the versus opponent's banner, the boosters (asleep until a tier of theirs
		/// is saved), the rage bar of the Tesla gun and the on-screen log.
		/// </summary>
		void BuildGameScreen()
		{
			gameScreen = Menu<GameplayScreenMenu>("GameScreen", "game", true, true);
			GameObject screen = gameScreen.gameObject;

			GameObject hud = Ui(screen, "HUD", 0f, 0f, ScreenWidth, ScreenHeight);
			hud.AddComponent<Animator>();
			gameHud = hud.AddComponent<GameHUDScript>();
			gameHud.menuId = "hud";
			gameHud.fullScreen = false;
			SceneBuilder.Set(gameScreen, "gameHud", gameHud);

			Button pause = Btn(hud, "PauseButton", 880f, 340f, 120f, 120f);
			pause.onClick.AddListener(escHandler.BackByStack);
			pause.interactable = false;
			SceneBuilder.Set(gameHud, "PauseButton", pause);

			GameObject mana = Ui(hud, "Mana", -820f, -300f, 200f, 80f, false);
			SceneBuilder.Set(gameHud, "manaObj", mana);
			SceneBuilder.Set(gameHud, "manaText", Label(mana, "Count", 40f, 0f, 120f, 80f));

			GameObject combo = Ui(hud, "Combo", 0f, 400f, 400f, 100f);
			SceneBuilder.Set(gameHud, "comboAnimator", combo.AddComponent<Animator>());
			SceneBuilder.Set(gameHud, "comboText", Label(combo, "Text", 0f, 0f, 400f, 100f));

			GameObject blackout = Ui(hud, "TutorialBlackout", 0f, 0f, ScreenWidth, ScreenHeight, false);
			blackout.AddComponent<Image>();
			SceneBuilder.Set(gameHud, "gameplayBlackoutAnimator", blackout.AddComponent<Animator>());
			SceneBuilder.Set(gameHud, "tutorialHand", MapSceneBuilder.Animated(hud, "TutorialHand", 0f, -400f, false));

			GameObject announce = Ui(hud, "MpOpponentAnnounce", 500f, 250f, 500f, 200f);
			SceneBuilder.Set(gameHud, "mpOppAnaunceAnimator", announce.AddComponent<Animator>());
			SceneBuilder.Set(gameHud, "mpOpponentNick", Label(announce, "Nickname", 0f, 40f, 500f, 80f));
			SceneBuilder.Set(gameHud, "mpOpponentLvl", Label(announce, "Level", 0f, -40f, 200f, 80f));
			SceneBuilder.Set(gameHud, "abilityDeck", (RectTransform)Ui(announce, "AbilityDeck", 0f, -120f, 500f, 80f).transform);

			UIConsumable[] consumables = new UIConsumable[ConsumableNames.Length];
			for (int i = 0; i < consumables.Length; i++)
			{
				consumables[i] = Consumable(hud, ConsumableNames[i], ConsumableIds[i]);
			}
			SceneBuilder.Set(gameHud, "consumables", consumables);

			GameObject rage = Ui(hud, "RageBar", 0f, -470f, 600f, 40f);
			rage.AddComponent<Animator>();
			rageProgress = Img(rage, "RageProgress", 0f, 0f, 600f, 40f);
			rageProgress.fillAmount = 0f;

			SceneBuilder.Set(gameHud, "screenLog", Label(hud, "ScreenLog", -500f, 200f, 800f, 400f));
		}

		/// <summary>A booster button of the HUD: its button, price and cooldown fill; the HUD packs the owned ones from the first's place.</summary>
		UIConsumable Consumable(GameObject hud, string consumableName, short id)
		{
			GameObject go = Ui(hud, "Consumable_" + consumableName, -700f, -400f, 150f, 150f, false);
			go.AddComponent<Animator>();
			UIConsumable consumable = go.AddComponent<UIConsumable>();
			consumable.consumableName = consumableName;
			consumable.ID = id;
			Button button = Btn(go, "Button", 0f, 0f, 150f, 150f);
			button.onClick.AddListener(consumable.Activate);
			SceneBuilder.Set(consumable, "mButton", button);
			SceneBuilder.Set(consumable, "usingPrice", Label(go, "Price", 0f, -90f, 150f, 50f));
			Image cooldown = Img(button.gameObject, "Cooldown", 0f, 0f, 150f, 150f);
			cooldown.fillAmount = 0f;
			SceneBuilder.Set(consumable, "cooldownImg", cooldown);
			return consumable;
		}

		/// <summary>The top panel of a fight (currencies, level, stars); shown with the pause, result and drop menus.</summary>
		void BuildTopPanel()
		{
			GameObject panel = Ui(canvas, "TopPanel", 0f, 480f, ScreenWidth, 120f);
			panel.AddComponent<Animator>();
			topPanel = panel.AddComponent<UiTopPanel>();
			SceneBuilder.Set(topPanel, "gameplay", true);
			Button back = Btn(panel, "BackButton", -860f, 0f, 120f, 100f);
			back.onClick.AddListener(escHandler.BackByStack);
			SceneBuilder.Set(topPanel, "backBtn", back);
			SceneBuilder.Set(topPanel, "currencyLabel", Tmp(panel, "Currency", -500f, 0f, 500f, 80f));
			SceneBuilder.Set(topPanel, "addCurrencyBtn", Btn(panel, "AddCurrencyButton", -150f, 0f, 80f, 80f));
			SceneBuilder.Set(topPanel, "nicknameLabel", Tmp(panel, "Nickname", 150f, 0f, 400f, 80f));
			SceneBuilder.Set(topPanel, "lvlLabel", Label(panel, "Level", 380f, 0f, 100f, 80f));
			SceneBuilder.Set(topPanel, "starsCounter", Tmp(panel, "Stars", 520f, 0f, 150f, 80f));
			SceneBuilder.Set(topPanel, "starRect", (RectTransform)Img(panel, "FlyingStar", 520f, -100f, 60f, 60f, false).transform);
			SceneBuilder.Set(topPanel, "starCornerRect", (RectTransform)Ui(panel, "StarCorner", 470f, 0f, 60f, 60f).transform);
			Button music = Btn(panel, "MusicSfxButton", 860f, 0f, 100f, 100f);
			music.onClick.AddListener(topPanel.ToggleMusicSfxMode);
			SceneBuilder.Set(topPanel, "musicSfxBtnImage", music.GetComponent<Image>());
			SceneBuilder.Set(topPanel, "musicSfxModeSprites", MapSceneBuilder.NoSprites(3));
			SceneBuilder.Set(topPanel, "notificationBtnImage", Img(panel, "NotificationsIcon", 740f, 0f, 100f, 100f, false));
			SceneBuilder.Set(topPanel, "notificationSprites", MapSceneBuilder.NoSprites(2));
		}

		/// <summary>
		/// The pause (menuId "pause"): resume, restart and back to the harbour (both cost a league star), the
		/// mission closest to done with its claim button, bubbles, and the star-loss hints.
		/// </summary>
		void BuildPauseMenu()
		{
			PauseMenuScript pause = Menu<PauseMenuScript>("PauseMenu", "pause", true);
			GameObject go = pause.gameObject;
			Tmp(go, "Title", 0f, 350f, 800f).text = "Pause";
			Btn(go, "ResumeButton", 0f, 100f).onClick.AddListener(escHandler.BackByStack);
			Btn(go, "RestartButton", -350f, -100f).onClick.AddListener(pause.Restart);
			Button map = Btn(go, "MapButton", 350f, -100f);
			map.onClick.AddListener(pause.ToMainMenu);
			SceneBuilder.Set(pause, "mapButton", map.gameObject);
			GameObject[] hints = new GameObject[2];
			hints[0] = Label(go, "RestartStarLoss", -350f, -200f, 300f, 60f).gameObject;
			hints[0].GetComponent<Text>().text = "-1";
			hints[1] = Label(go, "MapStarLoss", 350f, -200f, 300f, 60f).gameObject;
			hints[1].GetComponent<Text>().text = "-1";
			SceneBuilder.Set(pause, "looseStarReletedObjects", hints);
			SceneBuilder.Set(pause, "bubbles", Ui(go, "Bubbles").AddComponent<ParticleSystem>());

			SceneBuilder.Set(pause, "missionsWillUptSoon", Label(go, "MissionsSoon", 0f, -350f, 800f, 80f).gameObject);
			GameObject row = Ui(go, "Mission", 0f, -350f, 1200f, 150f);
			UiMissionView view = row.AddComponent<UiMissionView>();
			view.icons = MapSceneBuilder.Objects(row, "Icon", 6, false);
			view.missionText = Label(row, "Text", -100f, 30f, 700f, 60f);
			view.rewardAmount = Label(row, "Reward", 450f, 30f, 150f, 60f);
			Button claim = Btn(row, "ClaimButton", 450f, -40f, 250f, 80f);
			claim.onClick.AddListener(pause.ClaimRewardForClosestMission);
			view.claimBtn = claim.gameObject;
			view.completeProgress = Ui(row, "Progress", -100f, -40f, 700f, 40f);
			view.completeProgressFill = view.completeProgress.AddComponent<Image>();
			view.completeProgressText = Label(view.completeProgress, "Text", 0f, 0f, 700f, 40f);
			SceneBuilder.Set(pause, "missionView", view);
		}

		/// <summary>
		/// The defeat (menuId "lvl_failed"): the title, the counter, the three continue buttons (each a frame with
		/// its button; the menu keeps them hidden), back to the harbour and retry.
		/// </summary>
		void BuildLevelFailed()
		{
			LevelFailedScript failed = Menu<LevelFailedScript>("LevelFailedMenu", "lvl_failed", true);
			GameObject go = failed.gameObject;
			SceneBuilder.Set(failed, "title", Label(go, "Title", 0f, 350f, 1000f, 120f));
			SceneBuilder.Set(failed, "CounterLabel", Label(go, "Counter", 0f, 200f, 200f, 120f));
			TextMeshProUGUI[] rubyLabels = new TextMeshProUGUI[2];
			GameObject[] continues = new GameObject[3];
			string[] names = { "BtnContinue", "BtnContinueCentered", "BtnContinueForAds" };
			float[] xs = { -250f, 0f, 250f };
			for (int i = 0; i < continues.Length; i++)
			{
				continues[i] = Ui(go, names[i], xs[i], 0f, 400f, 150f);
				Button button = Btn(continues[i], "Button", 0f, 0f, 400f, 150f);
				if (i < 2)
				{
					rubyLabels[i] = Tmp(button.gameObject, "Price", 0f, 0f, 300f, 80f);
				}
			}
			SceneBuilder.Set(failed, "BtnContinue", continues[0]);
			SceneBuilder.Set(failed, "BtnContinueCentered", continues[1]);
			SceneBuilder.Set(failed, "BtnContinueForAds", continues[2]);
			SceneBuilder.Set(failed, "continueForRubyLabels", rubyLabels);
			SceneBuilder.Set(failed, "continueForAdsLabels", new TextMeshProUGUI[] { Tmp(continues[2].transform.GetChild(0).gameObject, "Label", 0f, 0f, 300f, 80f) });
			Btn(go, "MapButton", -250f, -300f).onClick.AddListener(failed.ToMainMenu);
			Btn(go, "RetryButton", 250f, -300f).onClick.AddListener(failed.RestartButtonPressed);
		}

		/// <summary>The rewards of a won fight, page by page (menuId "item_preview"), with the mana it shows and the button that takes them.</summary>
		void BuildDropPreview()
		{
			DropPreviewMenu drop = Menu<DropPreviewMenu>("DropPreviewScreen", "item_preview", true);
			GameObject go = drop.gameObject;
			GameObject view = Ui(go, "Scroll", 0f, 0f, ScreenWidth, 800f);
			view.AddComponent<Image>();
			SceneBuilder.Set(drop, "scroll", view.AddComponent<ScrollRect>());
			SceneBuilder.Set(drop, "scrollContent", (RectTransform)Ui(view, "Content", 0f, 0f, 1100f, 800f).transform);
			SceneBuilder.Set(drop, "onMapScene", false);
			SceneBuilder.Set(drop, "topPanel", topPanel);

			abilitiesPanel = MapSceneBuilder.AbilitiesPanelOn(go);
			SceneBuilder.Set(drop, "abilityPanel", abilitiesPanel);

			Button take = Btn(go, "TakeButton", 0f, -450f, 400f, 120f);
			take.onClick.AddListener(drop.TakeDrop);
			SceneBuilder.Set(drop, "takeDropBtn", take);
		}

		/// <summary>
		/// The victory (menuId "lvl_complete"): the score counting up with its fill and three stars, the piastres,
		/// the combo, the screenshot preview, share, and on to the rewards.
		/// </summary>
		void BuildLevelComplete()
		{
			LevelCompleteMenu complete = Menu<LevelCompleteMenu>("LevelCompleteMenu", "lvl_complete", true);
			GameObject go = complete.gameObject;
			Tmp(go, "Title", 0f, 420f, 800f).text = "Victory";
			GameObject counters = Ui(go, "Counters", 0f, 150f, 1000f, 300f, false);
			SceneBuilder.Set(complete, "countersObj", counters);
			SceneBuilder.Set(complete, "scoreEarnedLabel", Label(counters, "Score", 0f, 100f, 400f, 80f));
			Image fill = Img(counters, "ScoreFill", 0f, 0f, 800f, 40f);
			fill.fillAmount = 0f;
			SceneBuilder.Set(complete, "scorePercentFill", fill);
			SceneBuilder.Set(complete, "moneyEarnedLabel", Label(counters, "Piastres", 0f, -80f, 400f, 80f));
			SceneBuilder.Set(complete, "comboLabel", Label(go, "Combo", 600f, 0f, 300f, 200f));
			Image[] stars = new Image[3];
			RectTransform[] starRects = new RectTransform[3];
			for (int i = 0; i < 3; i++)
			{
				stars[i] = Img(go, "Star" + (i + 1), -200f + 200f * i, 300f, 150f, 150f);
				starRects[i] = (RectTransform)stars[i].transform;
			}
			SceneBuilder.Set(complete, "starsImages", stars);
			SceneBuilder.Set(complete, "starsRect", starRects);
			SceneBuilder.Set(complete, "topPanel", topPanel);
			SceneBuilder.Set(complete, "abilityPanel", abilitiesPanel);
			SceneBuilder.Set(complete, "dropMenu", Find<DropPreviewMenu>());
			complete.screenshotPreview = Ui(go, "Screenshot", -500f, -150f, 480f, 270f).AddComponent<RawImage>();
			Button proceed = Btn(go, "ProceedButton", 0f, -420f, 400f, 120f);
			proceed.onClick.AddListener(complete.Proceed);
			SceneBuilder.Set(complete, "showDropBtn", proceed);
			Btn(go, "ShareButton", -500f, -350f, 200f, 100f).onClick.AddListener(complete.ShareRecord);
		}

		/// <summary>
		/// The fight's small menus: a new enemy's preview (one picture per enemy kind, named as the enemy), the
		/// story dialogs, not-enough-currency, and the versus result (nothing opens it).
		/// </summary>
		void BuildSmallMenus()
		{
			EnemyPreviewDialog preview = Menu<EnemyPreviewDialog>("EnemyPreview", "enemy_preview", false);
			GameObject go = preview.gameObject;
			GameObject[] enemies = new GameObject[Prefabs.EnemyKinds.Length];
			for (int i = 0; i < enemies.Length; i++)
			{
				enemies[i] = Img(go, Prefabs.EnemyKinds[i], 0f, 150f, 400f, 300f, false).gameObject;
			}
			SceneBuilder.Set(preview, "enemies", enemies);
			SceneBuilder.Set(preview, "enemyDescription", Label(go, "Description", 0f, -150f, 1200f, 200f));
			SceneBuilder.Set(preview, "captains", MapSceneBuilder.Objects(go, "Captain", 1, false));
			Btn(go, "CloseButton", 0f, -400f).onClick.AddListener(preview.Hide);

			DialogsMenu dialogs = Menu<DialogsMenu>("StoryDialog", "dialog", false);
			SceneBuilder.Set(dialogs, "dialogText", Tmp(dialogs.gameObject, "Text", 200f, -300f, 1200f, 200f));
			SceneBuilder.Set(dialogs, "captains", MapSceneBuilder.Objects(dialogs.gameObject, "Captain", 1, false));
			Btn(dialogs.gameObject, "Next", 0f, 0f, ScreenWidth, ScreenHeight).onClick.AddListener(dialogs.Next);

			NotEnoughCurrencyMenu notEnough = Menu<NotEnoughCurrencyMenu>("NotEnoughCurrency", "not_enough_currency", false);
			Tmp(notEnough.gameObject, "Title", 0f, 300f, 1200f).text = "Not enough currency";
			Btn(notEnough.gameObject, "CloseButton", 700f, 350f, 100f, 100f).onClick.AddListener(escHandler.BackByStack);

			MultiplayerFightResultMenu result = Menu<MultiplayerFightResultMenu>("VersusResult", "mp_result", true);
			SceneBuilder.Set(result, "fightResult", Label(result.gameObject, "Result", 0f, 300f, 800f, 120f));
			SceneBuilder.Set(result, "trophiesCount", Label(result.gameObject, "Trophies", 0f, 100f, 400f, 80f));
			SceneBuilder.Set(result, "piastres", Label(result.gameObject, "Piastres", 0f, 0f, 400f, 80f));
			Btn(result.gameObject, "MapButton", 0f, -300f).onClick.AddListener(result.ToMainMenu);

			Text fps = Label(canvas, "FPS", -900f, 500f, 100f, 50f);
			fps.gameObject.AddComponent<FPSScript>();
		}

		/// <summary>The versus announcement: both captains' nicknames and levels, shown for its time, asleep until the opponent comes.</summary>
		void BuildVersus()
		{
			GameObject go = Ui(canvas, "VersusAnnouncement", 0f, 0f, ScreenWidth, ScreenHeight, false);
			go.AddComponent<Animator>();
			VersusAnnouncementScreen versus = go.AddComponent<VersusAnnouncementScreen>();
			SceneBuilder.Set(versus, "visibilityTime", 3f);
			SceneBuilder.Set(versus, "playerNick", Label(go, "PlayerNick", -500f, 100f, 600f, 100f));
			SceneBuilder.Set(versus, "playerLvl", Label(go, "PlayerLevel", -500f, -20f, 200f, 100f));
			SceneBuilder.Set(versus, "enemyNick", Label(go, "EnemyNick", 500f, 100f, 600f, 100f));
			SceneBuilder.Set(versus, "enemyLvl", Label(go, "EnemyLevel", 500f, -20f, 200f, 100f));
		}

		/// <summary>The tutorial blackout and the loading curtain of a fight (its level title shown), which opens as the scene starts.</summary>
		void BuildCurtainAndBlackout()
		{
			TutorialBlackout tutorBlackout = MapSceneBuilder.TutorialBlackoutOn(canvas);

			GameObject curtain = Ui(canvas, "LoadingCurtain", 0f, 0f, ScreenWidth, ScreenHeight);
			curtain.AddComponent<Image>();
			curtain.AddComponent<Animator>();
			LoadingTransition transition = curtain.AddComponent<LoadingTransition>();
			transition.menuId = "loading";
			transition.fullScreen = false;
			transition.escHandler = escHandler;
			SceneBuilder.Set(transition, "gameplay", true);
			SceneBuilder.Set(transition, "lvlText", Label(curtain, "Level", 0f, 100f, 800f, 80f));
			SceneBuilder.Set(transition, "titleObj", Ui(curtain, "Title", 0f, 200f, 800f, 100f));
			SceneBuilder.Set(transition, "waterFill", Img(curtain, "Water", 0f, -300f, ScreenWidth, 400f).gameObject);
		}

		// ---- helpers: what the screen's objects are made of (those of the harbour's screen) ----

		/// <summary>
		/// A menu of the canvas: asleep until shown (the game screen is awake), with its Animator (the "visible"
		/// fade), the script, its menuId as the back-button stack compares it, and whether it covers the screen.
		/// </summary>
		T Menu<T>(string name, string menuId, bool fullScreen, bool active = false) where T : BaseUIMenu
		{
			return MapSceneBuilder.Menu<T>(canvas, escHandler, name, menuId, fullScreen, active);
		}

		static GameObject Ui(GameObject parent, string name, float x = 0f, float y = 0f, float width = 100f, float height = 100f, bool active = true)
		{
			return MapSceneBuilder.Ui(parent, name, x, y, width, height, active);
		}

		static Text Label(GameObject parent, string name, float x = 0f, float y = 0f, float width = 400f, float height = 80f)
		{
			return MapSceneBuilder.Label(parent, name, x, y, width, height);
		}

		static TextMeshProUGUI Tmp(GameObject parent, string name, float x = 0f, float y = 0f, float width = 400f, float height = 80f)
		{
			return MapSceneBuilder.Tmp(parent, name, x, y, width, height);
		}

		static Image Img(GameObject parent, string name, float x = 0f, float y = 0f, float width = 100f, float height = 100f, bool active = true)
		{
			return MapSceneBuilder.Img(parent, name, x, y, width, height, active);
		}

		static Button Btn(GameObject parent, string name, float x = 0f, float y = 0f, float width = 300f, float height = 120f)
		{
			return MapSceneBuilder.Btn(parent, name, x, y, width, height);
		}
	}
}
