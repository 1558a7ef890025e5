/*
 * Runs the defeat screen. Show hides every continue button, sets the game-over title and animation
 * and calls SpecialEffectsHelper.SlowMotion(0f). For league fights it also removes one star from
 * the saved total and schedules the top panel's star-break animation after the fade-in. Update
 * counts its timers in unscaled time, so they run even when time scale is lowered. ToMainMenu and
 * RestartButtonPressed both show the loading screen and start a half-second timer. When that timer
 * expires, default time settings are restored, missions are saved, singletons are unregistered and
 * the loading scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using TMPro;
using SmartLocalization;
/// <summary>
/// Level failed script.
/// </summary>
public class LevelFailedScript : BaseUIMenu {
    [SerializeField]
    private UnityEngine.UI.Text title;
    [SerializeField]
    private UnityEngine.UI.Text CounterLabel;
    float showTime; bool counterStopped;
    PlayerScript playerScript;

    [SerializeField]
    private GameObject BtnContinue;
    [SerializeField]
    private GameObject BtnContinueCentered;
    [SerializeField]
    private GameObject BtnContinueForAds;
    [SerializeField]
    private TextMeshProUGUI[] continueForRubyLabels;
    [SerializeField]
    private TextMeshProUGUI[] continueForAdsLabels;

    private Button continueBtn;
    private Button continueCenteredBtn;

    /// <summary>
    /// Static, so it is shared across instances; Awake resets it to false each time the screen
    /// object wakes.
    /// </summary>
    public static bool adsRessurectUsed;
    float timerToCompleteShow;
    float timerToLoadingStart;
    /// <summary>
    /// Price of a continue. Awake sets it to 0 until the "used_free_ressurect" key exists, which
    /// makes the first continue free.
    /// </summary>
    int continuePrice = Constants.RessurectPrice;

    float timerToAdsRessurect = -1;
    IRewardedVideoAdListener _rewardedVideoAdListenerImplementation;

    public LevelFailedScript() {}

    public void Awake()
    {
        adsRessurectUsed = false;
        continueBtn = BtnContinue.GetComponentInChildren<Button>();
        continueCenteredBtn = BtnContinueCentered.GetComponentInChildren<Button>();
        // The button components are looked up once here, so the continue button objects must be
        // assigned before Awake runs.
        if (!SecPlayerPrefs.SecurePlayerPrefs.HasKey("used_free_ressurect"))
            continuePrice = 0;
		else
            continuePrice = Constants.RessurectPrice;
	}

    public int ContinuePrice
    {
        get { return continuePrice; }
        set { continuePrice = value; }
    }

	public void StopCounter () {
		counterStopped = true;
	}

	public void ContinueCounter () {
		counterStopped = false;
	}

    public void Show(bool goingBack = false, bool afterLifeRefill = false, bool afterLvlLeave = false)
    {
        base.Show (goingBack);

        BtnContinue.SetActive(false);
        BtnContinueCentered.SetActive(false);
        BtnContinueForAds.SetActive(false);

        title.text = LanguageManager.Instance.GetTextValue("Defeat_GameOver");

        mAnimator.SetBool("game_over", true);

		CounterLabel.gameObject.SetActive (false);

        SpecialEffectsHelper.SlowMotion(0f);

        int currentLvl = 1;
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_avatar_lvl"))
        {
            currentLvl = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
        }

        if (!SecPlayerPrefs.SecurePlayerPrefs.HasKey("quick_fight_flag"))
        {

            int thisStars = 0;
            if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_stars_count"))
            {
                thisStars = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_stars_count");
            }

            // The saved star total never drops below zero. The star-break animation is scheduled
            // only when a star was actually removed.
            if (thisStars > 0)
            {
                thisStars -= 1;
                SecPlayerPrefs.SecurePlayerPrefs.SetInt("current_stars_count", thisStars);

                // Delays the break animation until the menu's fade-in has finished.
                timerToCompleteShow = visibilityChangeDuration;
            }

            AnalyticsEventsHandler.TrackProgressionFailed("League" + currentLvl);
        }
        else
        {
            AnalyticsEventsHandler.TrackProgressionFailed("QuickFight" + currentLvl);
        }

        // Clears the unfinished-fight marker on defeat as well as on victory.
        SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("unfinished_league_fight");
    }

    void Update() {

        if (timerToCompleteShow > 0)
        {
            timerToCompleteShow -= Time.unscaledDeltaTime;
            if(timerToCompleteShow <= 0)
            {
                PlayBreakStarAnim();
            }
        }

        // Counts down in unscaled time; when the timer runs out, the scene loads.
        if (timerToLoadingStart > 0)
        {
            timerToLoadingStart -= Time.unscaledDeltaTime;
            if (timerToLoadingStart <= 0)
                GoToLoadingScene();
        }
    }

    void PlayBreakStarAnim()
    {
        escHandler.topPanel.BreakStar();
    }


    public void ToMainMenu () {
        SecPlayerPrefs.SecurePlayerPrefs.SetString("load_lvl", "Map");
        escHandler.LoadingScreen.Show();
        // Gives the loading screen half a second to appear. Only ToMainMenu sets "load_lvl" to
        // "Map", so RestartButtonPressed keeps whatever target was stored before.
        timerToLoadingStart = 0.5f;
    }

    public void RestartButtonPressed()
    {
        escHandler.LoadingScreen.Show();
        timerToLoadingStart = 0.5f;
    }

    void GoToLoadingScene()
    {
        //Ressurect time in case if death
        if (Time.timeScale < 1)
        {
            // Restores normal time settings in case the defeat left time scale below 1.
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Time.maximumDeltaTime = 0.03333f;
        }

        MissionsControllerScript.SaveActiveMissions();
        SPStudios.Tools.Singletons.UnregisterAllSingletons();
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
    }
}
