/*
 * Set-selection menu that runs a guided fix tutorial while the saved key
 * "must_show_fix_tutorial_idx" exists. On a fresh show, a hand points at the first set button, and
 * the back button and the other sets are locked. When the player comes back to this menu during
 * the tutorial, every set is locked and a second hand points at back. Hiding unlocks the buttons.
 * After the transition it removes the back hand and ends the tutorial, but only if the back step
 * was reached.
 */
using SecPlayerPrefs;
using UnityEngine;
using UnityEngine.UI;

public class PaartShopSelectSetMenu : BaseUIMenu
{
	[SerializeField]
	private Button[] setsButtons;

	[SerializeField]
	private Button backButton;

	[SerializeField]
	private Animator selectClassicSetTutorHand;

	[SerializeField]
	private Animator goBackTutorHand;

	[SerializeField]
	private Text[] lvlTexts;

	[SerializeField]
	private Text[] collectionText;

	private bool inPartFixTutorial;

	private bool disableTutorAfterHide;

	public override void Show(bool goingBack = false)
	{
		base.Show(goingBack);
		if (!goingBack && SecurePlayerPrefs.HasKey("must_show_fix_tutorial_idx"))
		{
			inPartFixTutorial = true;
			selectClassicSetTutorHand.gameObject.SetActive(true);
			selectClassicSetTutorHand.SetBool("visible", true);
			backButton.interactable = false;
			// The loop starts at 1, so only the first set button stays usable.
			for (int j = 1; j < setsButtons.Length; j++)
			{
				setsButtons[j].interactable = false;
			}
		}
		else if (goingBack && inPartFixTutorial)
		{
			disableTutorAfterHide = true;
			selectClassicSetTutorHand.gameObject.SetActive(false);
			backButton.interactable = true;
			foreach (Button button in setsButtons)
			{
				button.interactable = false;
			}
			goBackTutorHand.gameObject.SetActive(true);
			goBackTutorHand.SetBool("visible", true);
		}
		else
		{
			foreach (Button button in setsButtons)
			{
				button.interactable = true;
			}
		}
	}

	public override void Hide()
	{
		if (!visible)
		{
			return;
		}
		base.Hide();
		if (inPartFixTutorial)
		{
			foreach (Button button in setsButtons)
			{
				button.interactable = true;
			}
			backButton.interactable = true;
			// The hand is removed 0.15 s before the hide transition ends.
			Invoke("DisableTutorHand", visibilityChangeDuration - 0.15f);
		}
	}

	private void DisableTutorHand()
	{
		goBackTutorHand.gameObject.SetActive(false);
		if (disableTutorAfterHide)
		{
			inPartFixTutorial = false;
			disableTutorAfterHide = false;
		}
	}
}
