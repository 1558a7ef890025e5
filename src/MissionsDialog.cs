/*
 * Shows the active daily missions in a fixed set of view slots and lets the player claim completed
 * ones or reroll the set by watching a rewarded video. Each refresh reloads missions through
 * MissionsControllerScript and fills the slots in the dictionary's enumeration order, and a claim
 * maps a view back to its mission by that same position, so slot order and dictionary order must
 * stay aligned. A one-second repeating invoke counts down to the next daily roll. While the claim
 * tutorial is flagged, the first completed mission gets a pointing hand and the back and reroll
 * buttons stay disabled until a claim is made.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using SecPlayerPrefs;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using System.Linq;
using System.Globalization;

public class MissionsDialog : BaseUIMenu, IRewardedVideoAdListener
{
    [SerializeField]
    GameObject[] allMissionViews;
    [SerializeField]
    GameObject newMissionsIcon;
    [SerializeField]
    Animator claimRewardHand;
    [SerializeField]
    Button backBtn;
    [SerializeField]
    Text toUpdateTimer;
    [SerializeField]
    Button updateMissionsBtn;
    [SerializeField]
    TMPro.TextMeshProUGUI missionsUpdatePrice;
    public Animator openMissionDialogHand;

    /// <summary>
    /// Views currently shown, in the order they were filled from activeMissions; a claim removes
    /// the matching entry here and in the dictionary, so both stay the same length.
    /// </summary>
    List<GameObject> missionViewsOnScreen;
    List<UiMissionView> missionViewScripts;
    /// <summary>
    /// Design-time local positions of every slot, captured in Awake and used to reset the slots and
    /// as slide targets when a claim closes a gap.
    /// </summary>
    List<Vector3> missionViewsPositions;
    Dictionary<int, MissionsControllerScript.MissionData> activeMissions;
    TimeSpan timeToUpdate;
    bool inClaimTutorial;
    bool tutorialHandSetToBtn;

    public void Awake()
    {
        if (SecurePlayerPrefs.HasKey("missions_updated"))
        {
            newMissionsIcon.SetActive(true);            
        }

        missionViewsPositions = new List<Vector3>();
        foreach (GameObject missionView in allMissionViews)
        {            
            missionViewsPositions.Add(missionView.GetComponent<RectTransform>().localPosition);
            missionView.SetActive(false);
        }
        missionViewsOnScreen = new List<GameObject>();
        missionViewScripts = new List<UiMissionView>();
    }


    public override void Show(bool goingBack = false)
    {
        base.Show(goingBack);
        // SaveActiveMissions sets this key only until the first claim stores
        // mission_claim_learned.
        inClaimTutorial = SecurePlayerPrefs.HasKey("show_mission_collect_reward_tutor");
        claimRewardHand.gameObject.SetActive(false);
        RefreshMissionsList();
        if (inClaimTutorial)
        {
            backBtn.interactable = false;
            updateMissionsBtn.interactable = false;
            openMissionDialogHand.SetBool("visible", false);
        }
        // Opening the dialog counts as seeing the new missions, so the flag and the icon are
        // cleared.
        if (SecurePlayerPrefs.HasKey("missions_updated"))
        {
            SecurePlayerPrefs.DeleteKey("missions_updated");
            newMissionsIcon.SetActive(false);
        }


    }

    void RefreshMissionsList()
    {
        // Stops any running countdown before a fresh one is started below, so repeat refreshes
        // never stack invokes.
        CancelInvoke("DecrementTimerToMissionUpdate");
        // A repeat refresh (after a reroll) fills the slots afresh, so claims match activeMissions.
        foreach (GameObject view in missionViewsOnScreen)
        {
            view.SetActive(false);
        }
        missionViewsOnScreen.Clear();
        missionViewScripts.Clear();
        // This may reroll the whole set when the daily period has passed, so the dictionary is
        // fetched again afterwards.
        MissionsControllerScript.LoadActiveMissions();
        activeMissions = MissionsControllerScript.GetActiveMissions();
        
        string format = "yyyy-MM-dd HH:mm";
        DateTime lastUpd = DateTime.Today;
        if (SecurePlayerPrefs.HasKey("last_missions_upd_time"))
        {
            lastUpd = DateTime.ParseExact(SecurePlayerPrefs.GetString("last_missions_upd_time"), format, CultureInfo.InvariantCulture);
        }
        // Time left until 24 hours after the last roll; with a roll at 09:00 and now 15:30 the
        // same day, 17:30 remain.
        timeToUpdate = (lastUpd.AddDays(1) - DateTime.Now);
        
        InvokeRepeating("DecrementTimerToMissionUpdate", 1, 1);
        toUpdateTimer.text = SmartLocalization.LanguageManager.Instance.GetTextValue("DailyMissions_TitleDescription") + " " + FormatTimeSpan(timeToUpdate);
        RefreshMissionUpdBtn();
        

        if (activeMissions.Count == 0)
        {
            // With no missions, the animator shows the empty state and no slot is filled.
            mAnimator.SetBool("empty_list", true); 
            return;
        }
        else
        {
            mAnimator.SetBool("empty_list", false);
        }

        int missionViewPosIdx = 0;
        foreach (MissionsControllerScript.MissionData mission in activeMissions.Values)
        {
            allMissionViews[missionViewPosIdx].SetActive(true);            
            allMissionViews[missionViewPosIdx].GetComponent<RectTransform>().localPosition = missionViewsPositions[missionViewPosIdx];
            missionViewsOnScreen.Add(allMissionViews[missionViewPosIdx]);           
            UiMissionView view = allMissionViews[missionViewPosIdx].GetComponent<UiMissionView>();
            view.Reset();
            view.icons[mission.icoIdx].SetActive(true);
            view.missionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(mission.name);
            // Every view shows Constants.MissionReward, which is also the amount
            // ClaimRewardForMission pays.
            view.rewardAmount.text = Constants.MissionReward + string.Empty;                                                          
            if (mission.progress < mission.target)
            {
                view.completeProgress.SetActive(true);
                // Cast to float so the fill is a fraction; progress 3 of target 12 gives 0.25 and
                // the text "3 | 12".
                view.completeProgressFill.fillAmount = (float)mission.progress / mission.target;
                view.completeProgressText.text = mission.progress + " | " + mission.target;
                view.claimBtn.SetActive(false);
            }
            else
            {
                view.claimBtn.SetActive(true);
                view.completeProgress.SetActive(false);
                // Nothing here clears tutorialHandSetToBtn, so the hand is attached to the first
                // completed mission's claim button only once for this component's lifetime.
                if (inClaimTutorial && !tutorialHandSetToBtn)
                {
                    claimRewardHand.gameObject.SetActive(true);
                    claimRewardHand.SetBool("visible", true);
                    claimRewardHand.GetComponent<RectTransform>().SetParent(view.claimBtn.GetComponentInParent<RectTransform>());
                    claimRewardHand.GetComponent<RectTransform>().localPosition = new Vector3(238, -93, 0);
                    tutorialHandSetToBtn = true;
                }
            }
            missionViewScripts.Add(view);    
            missionViewPosIdx++;
		}
    }

    void RefreshMissionUpdBtn()
    {
        missionsUpdatePrice.text = SmartLocalization.LanguageManager.Instance.GetTextValue("DailyMissions_Refresh") + "<sprite=\"button_icons\" index=\"2\">";
        // The reroll button appears only while a rewarded video is ready to play.
        updateMissionsBtn.gameObject.SetActive(Appodeal.isLoaded(Appodeal.REWARDED_VIDEO));
    }


    void DecrementTimerToMissionUpdate()
    {
        // Counts down locally by one second per call; at zero it wraps to 24 hours without
        // rerolling, since the reroll happens on the next load through MissionsControllerScript.
        timeToUpdate = timeToUpdate.Add(new TimeSpan(0, 0, -1));
        if (timeToUpdate.TotalSeconds <= 0)
        {
            timeToUpdate = new TimeSpan(24, 0, 0);
        }
        toUpdateTimer.text = SmartLocalization.LanguageManager.Instance.GetTextValue("DailyMissions_TitleDescription") + " " + FormatTimeSpan(timeToUpdate);
    }

    public override void Hide()
    {
        if (!visible)
            return;

        base.Hide();
        CancelInvoke("DecrementTimerToMissionUpdate");

        foreach(UiMissionView missionView in missionViewScripts)
        {
            missionView.Reset();
        }
        foreach(GameObject view in missionViewsOnScreen)
        {
            view.SetActive(false);
        }
        // Returns every slot to its captured position and hides it, undoing any slides made by
        // claims.
        for (int i = 0; i < allMissionViews.Length; i++)
        {
            allMissionViews[i].GetComponent<RectTransform>().localPosition = missionViewsPositions[i];
            allMissionViews[i].SetActive(false);
        }
        missionViewsOnScreen.Clear();
        missionViewScripts.Clear();
        mAnimator.SetBool("empty_list", false);
    }

    public void ClaimRewardForMission(string missionName)
    {     
        // Views are matched by GameObject name, and the matched position is used as the position
        // in activeMissions.
        int index = -1;
        for (int i = 0; i < missionViewsOnScreen.Count; i++)
        {
            if (missionName.Equals(missionViewsOnScreen[i].name))
            {
                index = i;
                break;
            }
        }
        if (index < 0)
            return;
        MissionsControllerScript.MissionData data = activeMissions.ElementAt(index).Value;
        if (data.IsMissionComplete() && index >= 0)
        {
            if (data.isPremiumCurrency)
            {
                // Currencies are stored as floats in secure prefs and truncated to int before the
                // reward is added.
                int ruby = 0;
                if (SecurePlayerPrefs.HasKey("ruby"))
                {
                    ruby = (int)SecurePlayerPrefs.GetFloat("ruby");
                }
                ruby += Constants.MissionReward;
                SecurePlayerPrefs.SetFloat("ruby", ruby);
            }
            else
            {                
                int money = 0;
                if (SecurePlayerPrefs.HasKey("money"))
                {
                    money = (int)SecurePlayerPrefs.GetFloat("money");
                }
                money += Constants.MissionReward;
                SecurePlayerPrefs.SetFloat("money", money);
            }
            (escHandler as EscHandlerMainMenu).topPanel.RefreshCurrency();

            missionViewsOnScreen[index].SetActive(false);
            // Each later view slides over half a second to the slot position one above it, closing
            // the gap; with three missions and the first one claimed, views 2 and 3 move to slots
            // 1 and 2.
            if (index != activeMissions.Count - 1)
            {
                for (int i = index + 1; i < activeMissions.Count; i++)
                {
                    RectTransform rect = missionViewsOnScreen[i].GetComponent<RectTransform>();
                    DOTween.To(() => rect.localPosition,
                       x => rect.localPosition = x,
                       missionViewsPositions[i - 1], 0.5f).SetEase(Ease.InOutQuad).Play();
                }
            }
            // The key is read before the removal, and the save writes the shorter set at once.
            MissionsControllerScript.ClaimMissionByKey(activeMissions.ElementAt(index).Key);
            MissionsControllerScript.SaveActiveMissions();
            missionViewsOnScreen.RemoveAt(index);
            if (activeMissions.Count == 0)
            {
                mAnimator.SetBool("empty_list", true);
            }
            AchievementHandler.OnQuestComplete();
            SecurePlayerPrefs.SetBool("mission_claim_learned", true);
            // The claim tutorial ends by going back once the claim is done: going back hides this
            // dialog and clears its lists.
            if (inClaimTutorial)
            {
                backBtn.interactable = true;
                claimRewardHand.SetBool("visible", false);
                openMissionDialogHand.gameObject.SetActive(false);
                updateMissionsBtn.interactable = true;
                SecurePlayerPrefs.DeleteKey("show_mission_collect_reward_tutor");
                escHandler.BackByStack();
                inClaimTutorial = false;
            }
                 
        }       
    }

    /// <summary>
    /// Does nothing when no rewarded video is loaded; otherwise it registers this dialog for the
    /// callbacks and pauses menu music while the video plays.
    /// </summary>
    public void UpdateMissions()
    {
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            Appodeal.setRewardedVideoCallbacks(this);
            Appodeal.show(Appodeal.REWARDED_VIDEO, "Missions_refresh");
            if (MusicControllerScript.instance != null)
            {
                MusicControllerScript.instance.PauseMenuMusic();
            }
        }
    }

    private string FormatTimeSpan(TimeSpan ts)
    {
        // Hours appear only when nonzero, and every part is padded to two digits: 1 h 5 min 9 s
        // gives "01:05:09", and 5 min 9 s gives "05:09".
        string s = string.Empty;

        if (ts.Hours > 0)
        {
            //hours
            if (ts.Hours >= 10)
            {
                s = s + ts.Hours;
            }
            else
            {
                s = s + "0" + ts.Hours;
            }
            s = s + ":";
        }

        //minutes
        if (ts.Minutes >= 10)
        {
            s = s + ts.Minutes;
        }
        else
        {
            s = s + "0" + ts.Minutes;
        }

        s = s + ":";

        //seconds
        if (ts.Seconds >= 10)
        {
            s = s + ts.Seconds;
        }
        else
        {
            s = s + "0" + ts.Seconds;
        }

        return s;
    }

    //  -== Appodeal Video Callbacks - start ==-
    public void onRewardedVideoFailedToLoad()
    {
    }
    public void onRewardedVideoShown()
    {
        updateMissionsBtn.gameObject.SetActive(false);
    }
    /// <summary>
    /// Callbacks are released first. Only a finished video rerolls the missions and refreshes the
    /// list, while every close rechecks the reroll button and resumes menu music.
    /// </summary>
    public void onRewardedVideoClosed(bool finished)
    {
        Appodeal.setRewardedVideoCallbacks(null);
        if (finished)
        {            
            MissionsControllerScript.UpdateMissions();
            RefreshMissionsList();
        }
        RefreshMissionUpdBtn();
        if (MusicControllerScript.instance != null)
        {
            MusicControllerScript.instance.PlayMenuMusic();
        }
    }
    public void onRewardedVideoLoaded(bool precache)
    {
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
    }
    //  -== Appodeal Video Callbacks - end ==-
}
