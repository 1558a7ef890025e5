/*
 * Drives one harbor chest slot. Reset binds the slot to a lootbox index, and while that box is
 * opening, a once-per-second countdown writes the remaining seconds back to the shared inventory.
 * Each tick also refreshes the chest and info-menu texts with the time left and the speed-up
 * price. When the countdown reaches zero, the opened-lootbox menu appears, after first going back
 * from the info menu if that menu is showing. Tutorial state freezes the countdown, and on resume
 * after an app pause, the elapsed wall-clock time is subtracted.
 */
using System;
using System.Text;
using UnityEngine;
using TMPro;
using SmartLocalization;
using SecPlayerPrefs;

public class LootboxHarborChest : MonoBehaviour {

	public TextMeshProUGUI timeText;
	public TextMeshProUGUI openPrice;

	Animator mAnimator;

	bool inited;

	InventoryScript.Lootbox tmpBox;

	/// <summary>
	/// Shared by every chest; each Init replaces the builder, and FormatTimeSpan clears it before
	/// each use.
	/// </summary>
	static TimeSpan ts;
	static StringBuilder stringBuilder;

	public static EscHandlerMainMenu escHandler;

	SpriteButton spriteBtn;

    [SerializeField] TextMeshProUGUI lootboxMenuInfoTimer;
    [SerializeField] TextMeshProUGUI lootboxMenuInfoSpeedupPrice;
    [SerializeField] TextMeshProUGUI lootboxMenuInfoSpeedupAds;

	int lootboxIdx = -1;

	void Init() {
		if (inited) {
			return;
		}

		mAnimator = GetComponent<Animator>();

		stringBuilder = new StringBuilder();

		spriteBtn = GetComponentInChildren<SpriteButton>();

		inited = true;
	}

	public void SetVisiblility(bool v){
		Init();

		// Showing a chest before the open-box tutorial is done puts the menu into that tutorial,
		// once the first quick-fight win has paid the rubies that it spends.
		if (v && !SecurePlayerPrefs.HasKey("open_box_tutor_complete") && SecurePlayerPrefs.HasKey("prize_rubies_for_open_box")) {
			EscHandlerMainMenu.InOpenLootboxTutorial = true;
		}

		// Boxes listed as new play the presenting animation instead of the plain visible state.
		if (v && HarborUIScript.newLootboxesIdxes.Contains(lootboxIdx)) {
			mAnimator.SetBool("presenting", true);
		} else {
			mAnimator.SetBool("visible", v);
		}

		if (!v) {
			spriteBtn.SetEnabled(false);
			mAnimator.SetBool("panel_visible", false);
			
			mAnimator.SetBool("presenting", false);
		}
	}

	public void Reset(int idx) {
		Init();

		lootboxIdx = idx;

		// Cancelling first ensures that a chest bound again never runs two tick loops.
		CancelInvoke("DecreaseLootboxTimer");
		tmpBox = InventoryScript.lootboxesInventory.lootboxesList[lootboxIdx];
		if (tmpBox.openingStartTime.Length > 0 && tmpBox.secLeftToOpen > 0) {
			mAnimator.SetBool("panel_visible", true);
			// In the open-box tutorial the texts are written once and no ticking starts, so the
			// timer stays frozen.
			if (EscHandlerMainMenu.InOpenLootboxTutorial) {
				timeText.text = "<sprite=\"button_icons\" index=5>" + FormatTimeSpan(tmpBox.secLeftToOpen);
				openPrice.text = "<sprite=\"button_icons\" index=1>" + GetSpeedupPrice(tmpBox.secLeftToOpen);
                lootboxMenuInfoTimer.text = timeText.text;
                lootboxMenuInfoSpeedupPrice.text = LanguageManager.Instance.GetTextValue("open_now") + " " + openPrice.text;
                lootboxMenuInfoSpeedupAds.text = LanguageManager.Instance.GetTextValue("open_now")  +" <sprite=\"button_icons\" index=2>";
            } else {
            	InvokeRepeating("DecreaseLootboxTimer", 0, 1);
			}

			spriteBtn.SetEnabled(true);
		} else {
			mAnimator.SetBool("panel_visible", false);

			// When this chest has no box opening, its button is enabled only if no box in the
			// inventory has an opening start time.
			for (int i = 0; i < InventoryScript.lootboxesInventory.lootboxesList.Count; i++) {
				if (InventoryScript.lootboxesInventory.lootboxesList[i].openingStartTime.Length > 0) {
					spriteBtn.SetEnabled(false);
					return;
				}
			}
			spriteBtn.SetEnabled(true);
		}
	}

	public void OpenDetailsMenu() {
		// Ignored during the setup-item tutorial; in the open-box tutorial, opening the details
		// also hides the tutorial blackout.
		if (EscHandlerMainMenu.InSetupItemTutorial) {
			return;
		}
		escHandler.lootboxInfoMenu.SetLootboxIdx(lootboxIdx);
		escHandler.lootboxInfoMenu.Show(false);
		if (EscHandlerMainMenu.InOpenLootboxTutorial) {
			escHandler.TutorBlackout.Hide();
		}
	}

