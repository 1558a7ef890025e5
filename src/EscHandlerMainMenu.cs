/*
 * Keeps the main menu's back stack of screens, with the harbor screen at its bottom, and sets the
 * top panel's buttons from the screen on top and the static tutorial flags. AddMenuToStack pushes
 * a screen. BackByStack pops one and is what Update calls on Escape. PendingScreenClosed drops a
 * closed screen and then hands control to the map scene manager. menuStack, topPanel and
 * escTimeOut come from the EscHandler base class and are shared by these methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;

public class EscHandlerMainMenu : EscHandler
{
	/// <summary>
	/// Set by other code. While any of the four tutorial flags is true, Update ignores Escape and
	/// AddMenuToStack gives non-harbor screens no add-currency or back button.
	/// </summary>
	public static bool InStartQuickFightTutor = false;

	public static bool InStartLeagueTutor;

	public static bool InOpenLootboxTutorial;

	public static bool InSetupItemTutorial;

	public static bool TimerRelatedMenuVisible;

	/// <summary>
	/// Until this is true, backing out to the harbor leaves it hidden instead of calling Show.
	/// </summary>
	public static bool RequiredStuffShown;

	[SerializeField]
	private BaseUIMenu CreditsMenu;

	[SerializeField]
	private BaseUIMenu ExitConfirmMenu;

	public MissionsDialog DailyQuestsMenu;

	[SerializeField]
	private LvlUpDialog LvlUpDialog;

	[SerializeField]
	private BoosterShopDialog boosterShop;

	public BaseUIMenu NewLvlSoon;

	public LvlUpDialog lvlUpDialog;

	public RateDialogScript rateDialog;

	public RewardDialog Reward;

	public AbilitiesPanel abilityPanel;

	public GameMapScript gameMap;

	[SerializeField]
	private TouchCamera cameraTouch;

	public DailyRewardMenu dailyRewardMenu;

	public HarborScript harborScript;

	public HarborUIScript harborUi;

	public MapUIScript mapUi;

	public ShipyardUIScript ShipyardUI;

	[SerializeField]
	private PaartShopSelectSetMenu partShopSelectSetMenu;

	[SerializeField]
	private PartShopMenu partShopMenu;

	public InputNicknameMenu inputNickMenu;

	public BaseUIMenu NoInternetMenu;

	public CapAbilitiesMenuScript capAbilities;

	public DropPreviewMenu DropPreviewMenu;

	public MapSceneManager mapSceneMngr;

	public LeagueEndMenuScript LeagueEndMenu;

	public OpenLootboxMenuScript TapOnOpenedLootboxMenu;

	public LootboxInfoMenu lootboxInfoMenu;

	/// <summary>
	/// While either flag is true, BackByStack does nothing.
	/// </summary>
	public bool cameraIsMooving;

	public bool inMatchmaking;

	public override void AddMenuToStack(BaseUIMenu menu)
	{
		if (object.ReferenceEquals(menuStack, null))
		{
			// The stack is built lazily, with the harbor already at the bottom.
			menuStack = new Stack<BaseUIMenu>();
			menuStack.Push(harborUi);
		}
		// Adding the harbor discards all history, so back from the next screen returns straight to
		// it.
		if (menu.menuId.Equals("harbor"))
		{
			menuStack.Clear();
			menuStack.Push(harborUi);
			topPanel.SetAddCurrencyBtnVisiblility(!InStartLeagueTutor && !InSetupItemTutorial);
			topPanel.SetBackButtonVisiblility(false);
			topPanel.SetSettingsBtnVisibility(true);
			topPanel.SetVisiblity(true);
		}
		else
		{
			// Only a repeat of the top screen is ignored; the same id deeper in the stack can
			// still be pushed again.
			if (menu.menuId.Equals(menuStack.Peek().menuId))
			{
				return;
			}
			if (menu.fullScreen)
			{
				menuStack.Peek().Hide();
			}
			// For example, opening the shop outside tutorials hides the add-currency button, shows
			// back and keeps the panel visible. The id is never harbor in this branch, so the
			// settings button is always hidden here.
			topPanel.SetAddCurrencyBtnVisiblility(!menu.menuId.Equals("shop") && !menu.menuId.Equals("input_nickname") && !menu.menuId.Equals("item_preview") && !InStartQuickFightTutor && !InStartLeagueTutor && !InSetupItemTutorial && !InOpenLootboxTutorial);
			topPanel.SetBackButtonVisiblility(!menu.menuId.Equals("harbor") && !menu.menuId.Equals("daily_reward") && !menu.menuId.Equals("item_preview") && !InStartQuickFightTutor && !InStartLeagueTutor && !InSetupItemTutorial && !InOpenLootboxTutorial);
			topPanel.SetSettingsBtnVisibility(menu.menuId.Equals("harbor"));
			topPanel.SetVisiblity(!menu.menuId.Equals("input_nickname"));
			menuStack.Push(menu);
		}
	}

	public override void BackByStack()
	{
		if (!(escTimeOut > 0f) && !cameraIsMooving && !inMatchmaking)
		{
			// While escTimeOut stays above zero, calls return at once, so calls in quick
			// succession pop only one screen.
			escTimeOut = 0.3f;
			StartCoroutine(StartEscTimeout());
			BaseUIMenu baseUIMenu = menuStack.Pop();
			// The harbor is never popped: it goes back on the stack and the exit confirmation
			// opens instead.
			if (baseUIMenu.menuId.Equals("harbor"))
			{
				menuStack.Push(baseUIMenu);
				ExitConfirmMenu.Show(false);
				return;
			}
			// The abilities screen stays put while a point still has to be spent.
			if (baseUIMenu.menuId.Equals("cap_abilities") && capAbilities.haveToSpentPoint)
			{
				menuStack.Push(baseUIMenu);
				return;
			}
			baseUIMenu.Hide();
			baseUIMenu = menuStack.Peek();
			// One transient dialog directly beneath is dropped too, without Hide. For example,
			// closing the shop from [harbor, lvl_up_dialog, shop] leaves the harbor on top.
			if (baseUIMenu.menuId.Equals("not_enough_currency") || baseUIMenu.menuId.Equals("lvl_up_dialog") || baseUIMenu.menuId.Equals("daily_reward") || baseUIMenu.menuId.Equals("open_lootbox"))
			{
				menuStack.Pop();
				baseUIMenu = menuStack.Peek();
			}
			topPanel.SetAddCurrencyBtnVisiblility(!baseUIMenu.menuId.Equals("shop") && !baseUIMenu.menuId.Equals("item_preview") && !InStartQuickFightTutor && !InStartLeagueTutor && !InSetupItemTutorial && !InOpenLootboxTutorial);
			topPanel.SetBackButtonVisiblility(!baseUIMenu.menuId.Equals("harbor") && !baseUIMenu.menuId.Equals("item_preview"));
			topPanel.SetSettingsBtnVisibility(baseUIMenu.menuId.Equals("harbor"));
			topPanel.SetVisiblity(!baseUIMenu.menuId.Equals("input_nickname"));
			if (!baseUIMenu.menuId.Equals("harbor") || RequiredStuffShown)
			{
				baseUIMenu.Show(true);
			}
		}
	}

	/// <summary>
	/// A screen of the sequence after arrival has closed: it leaves the back stack when it is on
	/// top, and the next pending screen (or the harbor) shows.
	/// </summary>
	public void PendingScreenClosed(BaseUIMenu menu)
	{
		if (GetCurrentVisibleScreenId().Equals(menu.menuId))
		{
			RemoveTopElementFromStack();
		}
		mapSceneMngr.ShowStuffAfterGameplay();
	}

	/// <summary>
	/// Returns "harbor" when the stack is null or empty, so callers get an id even before any
	/// screen was added.
	/// </summary>
	public string GetCurrentVisibleScreenId()
	{
		if (menuStack != null && menuStack.Count > 0)
		{
			return menuStack.Peek().menuId;
		}
		return "harbor";
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			string menuId = menuStack.Peek().menuId;
			// Escape is also ignored on the reward, daily reward, tutorial, dialog and nickname
			// screens, which stay up until closed some other way.
			if (!InStartQuickFightTutor && !InOpenLootboxTutorial && !InStartLeagueTutor && !InSetupItemTutorial && !menuId.Equals("reward") && !menuId.Equals("daily_reward") && !menuId.Equals("menu_tutorial") && !menuId.Equals("dialog") && !menuId.Equals("input_nickname"))
			{
				BackByStack();
			}
		}
	}

	/// <summary>
	/// The empty override keeps the base class's pause handling from running for this handler.
	/// </summary>
	protected override void OnApplicationPause(bool pauseStatus)
	{
	}
}
