/*
 * Shows the player's stored level, defaulting to 1, with only the first captain object active and
 * a level-up sound. After showTime seconds it triggers the map's post-gameplay sequence and hides
 * itself. The reward amount is kept for ShowRewardDialog, which hides this dialog and opens the
 * reward menu with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LvlUpDialog : BaseUIMenu {

	[SerializeField]
	private Text3DImg lvlText;

	[SerializeField]
	private GameObject[] captains;

	private int rewardAmount;

	[SerializeField]
	private float showTime = 2.0f;

	public void Show (int reward, bool goingBack = false) {
		base.Show (goingBack);

		int playerLvl = 1;
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey ("current_avatar_lvl")) {
			playerLvl = SecPlayerPrefs.SecurePlayerPrefs.GetInt ("current_avatar_lvl");
		}

		lvlText.SetDigit (playerLvl);
		rewardAmount = reward;
		int captainGiftIdx = 0;

		for (int c = 0; c < captains.Length; c++) {
			captains [c].SetActive (c == captainGiftIdx);
		}

		Invoke ("ShowNextMenu", showTime);
		Invoke ("Hide", showTime);

		sfxManager.PlayLvlUpSound();
	}

	private void ShowNextMenu () {
		((EscHandlerMainMenu)escHandler).mapSceneMngr.ShowStuffAfterGameplay();
	}

	private void ShowRewardDialog () {
		Hide ();
		((EscHandlerMainMenu)escHandler).Reward.Show (0, rewardAmount);
	}

}