	void DecreaseLootboxTimer() {
		// Ticking stops if the inventory list has shrunk below this index.
		if (InventoryScript.lootboxesInventory.lootboxesList.Count <= lootboxIdx) {
			CancelInvoke("DecreaseLootboxTimer");
			return;
		}

		tmpBox = InventoryScript.lootboxesInventory.lootboxesList[lootboxIdx];
		// The last second is held while required content is not yet shown, during the setup-item
		// tutorial, or while the not-enough-currency screen is up, which delays the open menu
		// until none of these applies.
		if (tmpBox.secLeftToOpen == 1) {
			if (!EscHandlerMainMenu.RequiredStuffShown || EscHandlerMainMenu.InSetupItemTutorial || escHandler.GetCurrentVisibleScreenId().Equals("not_enough_currency")) {
				return;
			}
		}
		if (EscHandlerMainMenu.InOpenLootboxTutorial) {
			return;
		}
		tmpBox.secLeftToOpen--;
		// Writing tmpBox back to its list slot keeps the inventory as the source of the remaining
		// time.
		InventoryScript.lootboxesInventory.lootboxesList[lootboxIdx] = tmpBox;

		timeText.text = "<sprite=\"button_icons\" index=5>" + FormatTimeSpan(tmpBox.secLeftToOpen);
		openPrice.text = "<sprite=\"button_icons\" index=1>" + GetSpeedupPrice(tmpBox.secLeftToOpen);

        lootboxMenuInfoTimer.text = timeText.text;
        lootboxMenuInfoSpeedupPrice.text = LanguageManager.Instance.GetTextValue("open_now") + " " + openPrice.text;
        lootboxMenuInfoSpeedupAds.text = LanguageManager.Instance.GetTextValue("open_now")  +" <sprite=\"button_icons\" index=2>";

        if (tmpBox.secLeftToOpen == 0) {
			CancelInvoke("DecreaseLootboxTimer");

			escHandler.TapOnOpenedLootboxMenu.SetLootboxIdx(lootboxIdx, false);

			// If the info menu is on top, the open menu waits until that menu hides.
			if (escHandler.GetCurrentVisibleScreenId().Equals("lootbox_info")) {
				LootboxInfoMenu.ShowOpenLootboxAfterHide = true;
				escHandler.BackByStack();
			} else {
				escHandler.TapOnOpenedLootboxMenu.Show(false);
			}

			// An index of -1 makes OnApplicationPause ignore this chest.
			lootboxIdx = -1;
		}
	}

	string FormatTimeSpan(int seconds) {
		ts = TimeSpan.FromSeconds(seconds);
		stringBuilder.Length = 0;
		stringBuilder.Capacity = 0;

		if (ts.TotalHours >= 1) {
			stringBuilder.Append((int)ts.TotalHours + "H ");
		}
		// For 125 seconds this gives "2M 5S"; under a minute only seconds appear, as in "45S".
		if (ts.Minutes > 0) {
			stringBuilder.Append(ts.Minutes + "M ");
		}
		// Seconds are shown only under an hour; 3725 seconds gives "1H 2M ", and days count as
		// hours, so 90000 gives "25H ".
		if (ts.TotalHours < 1) {
			stringBuilder.Append(ts.Seconds + "S");
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Piecewise linear price: minimum up to a minute, then ramps to the hour, day and week prices.
	/// </summary>
	public static int GetSpeedupPrice(int seconds) {
		if (seconds <= 60) {
			return Constants.MinSpeedUpBoxOpenPrice;
		}
		if (seconds <= 3600) {
			// Each band interpolates from its start price to its end price; at 1830 seconds,
			// halfway through the first band, the result is the rounded mean of the minimum and
			// hour prices, and at 3600 seconds it is exactly the hour price.
			return Mathf.RoundToInt( (Constants.HourSpeedUpBoxOpenPrice - Constants.MinSpeedUpBoxOpenPrice) / 3540f * (seconds-60) + Constants.MinSpeedUpBoxOpenPrice);
		}
		if (seconds <= 86400) {
			return Mathf.RoundToInt((Constants.DaySpeedUpBoxOpenPrice - Constants.HourSpeedUpBoxOpenPrice) / 82800f * (seconds-3600) + Constants.HourSpeedUpBoxOpenPrice);
		}
		// Past 604800 seconds, the week slope keeps rising without a cap.
		return Mathf.RoundToInt((Constants.WeekSpeedUpBoxOpenPrice - Constants.DaySpeedUpBoxOpenPrice) / 518400f * (seconds-86400) + Constants.DaySpeedUpBoxOpenPrice);
	}

	/// <summary>
	/// Wall-clock time of the last pause, used to subtract the time spent in the background.
	/// </summary>
	DateTime pauseDateTime;
	void OnApplicationPause(bool pause) {
		// Only a chest bound to an opening box with time left reacts, judged from the cached
		// tmpBox.
		if (lootboxIdx < 0 || tmpBox.openingStartTime.Length <= 0 || tmpBox.secLeftToOpen <= 0) {
			return;
		}
		if (pause) {
			pauseDateTime = DateTime.Now;
			CancelInvoke("DecreaseLootboxTimer");
			return;
		}
		int passedTime = (int)(DateTime.Now - pauseDateTime).TotalSeconds;
		tmpBox = InventoryScript.lootboxesInventory.lootboxesList[lootboxIdx];

		tmpBox.secLeftToOpen -= passedTime;
		// Flooring at 1 leaves the final tick, with its hold conditions and the open menu, to
		// DecreaseLootboxTimer; 100 seconds left with 300 seconds paused gives 1.
		if (tmpBox.secLeftToOpen < 1) {
			tmpBox.secLeftToOpen = 1;
		}

		InventoryScript.lootboxesInventory.lootboxesList[lootboxIdx] = tmpBox;

		InvokeRepeating("DecreaseLootboxTimer", 0, 1);
	}

	void PlayPresentationSound() {
		SPStudios.Tools.Singletons.Get<SfxManager>().PlayLootboxPresentationSound();
	}

}
