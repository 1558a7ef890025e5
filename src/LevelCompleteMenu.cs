/*
 * Drives the victory screen. Show turns the earned score into a star rating, updates the saved
 * star total and the player ship level, builds a lootbox and currency drop, posts league results
 * and schedules the level's despawn. Update then animates the score counter, star reveals and
 * combo readout over three unscaled seconds, starting 1.3 seconds after Show. Gameplay code must
 * feed the result fields through the accumulating properties before Show reads them. Proceed opens
 * the drop preview, or goes to the map through GoToMainMenu, which restores time settings and
 * loads the loading scene once the loading screen has faded in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IndigoBunting.SocialSharing;
using SmartLocalization;

/// <summary>
/// Level complete menu. Shows fight results, drop and screenshot sharing.
/// </summary>
public class LevelCompleteMenu : BaseUIMenu
{
    /// <summary>
    /// Displays the generator's screenshot render texture; Show sets its uvRect width to
    /// height/width so the image is cropped horizontally.
    /// </summary>
    public UnityEngine.UI.RawImage screenshotPreview;

    /// <summary>
    /// Read from "current_avatar_lvl" in Init and left at 0 when that key is absent; used for
    /// analytics names, the lootbox title and the lootbox opening time.
    /// </summary>
    private int level;

    /// <summary>
    /// Counts down from 3 in unscaled seconds; while it is positive, Update interpolates the score,
    /// fill and combo toward their final values.
    /// </summary>
    private float timerScoreEarned = 0f;
    private float timerMoneyEarned = 0f;
    /// <summary>
    /// Ratio of scoreEarned to 60% of the maximum score sum, clamped inside its star band by Show;
    /// it is the final fill amount of the score bar.
    /// </summary>
    private float scorePercent;
    private int piastresPickedUp = 0;
    private int scoreEarned = 0;
    private float makeDamage = 0f;
    private float takeDamage = 0f;

    [SerializeField]
    private UnityEngine.UI.Text scoreEarnedLabel;
    [SerializeField]
    private UnityEngine.UI.Image scorePercentFill;
    [SerializeField]
    private UnityEngine.UI.Text moneyEarnedLabel;
    [SerializeField]
    private UnityEngine.UI.Text comboLabel;
    [SerializeField]
    private Texture2D screenshot;
    [SerializeField]
    private GameObject countersObj;
    [SerializeField]
    private UiTopPanel topPanel;
    [SerializeField]
    private AbilitiesPanel abilityPanel;

    [SerializeField]
    private DropPreviewMenu dropMenu;

    /// <summary>
    /// maxCombo starts at 1 and only rises; lastCombo is the last integer combo shown, so the label
    /// and animation trigger fire only when the combo goes up.
    /// </summary>
    float maxCombo = 1f;
    int lastCombo = 1;

    /// <summary>
    /// Star rating of this fight, always 1 to 3 once Show has run.
    /// </summary>
    private int thisCompleteStars = 0;
    public static int coinsPickup = 0;
    public static bool enemieMissed = false;
    public static int coinsSpawned = 0;

    [SerializeField]
    private SocialSharing socialSharing;

    [SerializeField]
    private UnityEngine.UI.Button showDropBtn;

    [SerializeField]
    private UnityEngine.UI.Image[] starsImages;
    [SerializeField]
    private Sprite doubleSwordsSprite;

    /// <summary>
    /// Each flag makes its star's animator trigger and sound fire at most once.
    /// </summary>
    bool star1Shown = false;
    bool star2Shown = false;
    bool star3Shown = false;

    /// <summary>
    /// Expected to hold three entries: three stars queue all of them, two stars queue 0 and 2, one
    /// star queues only 1.
    /// </summary>
    [SerializeField]
    private RectTransform[] starsRect;

    /// <summary>
    /// Set to 0.5 when a league fight's count finishes; when it expires, Update sends one star to
    /// the top panel counter.
    /// </summary>
    float timerToFlyStarsToCounter;

    /// <summary>
    /// quickFight is true when "quick_fight_flag" exists at Show time; dropReceived decides what
    /// Proceed opens.
    /// </summary>
    bool quickFight;
    bool dropReceived;

    #region Properties
    public int PiastresPickedUp {
        // Assigning adds to the total rather than replacing it: setting 3 and then 4 leaves 7.
        // ScoreEarned, MakeDamage and TakeDamage behave the same way.
        set { piastresPickedUp += value; }
    }

    public int ScoreEarned {
        get { return scoreEarned; }
        set { scoreEarned += value; }
    }

    public float MakeDamage {
        get { return makeDamage; }
        set { makeDamage += value; }
    }

    public float TakeDamage {
        get { return takeDamage; }
        set { takeDamage += value; }
    }

    public float MaxCombo {
        // Keeps the highest value assigned; lower values are ignored.
        set { if (value > maxCombo) maxCombo = value; }
    }
    #endregion

    /// <summary>
    /// Reads the level before base.Init so it is already set when the menu is shown.
    /// </summary>
    protected override void Init () {
        level = 0;
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_avatar_lvl"))
        {
            level = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
        }

        base.Init();
        inited = true;

    }



    #region SCREENSHOT METHODS
    /// <summary>
    /// Show share dialog.
    /// </summary>
    public void ShareRecord()
    {
        // Counts toward the share mission before the capture coroutine starts, so the mission
        // advances even if sharing is later cancelled.
        MissionsControllerScript.IncrementMissionProgressIfActive(ConditionType.FightShare, 1);
        StartCoroutine(showShareDialog());
    }

    /// <summary>
    /// Show share dialog.
    /// </summary>
    IEnumerator showShareDialog()
    {
        // The capture happens only once per menu; later shares reuse the same texture.
        if (screenshot == null)
        {
            screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            // Waits nine frames before reading the render texture.
            for (int i = 0; i < 9; i++)
            {
                yield return null;
            }

            // ReadPixels copies from the active render texture. Setting it back to null afterwards
            // returns reads to the screen.
            RenderTexture.active = SpecialEffectsHelper.generator.screenshotTexture;
            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenshot.Apply();
            RenderTexture.active = null;
        }

        // A store link is appended only on Android and iPhone; other platforms share the localized
        // text alone.
        string shareString = LanguageManager.Instance.GetTextValue("Win_Share_Text");
        if (Application.platform == RuntimePlatform.Android)
        {
            shareString += " https://play.google.com/store/apps/details?id=com.example.navalgame";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            shareString += " https://itunes.apple.com/app/";
        }

        AchievementHandler.OnPhotoShared();

        AnalyticsEventsHandler.DesignEvent("Shared_Screenshot", level);
        socialSharing.ShareTexture2D(shareString, screenshot);

        yield return 0;
    }
    #endregion

    public override void Show (bool goingBack = false) {
        // A second Show while already visible is ignored, so stars, drops and saved counters are
        // not applied twice.
        if (visible)
            return;
        
        base.Show(goingBack);
        
        quickFight = SecPlayerPrefs.SecurePlayerPrefs.HasKey("quick_fight_flag");

        if (!quickFight)
        {
            AnalyticsEventsHandler.TrackProgressionComplete("League" + level);
        }
        else
        {
            AnalyticsEventsHandler.TrackProgressionComplete("QuickFight" + level);
        }

        countersObj.SetActive(true);

        if (quickFight)
        {
            for(int i = 0; i < starsImages.Length; i++)
            {
                starsImages[i].sprite = doubleSwordsSprite;
            }

            SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("current_quick_fight_opp");
        }

        // The counter animation in Update begins after 1.3 seconds, when SetTimerScoreEarned sets
        // the timer to 3.
        Invoke("SetTimerScoreEarned", 1.3f);
      
        // The maximum score is 1+2+…+n for n enemies. Example: 5 enemies give 15, so a full rating
        // needs 9 points. Scores of 9, 7, 4 and 2 give ratios of 1.0, 0.78, 0.44 and 0.22, which
        // become 3, 2, 1 and 1 stars, with 0.22 raised to 0.33.
        int sumScore = 0;
        for (int i = 1; i <= GeneratorScript.EnemiesInLvlCount; i++) {
            sumScore += i;
        }

        // scoreEarned is an int divided by a float, so the division keeps its fraction.
        scorePercent = scoreEarned / (sumScore * 0.6f);

        if (scorePercent >= 1) {
            thisCompleteStars = 3;
            scorePercent = 1;

            for (int i = 0; i < starsRect.Length;i++)
                escHandler.topPanel.AddEarnedStarToQueue(starsRect[i]);
        } else if (scorePercent >= 0.67f) {
            // Capping at 0.98 keeps the fill below the value of 1 that Update needs for a third
            // star. The one-star cap of 0.65 likewise stays below the 0.667 second-star threshold.
            if (scorePercent > 0.98f)
                scorePercent = 0.98f;

            thisCompleteStars = 2;
            escHandler.topPanel.AddEarnedStarToQueue(starsRect[0]);
            escHandler.topPanel.AddEarnedStarToQueue(starsRect[2]);
        } else {
            if (scorePercent > 0.65f)
                scorePercent = 0.65f;

            thisCompleteStars = 1;
            // The floor of 0.33 is below Update's 0.334 first-star threshold, so the first star in
            // that case appears through the end-of-count branch instead.
            if (scorePercent < 0.33f)
                scorePercent = 0.33f;
            escHandler.topPanel.AddEarnedStarToQueue(starsRect[1]);
        }
        mAnimator.SetInteger("stars_count", thisCompleteStars);

        // Only league fights add to the saved star total. When the total reaches the threshold for
        // the current ship level, the level rises by one. The index Lvl-1 requires Lvl to be at
        // least 1.
        if (!quickFight)
        {
            int thisStars = 0;
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_stars_count"))
            {
                thisStars = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_stars_count");
            }
            thisStars += thisCompleteStars;
            SecPlayerPrefs.SecurePlayerPrefs.SetInt("current_stars_count", thisStars);

            if (thisStars >= Constants.starsToLvlUp[SpecialEffectsHelper.playerShip.Lvl - 1])
            {
                SpecialEffectsHelper.playerShip.Lvl++;
            }
            AnalyticsEventsHandler.DesignEvent("League_" + level + "Fight_Win_Stars", thisCompleteStars);
        }

        // The per-enemy share is truncated to an int before multiplying. Example: 100 piastres and
        // 6 enemies give 16 each, so 4 pickups pay 64.
        int piastresForOneEnemy = (int)(LevelsLibrary.piastresAmount / GeneratorScript.EnemiesInLvlCount);
        int piastreCount = piastresForOneEnemy * piastresPickedUp;



        screenshotPreview.uvRect = new Rect(0, 0, (float)Screen.height / (float)Screen.width, 1);
        screenshotPreview.texture = SpecialEffectsHelper.generator.screenshotTexture;
        mAnimator.SetBool("screenshot_visible", true);

        // achievements
        AchievementHandler.OnLvlComplete(level);

        // droping calculation
        InventoryScript.Lootbox lootbox = InventoryScript.Lootbox.DefaultValue();

        // A guaranteed level drop takes one of the item slots, so the random roll can then give at
        // most one item fewer.
        int dropMaxCount = Constants.ItemsMaxDropCount; ;
        int dropNow = 0;

        // lvl complete drop generation
        if (!quickFight)
        {
            // The level's fixed item is granted only with fewer than 4 lootboxes, a non-empty
            // configured drop and no "_drop_taken" key. That key is set right away, so each ship
            // level grants its item once.
            if (InventoryScript.lootboxesInventory.lootboxesList.Count < 4 &&
                !string.IsNullOrEmpty (Constants.DropAfterLvl[SpecialEffectsHelper.playerShip.Lvl - 1]) &&
                !SecPlayerPrefs.SecurePlayerPrefs.HasKey("lvl_" + (SpecialEffectsHelper.playerShip.Lvl - 1) + "_drop_taken")) {
                lootbox.garanteedItems = lootbox.garanteedItems + Constants.DropAfterLvl[SpecialEffectsHelper.playerShip.Lvl - 1] + ",";
                dropMaxCount--;
                SecPlayerPrefs.SecurePlayerPrefs.SetBool("lvl_" + (SpecialEffectsHelper.playerShip.Lvl - 1) + "_drop_taken", true);
            }
        }

        //random drop generation
        if (Random.Range (0, 101) <= Constants.ItemsDropProbability)
            dropNow = Random.Range (1, dropMaxCount + 1);

        // First-quick-fight guarantee: a fixed item replaces one random slot. If no random items
        // were rolled, dropNow goes below zero and the loop below adds nothing.
        if (!SecPlayerPrefs.SecurePlayerPrefs.HasKey("drop_guarantee_used") && quickFight && InventoryScript.lootboxesInventory.lootboxesList.Count < 4)
        {
            dropNow--;
            lootbox.garanteedItems += "classic_sniper,";
            SecPlayerPrefs.SecurePlayerPrefs.SetBool("drop_guarantee_used", true);

            SecPlayerPrefs.SecurePlayerPrefs.SetBool("quickfight_tutr_complete", true);
        }

        // Each remaining slot is a hull or a weapon, chosen by a roll from 0 to 100. Item names
        // are joined with trailing commas.
        for (; dropNow > 0; dropNow--) {
            if (Random.Range (0, 101) <= Constants.HullDropProbability) {
                lootbox.garanteedItems = lootbox.garanteedItems + InventoryScript.DropHull().name + ",";
            } else {
                lootbox.garanteedItems = lootbox.garanteedItems + InventoryScript.DropWeapon().name + ",";
            }
        }

        // calculate mana drop
        int manaToDrop = 0;
        // Mana can drop only when the ship has active abilities. The int overload of Random.Range
        // excludes its maximum, so the amount is 1 to ManaMaxDrop.
        if (SpecialEffectsHelper.playerShip.ActiveAbilites.Count > 0 && Random.Range(0, 101) <= Constants.ManaDropProbability)
        {
            manaToDrop = Random.Range(1, Constants.ManaMaxDrop + 1);
        }

        //try to drop rubies
        int rubiesToDropQuickfight = 0;
        // Quick-fight ruby prize, equal to the speed-up price of a base lootbox; it is granted
        // once, tracked by its prefs key.
        if(quickFight && !SecPlayerPrefs.SecurePlayerPrefs.HasKey("prize_rubies_for_open_box"))
        {
            rubiesToDropQuickfight = LootboxHarborChest.GetSpeedupPrice(Constants.LootboxSecToOpenBase);
            SecPlayerPrefs.SecurePlayerPrefs.SetBool("prize_rubies_for_open_box", true);
        }

        //set droped currency
        dropMenu.SetCurrencyDrop(piastreCount, rubiesToDropQuickfight, manaToDrop);

        //set droped lootbox
        if (InventoryScript.lootboxesInventory.lootboxesList.Count < 4)
        {
            // The lootbox is stored only if it has at least one item. Currency is set above
            // whether or not a lootbox is stored. The last trailing comma is removed first.
            if (lootbox.garanteedItems.Length > 0)
            {
                lootbox.garanteedItems = lootbox.garanteedItems.Remove(lootbox.garanteedItems.Length - 1);
                if (quickFight)
                    lootbox.name = LanguageManager.Instance.GetTextValue("quick_fight_prize");
                else
                {
                    lootbox.name = LanguageManager.Instance.GetTextValue("league_fight_win_lootbox");
                    // The localized league title has a "№" placeholder that is replaced by the
                    // level number.
                    lootbox.name = lootbox.name.Replace("№", "" + level);
                }

                lootbox.secToOpen = Constants.LootboxSecToOpenBase;
                // Opening time grows level−1 times, truncated at each step. Example: base 60,
                // growth 1.5 and level 3 give 60 → 90 → 135 seconds.
                for (int i = 1; i < level; i++) {
                    lootbox.secToOpen = (int) (lootbox.secToOpen * Constants.LootboxSecToOpenGrowth);
                }

                InventoryScript.lootboxesInventory.lootboxesList.Add(lootbox);
                // Records the new lootbox's list index before saving the list.
                SecPlayerPrefs.SecurePlayerPrefs.SetInt("new_lootbox_idx", InventoryScript.lootboxesInventory.lootboxesList.Count - 1);
                InventoryScript.SaveLootboxes ();

                var dropItemObj = QuickPool.ObjectsPool.Spawn("DropPreviewItem", Vector3.zero, Quaternion.identity);
                var dropItem = dropItemObj.GetComponent<DropPreviewItem>();
                dropItem.UpdateView(lootbox);
                dropMenu.AddItem(dropItem);
            }
        }

        // Set after every Show, whether or not a lootbox was added, so Proceed after Show always
        // opens the drop menu.
        dropReceived = true;

        // Sends the string "null" when the player is not logged in; only league fights post
        // results.
        string facebookAccessToken = "null";
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            facebookAccessToken = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
        }
        if (!quickFight) {
            BackendCommunicationHandler.instance.PostFightResults (
                SpecialEffectsHelper.playerShip, SpecialEffectsHelper.opponentShip.ID, 0, thisCompleteStars, facebookAccessToken);
        }

        // Removes the unfinished-fight marker, since the fight has ended with a win.
        SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("unfinished_league_fight");

        // The level is despawned only after the menu's fade-in, so it stays visible behind the
        // transition.
        Invoke ("DespawnLvl", visibilityChangeDuration);
    }

    public void CloudOnceSignChanged(bool signed)
    {
        // Unsubscribes itself first, so each subscription handles only one sign-in change.
        CloudOnce.Cloud.OnSignedInChanged -= CloudOnceSignChanged;
        if(signed)
            SecPlayerPrefs.SecurePlayerPrefs.SetBool("connected_to_game_services", true);
    }

    public void Proceed()
    {
        if (dropReceived)
        {
            dropMenu.Show(false);
        }
        else
        {
            GoToMainMenu();
        }
    }


    void Update() {
        if (!visible)
            return;

        // Progress (3 − t)/3 rises from 0 to 1 as the timer runs down. Example: t = 1.5 shows half
        // the score and half the fill.
        if (timerScoreEarned > 0) {
            timerScoreEarned -= Time.unscaledDeltaTime;
            scoreEarnedLabel.text = "" + (int)Mathf.Lerp(0, scoreEarned, (3f -timerScoreEarned)/3f);
            scorePercentFill.fillAmount = Mathf.Lerp(0, scorePercent, (3f - timerScoreEarned) / 3f);

            // The else-if chain reveals at most one star per frame. A fill that passes several
            // thresholds at once shows the next star on the following frame.
            if (scorePercentFill.fillAmount >= 0.334f && !star1Shown) {
               mAnimator.SetTrigger("star_1_visible");
               star1Shown = true;
				BaseUIMenu.sfxManager.PlayStarAppearSound();
            } else if (scorePercentFill.fillAmount >= 0.667f && !star2Shown) {
                mAnimator.SetTrigger("star_2_visible");
                star2Shown = true;
				BaseUIMenu.sfxManager.PlayStarAppearSound();
            } else if (scorePercentFill.fillAmount >= 1f && !star3Shown) {
                mAnimator.SetTrigger("star_3_visible");
                star3Shown = true;
				BaseUIMenu.sfxManager.PlayStarAppearSound();
            }

            // The integer combo climbs from 1 to maxCombo along with the same progress value.
            int currentCombo = (int)Mathf.Lerp(1, maxCombo , (3f - timerScoreEarned) / 3f);
            if ( currentCombo > lastCombo) {
                lastCombo = currentCombo;
                comboLabel.text = "X<size=210>" + lastCombo + "</size>\n" + ComboLableGameWorld.ComboWord;
                mAnimator.SetTrigger("combo_increased");
                // Each combo increase tilts the label by a random angle between −5 and 5 degrees.
                comboLabel.rectTransform.eulerAngles = new Vector3(0, 0, Random.Range(-5f, 5f));
            }                        

            // The final frame of the count guarantees a first star, hides the combo, shows the
            // menu button and stops the counter sound.
            if (timerScoreEarned <= 0) {
                //I need at least one star
                if (!star1Shown)
                {
                    mAnimator.SetTrigger("star_1_visible");
                    star1Shown = true;
                    BaseUIMenu.sfxManager.PlayStarAppearSound();
                }

                mAnimator.SetBool("combo_visible", false);
                mAnimator.SetBool("to_main_menu_btn_visible", true);
                BaseUIMenu.sfxManager.SetCounterSoundPlaying(false);

                if (!quickFight)
                    timerToFlyStarsToCounter = 0.5f;

            }
        }

        // Runs on unscaled time, so star travel still happens if time scale is below 1.
        if (timerToFlyStarsToCounter > 0)
        {
            timerToFlyStarsToCounter -= Time.unscaledDeltaTime;
            if(timerToFlyStarsToCounter <= 0)
            {
                escHandler.topPanel.TravelNextStarToCounter();
            }
        }
    }

    void SetTimerScoreEarned () {
        timerScoreEarned = 3f;
        mAnimator.SetBool("combo_visible", true);
        BaseUIMenu.sfxManager.SetCounterSoundPlaying(true);
    }

    /// <summary>
    /// Slow-motion or pause effects can leave time scale below 1. These lines restore 1, a fixed
    /// step of 0.02 and the maximum delta before the map loads.
    /// </summary>
    public void GoToMainMenu() {

        //Ressurect time in case if death
        if (Time.timeScale < 1)
        {
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Time.maximumDeltaTime = 0.03333f;
        }

        MissionsControllerScript.SaveActiveMissions();
        // Singletons are unregistered before the scene change, so the next scene can register its
        // own.
        SPStudios.Tools.Singletons.UnregisterAllSingletons();

        SecPlayerPrefs.SecurePlayerPrefs.SetString("load_lvl", "Map");
        escHandler.LoadingScreen.Show();
        // Waits two fade durations so the loading screen is fully shown before the scene switches.
        Invoke("GoToLoadingScene", escHandler.LoadingScreen.visibilityChangeDuration * 2);
    }

    void GoToLoadingScene() {
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
    }

    void DespawnLvl() {
        // Also hides the versus announcement that was left active from the fight start.
        SpecialEffectsHelper.generator.DespawnLevel();
        escHandler.versusAnnounce.gameObject.SetActive(false);
    }
}
