/*
 * Holds the UI references for one mission entry, and Reset hides all its icons, the claim button
 * and the progress bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiMissionView : MonoBehaviour {

	public GameObject[] icons;

	public Text missionText;

	public Text rewardAmount;

	public GameObject claimBtn;

	public GameObject completeProgress;

	public Image completeProgressFill;

	public Text completeProgressText;

	public void Reset() {
		foreach (var item in icons) {
			item.SetActive(false);
		}

		claimBtn.SetActive(false);
		completeProgress.SetActive(false);
	}
}
