/*
 * Menu that offers life refills by rewarded video or by rubies; its buttons, animator flag, timer
 * objects and count label mirror the linked LifeHandlerScript.
 */
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class LifeRefillDialog : BaseUIMenu {

	[SerializeField]
	Button refilForForAds;

	[SerializeField]
	Button refilForForFb;

	[SerializeField]
	Button refillAllButton;

	[SerializeField]
	LifeHandlerScript lifeHandler;

	[SerializeField] GameObject newLifeInText;
	[SerializeField] GameObject timerToNewLife;
	[SerializeField] Text lifeCount;

	public override void Show (bool goingBack = false)
	{
		base.Show (goingBack);

		UpdateMenuViews ();

       
    }

	public void UpdateMenuViews() {
		// Skipped while hidden; Show calls it again, so the view is current when the menu opens.
		if (!visible) {
			return;
		}
		// The ad option needs both a missing life and a loaded video, while refill-all needs only
		// a missing life.
		bool adsAvailable = Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
		refilForForAds.interactable = lifeHandler.LifeCount != 5 && adsAvailable;
		mAnimator.SetBool ("ads_refill_enabled",lifeHandler.LifeCount != 5 && adsAvailable);
		refillAllButton.interactable = lifeHandler.LifeCount != 5;

		newLifeInText.SetActive (lifeHandler.LifeCount != 5);
		timerToNewLife.SetActive (lifeHandler.LifeCount != 5);
		lifeCount.text = lifeHandler.LifeCount+"";
	}

	public override void Hide ()
	{
		if (!visible) {
			return;
		}
		base.Hide ();
		// Buttons are left interactable after hiding, and the next Show sets them again.
		refilForForAds.interactable = true;
		refillAllButton.interactable = true;


	}
}
