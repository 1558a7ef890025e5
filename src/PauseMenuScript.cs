/*
 * Runs the in-game pause menu. When shown, it picks the active mission nearest to completion and
 * lets the player claim its reward; it also offers leaving to the map or restarting. Leaving or
 * restarting costs one saved star when any remain and no quick fight is flagged, and a star-break
 * animation then plays for 2.6 s before the loading screen appears. Both paths end in Update,
 * which counts timerToLoadingStart down in unscaled time and then loads the loading scene. Show
 * must run before ClaimRewardForClosestMission because it fills activeMissions and closestMission.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SecPlayerPrefs;
using SmartLocalization;
using SPStudios.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;

public class PauseMenuScript : BaseUIMenu
{
    [SerializeField]
    private GameObject missionsWillUptSoon;
    [SerializeField]
    private UiMissionView missionView;
    [SerializeField]
    private ParticleSystem bubbles;
    [SerializeField]
    private GameObject mapButton;
    [SerializeField]
    private GameObject[] looseStarReletedObjects;

    private Dictionary<int, MissionsControllerScript.MissionData> activeMissions;
    private MissionsControllerScript.MissionData closestMission;
    /// <summary>
    /// Key of closestMission in activeMissions, passed to MissionsControllerScript when claiming.
    /// </summary>
    private int closestMissionKey;
    private int level;
    /// <summary>
    /// Seconds left of the star-break animation, counted down in unscaled time by
    /// LooseStarAnimationComplete.
    /// </summary>
    private float loseStarTimer;
    private bool leaving;
    /// <summary>
    /// Countdown to GoToLoadingScene; Update ignores it while it is zero or less.
    /// </summary>
    private float timerToLoadingStart;

    public void Awake()
    {
        level = 0;

        // Level stays 0 when no avatar level is saved, and Show then hides the map button.
        if (SecurePlayerPrefs.HasKey("current_avatar_lvl"))
        {
            level = SecurePlayerPrefs.GetInt("current_avatar_lvl");
        }

    }

    public override void Show(bool goingBack = false)
    {
        if (visible) return;

        base.Show(goingBack);

        // In a quick fight ToMainMenu and Restart take no star, so the star-loss visuals are
        // hidden.
        if (SecurePlayerPrefs.HasKey("quick_fight_flag"))
        {
            for (int i = 0; i < looseStarReletedObjects.Length; i++)
            {
                looseStarReletedObjects[i].SetActive(false);
            }
        }

        if (level == 0)
            mapButton.SetActive(false);

        activeMissions = MissionsControllerScript.GetActiveMissions();

        UpdateMissionView();

        bubbles.Play(true);
    }

    private void UpdateMissionView()
    {
        if (activeMissions.Count == 0)
        {
            missionsWillUptSoon.SetActive(true);
            missionView.gameObject.SetActive(false);

        }
        else
        {
            missionsWillUptSoon.SetActive(false);

            // The strict comparison keeps the first mission on ties, and starting at -1 lets a
            // mission with zero progress still be chosen. Example: progress 3 of 10 (0.3) and 5 of
            // 5 (1.0) picks the second, which then shows the claim button.
            float currentRatio = -1;
            for (int i = 0; i < activeMissions.Values.Count; i++)
            {
                float ratio = (float)(activeMissions.Values.ElementAt(i).progress) / (float)(activeMissions.Values.ElementAt(i).target);
                if (ratio > currentRatio)
                {
                    currentRatio = ratio;
                    closestMissionKey = activeMissions.Keys.ElementAt(i);
                    closestMission = activeMissions[closestMissionKey];
                }
            }

            missionView.gameObject.SetActive(true);
            missionView.Reset();

            missionView.icons[closestMission.icoIdx].SetActive(true);

            //Загрузить локализованный текст
            missionView.missionText.text = LanguageManager.Instance.GetTextValue(closestMission.name);

            missionView.rewardAmount.text = Constants.MissionReward + "";


            // Unfinished missions show a filled bar and "progress | target" text; finished ones
            // show only the claim button.
            if (closestMission.progress < closestMission.target)
            {
                missionView.completeProgress.SetActive(true);
                missionView.completeProgressFill.fillAmount = (float)closestMission.progress / (float)closestMission.target;
                missionView.completeProgressText.text = closestMission.progress + " | " + closestMission.target;

                missionView.claimBtn.SetActive(false);
            }
            else
            {
                missionView.claimBtn.SetActive(true);
                missionView.completeProgress.SetActive(false);
            }

        }
    }


    public override void Hide()
    {
        if (!visible)
            return;

        base.Hide();

        bubbles.Stop(true);

        SpecialEffectsHelper.playerScript.Unpause();
    }

	public void ClaimRewardForClosestMission() {
		if (closestMission.IsMissionComplete ()) {
			
			//Прибавляем награду
			if (closestMission.isPremiumCurrency) {
				int balance = 0;
				// Balances are stored as floats and truncated to int before the reward is added; a
				// missing key starts from 0.
				if (SecurePlayerPrefs.HasKey ("ruby"))
					balance = (int)SecurePlayerPrefs.GetFloat ("ruby");
				
				balance += Constants.MissionReward;

				SecurePlayerPrefs.SetFloat ("ruby", balance);
			} else {
				int balance = 0;
				if (SecurePlayerPrefs.HasKey ("money"))
					balance = (int)SecurePlayerPrefs.GetFloat ("money");

				balance += Constants.MissionReward;

				SecurePlayerPrefs.SetFloat ("money", balance);
			}
			
			// The mission is claimed and saved, then the view is rebuilt from activeMissions.
			MissionsControllerScript.ClaimMissionByKey (closestMissionKey);
			MissionsControllerScript.SaveActiveMissions ();

			AchievementHandler.OnQuestComplete();

			SecurePlayerPrefs.SetBool("mission_claim_learned", true);

			UpdateMissionView ();
		}
	}

	public void ToMainMenu()
    {
        leaving = true;

		if (SecurePlayerPrefs.HasKey("unfinished_league_fight"))
			SecurePlayerPrefs.DeleteKey("unfinished_league_fight");

        // Only this path sets the level to load; Restart leaves load_lvl as stored.
        SecurePlayerPrefs.SetString("load_lvl", "Map");

        int starsCounter = 0;

        if (SecurePlayerPrefs.HasKey("current_stars_count"))
        {
            starsCounter = SecurePlayerPrefs.GetInt("current_stars_count");
        }

        // Example: with 3 stars saved and no quick fight, 2 are stored, the top panel breaks a
        // star, and the scene loads about 2.6 s plus 1 s later. With 0 stars the loading screen
        // shows at once and the scene loads after 0.5 s.
        if (starsCounter > 0 && !SecurePlayerPrefs.HasKey("quick_fight_flag"))
        {
            starsCounter--;
            SecurePlayerPrefs.SetInt("current_stars_count", starsCounter);

            escHandler.topPanel.BreakStar();

            loseStarTimer = 2.6f;
            StartCoroutine(LooseStarAnimationComplete());

            // No countdown runs in Update until the coroutine sets it to 1 once the animation ends.
            timerToLoadingStart = 0;
        }
        else
        {
            escHandler.LoadingScreen.Show(false);

            timerToLoadingStart = 0.5f;
        }
    }

    public void Restart()
    {
        int starsCounter = 0;
        if (SecurePlayerPrefs.HasKey("current_stars_count"))
        {
            starsCounter = SecurePlayerPrefs.GetInt("current_stars_count");
        }

        if (starsCounter > 0 && !SecurePlayerPrefs.HasKey("quick_fight_flag"))
        {
            starsCounter--;
            SecurePlayerPrefs.SetInt("current_stars_count", starsCounter);

            escHandler.topPanel.BreakStar();

            loseStarTimer = 2.6f;
            StartCoroutine(LooseStarAnimationComplete());
        }
        else
        {
            // On this no-star path time scale is restored here; the star path restores it in
            // LooseStarAnimationComplete.
            if (Time.timeScale < 1)
            {
                Time.timeScale = 1;
                Time.fixedDeltaTime = 0.02f;
                Time.maximumDeltaTime = 0.03333f;
            }

            escHandler.LoadingScreen.Show(false);

            timerToLoadingStart = 0.5f;
        }
    }

    protected IEnumerator LooseStarAnimationComplete()
    {
        while (loseStarTimer > 0)
        {
            // Unscaled time keeps the countdown running while time scale is lowered.
            loseStarTimer -= Time.unscaledDeltaTime;

            yield return null;
        }

        if (Time.timeScale < 1)
        {
            // Resets time scale, a 0.02 s physics step and the frame delta cap before leaving the
            // paused state.
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Time.maximumDeltaTime = 0.03333f;
        }


        escHandler.LoadingScreen.Show(false);


        // Hands over to Update, which loads the scene one unscaled second later.
        timerToLoadingStart = 1;
    }

    private void GoToLoadingScene()
    {
        if (Time.timeScale < 1)
        {
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Time.maximumDeltaTime = 0.03333f;
        }

        MissionsControllerScript.SaveActiveMissions();

        // Singletons are unregistered only after missions are saved, right before the scene
        // changes.
        Singletons.UnregisterAllSingletons();

		SceneManager.LoadScene ("LoadingScene");
    }

    private void Update()
    {
        if (timerToLoadingStart > 0)
        {
            // Unscaled time is needed because time scale may be below 1 while this menu is in use.
            timerToLoadingStart -= Time.unscaledDeltaTime;

            if (timerToLoadingStart <= 0)
            {
                GoToLoadingScene();
            }
        }
    }
}
