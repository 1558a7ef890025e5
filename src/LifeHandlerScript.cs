/*
 * Tracks a pool of five lives that regains one life every 40 minutes. It keeps the count and the
 * start time of the running countdown in secure prefs, so regeneration continues while the app is
 * closed. Awake rebuilds the count from elapsed wall-clock time, and Update ticks a one-second
 * countdown in which DecreaseRegenTimer awards each life. LooseLife, ruby purchases and rewarded
 * videos also change the count, and every change is pushed through RestBotteleIntarface to the
 * bottle views and the refill dialog. A flag written when the app is paused during an unfinished
 * level is used up in the next non-gameplay scene as a lost life.
 */
using System;
using System.Collections.Generic;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;
using TMPro;
using SmartLocalization;
using SecPlayerPrefs;
using SPStudios.Tools;
using UnityEngine.UI;

public class LifeHandlerScript: MonoBehaviour, IRewardedVideoAdListener
{

	[SerializeField] UILifeBottelsScript[] uiElementsToUpdate;
	[SerializeField] EscHandler escHandler;
	[SerializeField] LifeRefillDialog lifeRefillDialog;

	[SerializeField] TextMeshProUGUI[] lifeRefillPriceTexts;

	[SerializeField] bool isGameplay;

	/// <summary>
	/// Remaining time in the current 40-minute countdown; a value at or below zero means no
	/// countdown is running.
	/// </summary>
	TimeSpan spanToNextLifeRegen;
	int lifeCount;
    /// <summary>
    /// Each gameplay Awake sets this to false, and while it is false, pausing the gameplay scene
    /// marks the level as abandoned.
    /// </summary>
    public static bool lvlComplete;
    /// <summary>
    /// Seconds left until the next countdown tick; -1 means ticking has stopped, which is the state
    /// while lives are full.
    /// </summary>
    float secondTimer=-1f;

	List<string> inviteFilter;

	public int LifeCount {
		get {
			return lifeCount;
		}
	}

	void Awake(){
		lifeCount = 5;
		if (SecurePlayerPrefs.HasKey("life_count")) {
			lifeCount = SecurePlayerPrefs.GetInt("life_count");
		}

		DateTime lastRegenStartTime = DateTime.Now;
		if (SecurePlayerPrefs.HasKey("life_regeneration_start_time")) {
			lastRegenStartTime = DateTime.FromBinary(Convert.ToInt64(SecurePlayerPrefs.GetString("life_regeneration_start_time")));
		}

		// Example: with 3 lives and 100 minutes since the stored start, 100/40 truncates to 2
		// lives, the count becomes 5 and the start-time key is deleted.
		TimeSpan ts = DateTime.Now - lastRegenStartTime;
		double minutesPassed = (ts.TotalMinutes);

		int lifesToRefill = (int)(minutesPassed / 40f);
		if (lifesToRefill > 0) {
			// No more lives than are missing.
			if (lifesToRefill > (5 - (lifeCount))) {
				lifesToRefill = 5 - (lifeCount);
			}
		}
		lifeCount+=lifesToRefill;

		// Moving the start forward by whole 40-minute periods keeps the part of a period already
		// elapsed, so that time counts toward the next life.
		lastRegenStartTime = lastRegenStartTime.AddMinutes(lifesToRefill*40);
		ts = DateTime.Now - lastRegenStartTime;

		if (lifeCount >= 5) {
			lifeCount = 5;
			SecurePlayerPrefs.DeleteKey("life_regeneration_start_time");
		} else {
			SecurePlayerPrefs.SetString("life_regeneration_start_time",lastRegenStartTime.ToBinary().ToString());
		}

		SecurePlayerPrefs.SetInt("life_count",lifeCount);

		// The countdown starts at 40 minutes minus the time since the advanced start; after 50
		// minutes it begins at 30:00.
		if (lifeCount < 5) {
			spanToNextLifeRegen = new TimeSpan(0, 40, 0);
			if (ts.TotalMinutes > 0) {
				spanToNextLifeRegen = spanToNextLifeRegen.Add(new TimeSpan(0, 0, (int)-ts.TotalSeconds));
			}

			secondTimer = 1f;
		}

		RestBotteleIntarface();

		inviteFilter = new List<string>();

		foreach (TextMeshProUGUI ltp in lifeRefillPriceTexts) {
			ltp.text = LanguageManager.Instance.GetTextValue("Life_Refill") + " " + Constants.LifeRefillPrice + "<sprite=\"button_icons\" index=\"1\">";
		}

		if (isGameplay) {
			lvlComplete = false;
		} else {
			// A level abandoned by pausing the app costs its life here, once, when a non-gameplay
			// scene loads.
			if (SecurePlayerPrefs.HasKey("user_left_lvl")) {
				LooseLife();
				SecurePlayerPrefs.DeleteKey("user_left_lvl");
			}
		}

	}

