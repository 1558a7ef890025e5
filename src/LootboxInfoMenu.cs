/*
 * Shows the details of one lootbox chosen by index and lets the player start opening it or skip
 * its timer with rubies or a rewarded video. SetLootboxIdx must run before Show, which caches the
 * box in tmpBox and sets one of three animator flags: this box is opening, another box is opening,
 * or this box can be opened. A box counts as opening while its openingStartTime string is
 * non-empty, and only one box may open at a time. Both speedup paths hide this menu with the
 * static ShowOpenLootboxAfterHide flag set, so BeforeDeactivateSelf then shows the opened-lootbox
 * menu. During the open-lootbox tutorial, delayed calls move a tutorial hand and blackout cutout
 * across the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using SmartLocalization;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class LootboxInfoMenu : BaseUIMenu, IRewardedVideoAdListener {

	[SerializeField]
	private Button speedupForAdsBtn;

	[SerializeField]
	private TextMeshProUGUI timeToOpen;

	[SerializeField]
	private TextMeshProUGUI title;

	[SerializeField]
	private Animator startLootboxOpenTutorHand;

	[SerializeField]
	private Animator openForRubyTutorHand;

	[SerializeField]
	private RectTransform startOpenBtnRect;

	[SerializeField]
	private RectTransform speedupRubyBtnTransform;

	/// <summary>
	/// Index into InventoryScript.lootboxesInventory.lootboxesList, read by Show, StartOpenProcess
	/// and both speedups.
	/// </summary>
	private int lootboxIdx;

	/// <summary>
	/// Box read in Show or StartOpenProcess; SpeedupForRuby checks its opening state from here
	/// rather than rereading the list.
	/// </summary>
	private InventoryScript.Lootbox tmpBox;

	/// <summary>
	/// Set just before a speedup hides the menu, and cleared in BeforeDeactivateSelf once the
	/// opened-lootbox menu is shown.
	/// </summary>
	public static bool ShowOpenLootboxAfterHide;

	public override void Show (bool goingBack = false) {
		if (visible) {
			return;
		}

		base.Show (goingBack);

		tmpBox = InventoryScript.lootboxesInventory.lootboxesList [lootboxIdx];
		title.text = tmpBox.name;

		// An opening box with time left gets the speedup state; the ad button is usable only while
		// a rewarded video can be shown.
		if (tmpBox.openingStartTime.Length > 0 && tmpBox.secLeftToOpen > 0) {
			mAnimator.SetBool ("open_in_progress", true);
			speedupForAdsBtn.interactable = Appodeal.canShow (Appodeal.REWARDED_VIDEO);
		} else {
			// Scans every box: if any other box has a start time, this one cannot be started yet.
			bool openInProgress = false;
			for (int i = 0, cnt = InventoryScript.lootboxesInventory.lootboxesList.Count; i < cnt; i++) {
				if (InventoryScript.lootboxesInventory.lootboxesList [i].openingStartTime.Length > 0) {
					openInProgress = true;
					break;
				}
			}

			if (openInProgress) {
				mAnimator.SetBool ("other_box_is_opening", true);
			} else {
				mAnimator.SetBool ("can_open_box", true);
				// For example, a box with secToOpen 125 shows the unlock text, an icon and "2M
				// 5S".
				timeToOpen.text = LanguageManager.Instance.GetTextValue ("unlock") + " <sprite=\"button_icons\" index=5>" + FormatTimeSpan (tmpBox.secToOpen);
			}
		}

		// The tutorial hand is placed only after the show animation has had
		// visibilityChangeDuration to finish.
		if (EscHandlerMainMenu.InOpenLootboxTutorial) {
			Invoke ("ComplitelyShown", visibilityChangeDuration);
		}
	}

	private void ComplitelyShown () {
		// Checked again because the tutorial may have ended during the delay.
		if (!EscHandlerMainMenu.InOpenLootboxTutorial) {
			return;
		}

		((EscHandlerMainMenu)escHandler).harborUi.HideOpenLootboxInfoTutorHand ();
		startLootboxOpenTutorHand.gameObject.SetActive (true);
		escHandler.TutorBlackout.SetCutoutOverUiObj (startOpenBtnRect.position, 800);
		escHandler.TutorBlackout.Show ();
	}

	public void SetLootboxIdx (int idx) {
		lootboxIdx = idx;
	}

	public override void Hide () {
		if (!visible) {
			return;
		}

		base.Hide ();
		// Clearing all three flags lets the next Show, possibly for another box, start from a
		// neutral animator state.
		mAnimator.SetBool ("open_in_progress", false);
		mAnimator.SetBool ("other_box_is_opening", false);
		mAnimator.SetBool ("can_open_box", false);
		speedupForAdsBtn.interactable = true;
	}

	public void StartOpenProcess () {
		// Refuses to start while any box, this one included, already has a start time, matching
		// the single-opening rule that Show applies.
		for (int i = 0, cnt = InventoryScript.lootboxesInventory.lootboxesList.Count; i < cnt; i++) {
			if (InventoryScript.lootboxesInventory.lootboxesList [i].openingStartTime.Length > 0) {
				return;
			}
		}

		tmpBox = InventoryScript.lootboxesInventory.lootboxesList [lootboxIdx];
		// The start time is stored as the string form of DateTime.ToBinary, and the countdown
		// begins at the full secToOpen.
		tmpBox.openingStartTime = DateTime.Now.ToBinary ().ToString ();
		tmpBox.secLeftToOpen = tmpBox.secToOpen;
		// Written back into the list before SaveLootboxes so that the saved inventory and the
		// refreshed harbor view both hold the new start time.
		InventoryScript.lootboxesInventory.lootboxesList [lootboxIdx] = tmpBox;
		InventoryScript.SaveLootboxes ();

		((EscHandlerMainMenu)escHandler).harborUi.RefreshLootboxes (false);

		mAnimator.SetBool ("open_in_progress", true);
		mAnimator.SetBool ("can_open_box", false);
		// Ads are withheld during the tutorial so the player is steered to the ruby button.
		speedupForAdsBtn.interactable = Appodeal.canShow (Appodeal.REWARDED_VIDEO) && !EscHandlerMainMenu.InOpenLootboxTutorial;

		if (EscHandlerMainMenu.InOpenLootboxTutorial) {
			// After 0.33 s the hand moves to the ruby button; the blackout is hidden now and shown
			// again over that button.
			Invoke ("ShowSpeedupTutorHand", 0.33f);
			escHandler.TutorBlackout.Hide ();
		}
	}

	private void ShowSpeedupTutorHand () {
		if (!EscHandlerMainMenu.InOpenLootboxTutorial) {
			return;
		}

		startLootboxOpenTutorHand.SetBool ("visible", false);
		openForRubyTutorHand.gameObject.SetActive (true);
		escHandler.TutorBlackout.SetCutoutOverUiObj (speedupRubyBtnTransform.position, 650);
		escHandler.TutorBlackout.Show ();
	}

	public void SpeedupForRuby () {
		// Does nothing unless the cached box is opening with seconds left.
		if (tmpBox.openingStartTime.Length <= 0 || tmpBox.secLeftToOpen <= 0) {
			return;
		}

		// The price comes from the list entry's remaining seconds; rubies are stored as a float
		// and truncated, and a missing key counts as zero.
		int neededRuby = LootboxHarborChest.GetSpeedupPrice (InventoryScript.lootboxesInventory.lootboxesList[lootboxIdx].secLeftToOpen);
		int playerRuby = 0;
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey ("ruby")) {
			playerRuby = (int)SecPlayerPrefs.SecurePlayerPrefs.GetFloat("ruby");
		}

		if (neededRuby > playerRuby) {
			// When the player is short of rubies, nothing is deducted and the not-enough-currency
			// dialog opens instead.
			escHandler.NotEnoughCurrency.Show ("speedup_open_lootbox", true);
			return;
		}

		playerRuby -= neededRuby;
		AnalyticsEventsHandler.TrackCurrencySpent ("Ruby", neededRuby, "SpeedupTimer", "Speedup open lootbox " + InventoryScript.lootboxesInventory.lootboxesList[lootboxIdx].secLeftToOpen + "s");
		SecPlayerPrefs.SecurePlayerPrefs.SetFloat ("ruby", playerRuby);

		escHandler.topPanel.RefreshCurrency ();

		if (EscHandlerMainMenu.InOpenLootboxTutorial) {
			openForRubyTutorHand.SetBool ("visible", false);
			escHandler.TutorBlackout.Hide ();
		}

		((EscHandlerMainMenu)escHandler).TapOnOpenedLootboxMenu.SetLootboxIdx (lootboxIdx, EscHandlerMainMenu.InOpenLootboxTutorial);
		// Hide only starts the hide transition; the opened-lootbox menu appears from
		// BeforeDeactivateSelf once this menu deactivates.
		ShowOpenLootboxAfterHide = true;
		Hide ();
		escHandler.RemoveTopElementFromStack ();
	}

	public void SpeedupForAds () {
		if (!Appodeal.canShow (Appodeal.REWARDED_VIDEO)) {
			return;
		}

		// Registers this menu for the ad callbacks, which onRewardedVideoClosed unregisters.
		Appodeal.setRewardedVideoCallbacks(this);
		MusicControllerScript.instance.PauseMenuMusic ();
		// Stays disabled until the video closes, so the ad cannot be requested twice.
		speedupForAdsBtn.interactable = false;
		Appodeal.show (Appodeal.REWARDED_VIDEO, "speedup_upgrade");
	}

	public void onRewardedVideoFailedToLoad() {}
	public void onRewardedVideoShown() {}
	public void onRewardedVideoClosed(bool finished) {
		Appodeal.setRewardedVideoCallbacks (null);
		MusicControllerScript.instance.PlayMenuMusic ();

		// An ad closed early grants nothing and only re-enables the button if another video is
		// available.
		if (!finished) {
			speedupForAdsBtn.interactable = Appodeal.canShow (Appodeal.REWARDED_VIDEO);
			return;
		}

		((EscHandlerMainMenu)escHandler).TapOnOpenedLootboxMenu.SetLootboxIdx (lootboxIdx, false);
		// A finished ad skips the timer just like a ruby speedup, but always without the tutorial
		// flag.
		ShowOpenLootboxAfterHide = true;
		Hide ();
		escHandler.RemoveTopElementFromStack ();
	}

	/// <summary>
	/// Hours are shown without seconds, and seconds only when under an hour: 3725 gives "1H 2M ",
	/// 125 gives "2M 5S". Whole days count as hours: 90000 gives "25H ".
	/// </summary>
	private string FormatTimeSpan (int seconds) {
		TimeSpan t = new TimeSpan(0, 0, 0, seconds);
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		// Further examples: 3600 gives "1H ", because zero minutes are skipped, and 0 gives "0S".
		if (t.TotalHours >= 1) {
			sb.Append ((int)t.TotalHours + "H ");
		}
		if (t.Minutes > 0) {
			sb.Append (t.Minutes + "M ");
		}
		if (t.TotalHours < 1) {
			sb.Append (t.Seconds + "S");
		}

		return sb.ToString ();
	}

	public void onRewardedVideoLoaded(bool precache) { }
	public void onRewardedVideoFinished(double amount, string name) { }

	protected override void BeforeDeactivateSelf () {
		startLootboxOpenTutorHand.gameObject.SetActive (false);
		openForRubyTutorHand.gameObject.SetActive (false);

		// The tutorial hands are switched off on every deactivation; the follow-up menu opens only
		// when a speedup set the flag.
		if (!ShowOpenLootboxAfterHide) {
			return;
		}
		ShowOpenLootboxAfterHide = false;
		((EscHandlerMainMenu)escHandler).TapOnOpenedLootboxMenu.Show (false);
	}

}
