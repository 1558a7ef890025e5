/*
 * Rate-prompt menu. Each button records the player's choice under the "dont_remind_rate" flag and
 * logs an analytics event. Hiding the menu hands control back to the map scene.
 */
using UnityEngine;

using UnityEngine.UI;

public class RateDialogScript : BaseUIMenu {
	public override void Show (bool goingBack = false) {
		base.Show(goingBack);
		AnalyticsEventsHandler.DesignEvent ("Rate:Rate_Screen_Open");
	}
		
	/// <summary>
	/// Ignored when already hidden; otherwise the map scene shows its post-gameplay elements.
	/// </summary>
	public override void Hide() {
		if(!visible)
			return;
		base.Hide();
		((EscHandlerMainMenu)escHandler).mapSceneMngr.ShowStuffAfterGameplay();
	}

	public void DontRateDontRemember()
	{
		SecPlayerPrefs.SecurePlayerPrefs.SetInt ("dont_remind_rate", 1);
		AnalyticsEventsHandler.DesignEvent ("Rate:Dont_Remind_Rate");
	}

	/// <summary>
	/// Sets the same no-remind flag as declining, then opens the store page only on Android or iOS.
	/// </summary>
	public void RateGame()
	{
		SecPlayerPrefs.SecurePlayerPrefs.SetInt ("dont_remind_rate", 1);
		if (Application.platform == RuntimePlatform.Android) {
			Application.OpenURL ("market://details?id=com.quadenor.poma");
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Application.OpenURL ("https://itunes.apple.com/app/");
		}
		AnalyticsEventsHandler.DesignEvent ("Rate:Rate");
	}

	/// <summary>
	/// Only logs the dismissal; the no-remind flag stays unset.
	/// </summary>
	public void Dissmissed()
	{
		AnalyticsEventsHandler.DesignEvent ("Rate:Rate_Dismiss");
	}
}
