/*
 * Handles the back key over a stack of menus with the game screen at the bottom. Menus register
 * through AddMenuToStack; BackByStack pops the top and shows the one beneath, or opens pause when
 * only the game screen is left. Update and OnApplicationPause are the triggers, and a 0.3 s
 * unscaled timeout drops repeated presses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EscHandler : MonoBehaviour
{
    public PauseMenuScript pauseMenu;
    
    public LevelFailedScript failedMenu;
    
    public LevelCompleteMenu lvlComplete;
    
    public NotEnoughCurrencyMenu NotEnoughCurrency;
    
    public EnemyPreviewDialog enemyPreview;
    
    public DialogsMenu dialogsMenu;
    
    public VersusAnnouncementScreen versusAnnounce;
    
    public BaseUIMenu gameScreen;
    
    public UiTopPanel topPanel;
    
    public LoadingTransition LoadingScreen;
    public TutorialBlackout TutorBlackout;
    
    private float showStartDialogTimer;    
    /// <summary>
    /// Created lazily, with gameScreen as its first entry, by whichever method runs first, so Peek
    /// has something to return.
    /// </summary>
    protected Stack<BaseUIMenu> menuStack;
    
    protected float escTimeOut;

    public virtual void AddMenuToStack(BaseUIMenu menu)
    {               
        if(object.ReferenceEquals(menuStack, null))
        {
            menuStack = new Stack<BaseUIMenu>();
            menuStack.Push(gameScreen);
        }
        
        // Showing the game menu discards every open menu and leaves only the game screen.
        if(menu.menuId.Equals("game"))
        {
            menuStack.Clear();
            menuStack.Push(gameScreen);
            return;
        }
        
        // Re-adding the menu already on top is ignored, so duplicates don't stack.
        if(menu.menuId.Equals(menuStack.Peek().menuId))
        {
            return;
        }
        
        // A full-screen menu hides whatever was on top; BackByStack shows it again when this menu
        // is popped.
        if(menu.fullScreen)
        {
            menuStack.Peek().Hide();
        }
        menuStack.Push(menu);
        // The top panel shows only over pause, level failed, level complete and item preview.
        topPanel.SetVisiblity(menu.menuId.Equals("pause") || menu.menuId.Equals("lvl_failed") || menu.menuId.Equals("lvl_complete") || menu.menuId.Equals("item_preview"));
    }
    
    public void RemoveTopElementFromStack()
    {
        if(object.ReferenceEquals(menuStack, null) || menuStack.Count == 0)
        {
            return;
        }
        // Pops without hiding or showing anything.
        menuStack.Pop();
    }
    
    public virtual void BackByStack()
    {
        // Presses within 0.3 s are dropped; the timeout counts unscaled time, so it expires even
        // while the game is paused.
        if(escTimeOut > 0) return;
        escTimeOut = 0.3f;
        StartCoroutine(StartEscTimeout());
        if(object.ReferenceEquals(menuStack, null))
        {
            menuStack = new Stack<BaseUIMenu>();
            menuStack.Push(gameScreen);
        }
        
        BaseUIMenu currentMenu = menuStack.Pop();
        // When the game screen is on top, it is pushed back and the pause menu opens, so pressing
        // back during gameplay pauses.
        if(currentMenu.menuId.Equals("game"))
        {
            menuStack.Push(currentMenu);
            pauseMenu.Show(false);
            gameScreen.Hide();
        }
        else
        {
            currentMenu.Hide();
            // Peek needs an entry below the popped menu; normally that is the game screen pushed
            // when the stack was made.
            currentMenu = menuStack.Peek();
            currentMenu.Show(true);
            topPanel.SetVisiblity(currentMenu.menuId.Equals("pause") || currentMenu.menuId.Equals("lvl_failed") || currentMenu.menuId.Equals("lvl_complete") || currentMenu.menuId.Equals("item_preview"));
        }
    }

    void Update()
    {        
        if(Input.GetKeyDown(KeyCode.Escape) && GameplayScreenMenu.player != null)
        {
            // Only once the ship (the player) is in; before any menu was shown the stack holds
            // the game screen alone; the listed result and dialog menus ignore the back key.
            if(object.ReferenceEquals(menuStack, null))
            {
                menuStack = new Stack<BaseUIMenu>();
                menuStack.Push(gameScreen);
            }
            string topMenuId = menuStack.Peek().menuId;
            if(!topMenuId.Equals("lvl_complete") && !topMenuId.Equals("lvl_failed") && !topMenuId.Equals("dead_menu") && !topMenuId.Equals("dialog") && !topMenuId.Equals("item_preview"))
            {
                BackByStack();
            }
        }
    }
    
    protected virtual void OnApplicationPause(bool pauseStatus)
    {
        // Going to background mid-game opens pause, except during a tutorial (currentTutorial ≥
        // 0) and before the ship is in. Before any menu was shown the game screen is the only one.
        if(pauseStatus && GameplayScreenMenu.player != null && (object.ReferenceEquals(menuStack, null) || (menuStack.Count > 0 && menuStack.Peek().menuId.Equals("game"))) && SpecialEffectsHelper.currentTutorial < 0)
        {
            BackByStack();
        }
    }
    
    private IEnumerator ShowStartDialogTimer()
    {
        // Counts down unscaled seconds from showStartDialogTimer and shows the start dialog once
        // it reaches zero; nothing happens if it starts at zero or below.
        while(showStartDialogTimer > 0f)
        {
            showStartDialogTimer -= Time.unscaledDeltaTime;
            if(showStartDialogTimer <= 0f)
            {
                dialogsMenu.ShowStartDialog();
                break;
            }
            
            yield return null;
        }
    }

    protected IEnumerator StartEscTimeout()
    {
        while(escTimeOut > 0f)
        {
            escTimeOut -= Time.unscaledDeltaTime;            
            yield return null;
        }
    }
}