	public void Update() {
		if (secondTimer > 0) {
			// Unscaled time keeps the countdown running while the game's time scale is paused or
			// slowed.
			secondTimer -= Time.unscaledDeltaTime;
			if (secondTimer <= 0) {
				DecreaseRegenTimer();
				secondTimer = 1;
			}
		}
	}

	void DecreaseRegenTimer() {
		if (spanToNextLifeRegen.TotalSeconds <= 0) {
			
			return;
		}

		spanToNextLifeRegen = spanToNextLifeRegen.Add(new TimeSpan(0, 0, -1));

		foreach (UILifeBottelsScript uilbs in uiElementsToUpdate) {
			uilbs.UpdateTimer(FormatTimeSpan(spanToNextLifeRegen));
		}

		if (spanToNextLifeRegen.TotalSeconds <= 0) {
			lifeCount++;
			SecurePlayerPrefs.SetInt("life_count",lifeCount);

			// A fresh start time and a 40:00 span begin the next period; reaching five lives stops
			// ticking and removes the key, so Awake does not replay the countdown.
			if (lifeCount < 5) {
				SecurePlayerPrefs.SetString("life_regeneration_start_time",DateTime.Now.ToBinary().ToString());
				spanToNextLifeRegen = new TimeSpan(0, 40, 0);

				foreach (UILifeBottelsScript uilbs in uiElementsToUpdate) {
					uilbs.UpdateTimer(FormatTimeSpan(spanToNextLifeRegen));
				}
			} else {
				secondTimer = -1f;
				SecurePlayerPrefs.DeleteKey("life_regeneration_start_time");
			}


			RestBotteleIntarface();
		}
	}

	public void LooseLife() {
		// At zero lives nothing changes and no countdown starts.
		if (lifeCount == 0) {
			return;
		}

		lifeCount--;

		SecurePlayerPrefs.SetInt("life_count",lifeCount);
		// A countdown that is already running keeps its start time and remaining span, so losing
		// another life does not restart it.
		if (!SecurePlayerPrefs.HasKey("life_regeneration_start_time")) {
			SecurePlayerPrefs.SetString("life_regeneration_start_time", DateTime.Now.ToBinary().ToString());
		}
		if (spanToNextLifeRegen.TotalSeconds <= 0) {
			spanToNextLifeRegen = new TimeSpan(0, 40, 0);
		}

		// True tells the bottle views that this update follows a loss.
		RestBotteleIntarface(true);

		if (secondTimer < 0) {
			secondTimer = 1f;
		}
	}

	/// <summary>
	/// Formats as mm:ss with zero padding, using the Minutes and Seconds components, so 65 seconds
	/// gives "01:05" and 40 minutes gives "40:00"; hours are not shown.
	/// </summary>
	string FormatTimeSpan(TimeSpan ts) {
		string outStr= string.Empty;
		if (ts.Minutes >= 10) {
			outStr += ts.Minutes;
		} else {
			outStr +=  ("0"+ts.Minutes);
		}
		outStr += ":";
		if (ts.Seconds >= 10) {
			outStr += ts.Seconds;
		} else {
			outStr +=  ("0"+ts.Seconds);
		}

		return outStr;
	}

	public void RefillLifeForAds(){
		if (lifeCount == 5) {
			return;
		}
        // Nothing happens unless a rewarded video is already loaded; registering this object
        // routes the close callback to onRewardedVideoClosed, which grants the life.
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
			MusicControllerScript.instance.PauseMenuMusic();
            Appodeal.setRewardedVideoCallbacks(this);
            Appodeal.show(Appodeal.REWARDED_VIDEO, "Life_add");
        }
	}

	public void RefillLifeForFb() {
		
	}

	void RefillOneLife() {
		lifeCount ++;

		SecurePlayerPrefs.SetInt("life_count",lifeCount);
		if (lifeCount == 5) {
			secondTimer = -1f;
			SecurePlayerPrefs.DeleteKey("life_regeneration_start_time");
		}
		RestBotteleIntarface();
	}

	public void RefillAllLives(){
		int currentCurrency = 0;

		if (SecurePlayerPrefs.HasKey ("ruby")) {
			// The ruby balance is stored as a float and truncated to whole rubies before the price
			// check.
			currentCurrency = (int)SecurePlayerPrefs.GetFloat ("ruby");
		}
		if (currentCurrency >= Constants.LifeRefillPrice && lifeCount < 5) {
			currentCurrency-=Constants.LifeRefillPrice;
			SecurePlayerPrefs.SetFloat("ruby",currentCurrency);
			escHandler.topPanel.RefreshCurrency();

			AppsflyerSetup.TrackCustomEvent("Refill_All_Lives", string.Empty);
			AppsflyerSetup.TrackCustomEvent("Ruby_Spent", "ruby_spent_" + Constants.LifeRefillPrice.ToString());

			lifeCount = 5;
			SecurePlayerPrefs.SetInt("life_count",lifeCount);
			secondTimer = -1f;
			SecurePlayerPrefs.DeleteKey("life_regeneration_start_time");
			RestBotteleIntarface();
			// Sound errors are swallowed so that an exception from the sound manager does not
			// escape after the purchase has been saved.
			try {
				Singletons.Get<SfxManager>().PlayPurchaseRubySound();
			} catch (Exception) {}
		} else {
			try {
				Singletons.Get<SfxManager>().PlayButtonClick();
			} catch (Exception) {}
			// Reached both when rubies are short and when lives are already full.
			escHandler.NotEnoughCurrency.Show("life_refill", true);
		}

	}

	/// <summary>
	/// The dialog refresh is skipped when no dialog is assigned, and the dialog itself ignores the
	/// refresh while it is hidden.
	/// </summary>
	public void RestBotteleIntarface(bool afterLifeLoose = false) {
		foreach (UILifeBottelsScript uilbs in uiElementsToUpdate) {
			uilbs.ResetView(lifeCount,afterLifeLoose);
		}
		if (lifeRefillDialog != null) {
			lifeRefillDialog.UpdateMenuViews();
		}
	}

	#region IRewardedVideoAdListener implementation
	public void onRewardedVideoFailedToLoad () {
	}
	public void onRewardedVideoShown () {
	}
	public void onRewardedVideoClosed (bool finished) {
		// The listener is removed before the life is granted, and menu music resumes whether or
		// not the video was watched to the end.
		Appodeal.setRewardedVideoCallbacks(null);
		if (finished)
		{
			RefillOneLife();
		}
		MusicControllerScript.instance.PlayMenuMusic();
	}

	#endregion

	void OnApplicationPause(bool pauseStatus) {
		if (isGameplay) {
			// Resuming, or pausing after the level is complete, clears the flag, so the flag
			// survives only when the app is not resumed in this scene.
			if (pauseStatus && !lvlComplete) {
				SecurePlayerPrefs.SetBool("user_left_lvl", true);
			} else {
				SecurePlayerPrefs.DeleteKey("user_left_lvl");
			}
		}
	}

	#region IRewardedVideoAdListener implementation

	public void onRewardedVideoLoaded (bool precache)
	{
		
	}

	public void onRewardedVideoFinished (double amount, string name)
	{
		
	}

	#endregion
}
