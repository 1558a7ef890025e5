/*
 * Runs the quick-fight screen: it shows the player's ship beside a backend-loaded opponent and
 * starts the battle scene when Fight is pressed. Show places both containers at the screen edges
 * and starts the opponent load if none has been started, then UpdateView runs after the fade and
 * chooses between the loading, error and content states. The load-complete event calls UpdateView
 * again. A finished rewarded ad asks for a new opponent and sets shouldStartRullete, so the next
 * UpdateView plays a five-second roulette of generated ships before the real opponent is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using TMPro;

public class QuickFightMenuScript : BaseUIMenu, IRewardedVideoAdListener {
	[SerializeField]
	private TextMeshProUGUI opponentNicknameText;
	[SerializeField]
	private Text opponentlvlText;

	[SerializeField]
	private Button FightBtn;
	[SerializeField]
	private Button ChangeOppForAdsBtn;

	[SerializeField]
	private Transform playerContainer;
	[SerializeField]
	private Transform opponentContainer;
	[SerializeField]
	private Transform opponentDeck;

	[SerializeField]
	private Animator bgStuffAnimator;
	[SerializeField]
	private Animator oppContainerAnimator;

	[SerializeField]
	private Animator fightStartTutorHand;

	/// <summary>
	/// Pooled deck objects despawned and cleared whenever an opponent is shown.
	/// </summary>
	private List<GameObject> currentOppDeckElements;

	/// <summary>
	/// Roulette state: rulleteTimer counts down from matchmakingRulleteTime, and rulletTickTimer
	/// builds up until it reaches the current rulletTickTime.
	/// </summary>
	private float rulleteTimer;
	private float matchmakingRulleteTime = 5;
	private float rulletTickTimer;
	private float rulletTickTime;
	/// <summary>
	/// Level passed to the ship generator for roulette ships; stays 1 when no saved level exists.
	/// </summary>
	private int currentAvatarLevel=1;

	private PlayerScript currentVisibleOpponent;

	private bool shouldStartRullete;

	/// <summary>
	/// Ignored while already visible. Layout and the load request happen at once, and the view
	/// refresh waits for the fade duration.
	/// </summary>
	public override void Show (bool goingBack = false)
	{
		if (visible)
			return;
		base.Show (goingBack);
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey ("current_avatar_lvl")) {
			currentAvatarLevel=SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
		}
		// Half the screen width in world units; with size 5, aspect 16/9 and the camera at x 0,
		// the player container goes to x -6.91 and the opponent container to x 6.91.
		float targDist = Camera.main.orthographicSize*Camera.main.aspect;

		Vector3 tmpPos = playerContainer.transform.position;
		tmpPos.x = Camera.main.transform.position.x - targDist +1.98f;
		playerContainer.transform.position = tmpPos;

		tmpPos = opponentContainer.transform.position;
		tmpPos.x = Camera.main.transform.position.x + targDist -1.98f;
		opponentContainer.transform.position = tmpPos;

		((EscHandlerMainMenu)escHandler).harborScript.MoveOnScreenShipToPos (playerContainer.position);
		// A load is started only when none is running and none has succeeded; an earlier success
		// is reused.
		if (!BackendCommunicationHandler.instance.IsQuickFightOppLoading && !BackendCommunicationHandler.instance.QuickFightOppLoadedOk) {
			BackendCommunicationHandler.OnQuickFightOpponentLoaded += QuickOpponentLoadComplete;
			BackendCommunicationHandler.instance.LoadQuickFightOpponent();
		} 

		bgStuffAnimator.gameObject.SetActive (true);
		bgStuffAnimator.SetBool ("loading_visible", true);
		bgStuffAnimator.SetBool ("loading_error_visible", false);
		bgStuffAnimator.SetBool ("content_visible", false);
		bgStuffAnimator.SetBool ("visible", true);
		oppContainerAnimator.SetBool ("visible", false);
		Invoke ("UpdateView", visibilityChangeDuration);
	}

	/// <summary>
	/// Resets both buttons and drops the load subscription so a late load result doesn't update a
	/// hidden menu.
	/// </summary>
	public override void Hide ()
	{
		if (!visible)
			return;
		base.Hide ();
		((EscHandlerMainMenu)escHandler).harborScript.ReturnOnScreenShipToDefaultPos ();
			
		bgStuffAnimator.SetBool ("visible", false);
		bgStuffAnimator.SetBool ("loading_visible", false);
		bgStuffAnimator.SetBool ("loading_error_visible", false);
		bgStuffAnimator.SetBool ("content_visible", false);
		oppContainerAnimator.SetBool ("visible", false);
		FightBtn.interactable = true;
		ChangeOppForAdsBtn.interactable = true;
		BackendCommunicationHandler.OnQuickFightOpponentLoaded -= QuickOpponentLoadComplete;
	}

	/// <summary>
	/// Returns the displayed opponent ship and its weapons to the pool before the menu object is
	/// deactivated.
	/// </summary>
	protected override void BeforeDeactivateSelf ()
	{
		if (currentVisibleOpponent != null) {
			currentVisibleOpponent.DespawnWeapons (false);
			QuickPool.ObjectsPool.Despawn (currentVisibleOpponent.gameObject);
			currentVisibleOpponent = null;
		}
		bgStuffAnimator.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Maps the backend state to animator flags and button states; it runs from Show, from
	/// QuickOpponentLoadComplete and after a finished ad.
	/// </summary>
	private void UpdateView()
	{
		// The swap button needs a ready ad, a loaded opponent, no pending roulette and no fight
		// tutorial; Fight needs only the loaded opponent with no pending roulette.
		ChangeOppForAdsBtn.interactable = Appodeal.canShow (Appodeal.REWARDED_VIDEO) && BackendCommunicationHandler.instance.QuickFightOppLoadedOk && !shouldStartRullete && !(EscHandlerMainMenu.InStartQuickFightTutor);
		FightBtn.interactable = BackendCommunicationHandler.instance.QuickFightOppLoadedOk && !shouldStartRullete;
		if (BackendCommunicationHandler.instance.IsQuickFightOppLoading) {
			bgStuffAnimator.SetBool ("loading_visible", true);
			bgStuffAnimator.SetBool ("loading_error_visible", false);
			bgStuffAnimator.SetBool ("content_visible", false);
			oppContainerAnimator.SetBool ("visible", false);
			// Subscribes once while a load is in flight (Show may have already); the handler
			// unsubscribes itself when called.
			BackendCommunicationHandler.OnQuickFightOpponentLoaded -= QuickOpponentLoadComplete;
			BackendCommunicationHandler.OnQuickFightOpponentLoaded += QuickOpponentLoadComplete;
		} else if (BackendCommunicationHandler.instance.QuickFightOppLoadedOk) {
			if(EscHandlerMainMenu.InStartQuickFightTutor) {
				fightStartTutorHand.gameObject.SetActive(true);
				// Tutorial cutout is centred on the Fight button, in the canvas as the other tutorials place it.
				escHandler.TutorBlackout.SetCutoutOverUiObj(FightBtn.GetComponent<RectTransform>().position, 600);
				escHandler.TutorBlackout.Show(false);
			}

			bgStuffAnimator.SetBool ("content_visible", true);
			oppContainerAnimator.SetBool ("visible", true);
			bgStuffAnimator.SetBool ("loading_error_visible", false);
			bgStuffAnimator.SetBool ("loading_visible", false);
			// A pending roulette takes priority over showing the real opponent right away.
			if(shouldStartRullete)
				ShowRullete ();
			else
				ShowOpponent(BackendCommunicationHandler.instance.QuickFightOpponent);
		} else {
			bgStuffAnimator.SetBool ("loading_error_visible", true);
			bgStuffAnimator.SetBool ("loading_visible", false);
			bgStuffAnimator.SetBool ("content_visible", false);
			oppContainerAnimator.SetBool ("visible", false);
		}
	}

	/// <summary>
	/// Replaces the displayed ship: the previous one is despawned, and the new one is spawned from
	/// the pool by its ship name, placed at the container origin and set up in harbor mode.
	/// </summary>
	private void ShowOpponent(BackendCommunicationHandler.ShipSetupData ship)
	{
		if (currentVisibleOpponent != null) {
			currentVisibleOpponent.DespawnWeapons(false);
			QuickPool.ObjectsPool.Despawn (currentVisibleOpponent.gameObject);
			currentVisibleOpponent = null;
		}
		opponentNicknameText.text = ship.NickName;
		opponentlvlText.text = ship.Lvl+string.Empty;
		currentVisibleOpponent = QuickPool.ObjectsPool.Spawn (ship.ShipName, Vector3.zero, Quaternion.identity).GetComponent<PlayerScript> ();
		currentVisibleOpponent.transform.parent=opponentContainer;
		Vector3 tmpVector = Vector3.zero;
		currentVisibleOpponent.transform.localPosition = tmpVector;
		// Scales x and y to 1.4; the z scale keeps the 0 from Vector3.zero.
		tmpVector.x = tmpVector.y = 1.4f;
		currentVisibleOpponent.transform.localScale = tmpVector;
		currentVisibleOpponent.SetUpForHarbor (ship, null, true);
		if (currentOppDeckElements == null)
			currentOppDeckElements = new List<GameObject> ();
		for (int i = 0; i < currentOppDeckElements.Count; i++) {
			QuickPool.ObjectsPool.Despawn(currentOppDeckElements[i]);
		}
		currentOppDeckElements.Clear ();
	}

	/// <summary>
	/// Unsubscribes itself before refreshing, so each subscription handles a single load result.
	/// </summary>
	private void QuickOpponentLoadComplete()
	{
		BackendCommunicationHandler.OnQuickFightOpponentLoaded -= QuickOpponentLoadComplete;
		UpdateView ();
	}

	/// <summary>
	/// Saves progress, the player's ship setup and the opponent as JSON, and flags a quick fight,
	/// then loads LoadingScene after twice the loading screen's fade time. All singletons are
	/// unregistered before the scene changes.
	/// </summary>
	public void Fight()
	{
		if (BackendCommunicationHandler.instance.QuickFightOppLoadedOk == false) return;
		if(EscHandlerMainMenu.InStartQuickFightTutor) {
			fightStartTutorHand.SetBool("visible", false);
			EscHandlerMainMenu.InStartQuickFightTutor = false;
			escHandler.TutorBlackout.Hide();
		}
		((EscHandlerMainMenu)escHandler).topPanel.SetVisiblity (false);
		((EscHandlerMainMenu)escHandler).harborScript.WriteCurrentPlayerShipSetup ();
		AchievementHandler.SaveAchivementProgress ();
		SecPlayerPrefs.SecurePlayerPrefs.SetString ("current_players_ship_setup_mpopp", JsonUtility.ToJson(BackendCommunicationHandler.instance.QuickFightOpponent));
		SecPlayerPrefs.SecurePlayerPrefs.SetBool ("quick_fight_flag", true);
		SecPlayerPrefs.SecurePlayerPrefs.SetString ("load_lvl", "Gameplay");
		escHandler.LoadingScreen.Show ();
		Invoke ("GoToLoadingScene", escHandler.LoadingScreen.visibilityChangeDuration*2);
		LevelsLibrary.ClearUnlockedPatterns ();
		SPStudios.Tools.Singletons.UnregisterAllSingletons();
	}

	/// <summary>
	/// Ignored while a load is running or has succeeded, which stops duplicate requests and
	/// subscriptions.
	/// </summary>
	public void RetryLoadOpponent()
	{
		if (BackendCommunicationHandler.instance.QuickFightOppLoadedOk || BackendCommunicationHandler.instance.IsQuickFightOppLoading)
			return;
		
		bgStuffAnimator.SetBool ("loading_visible", true);
		bgStuffAnimator.SetBool ("loading_error_visible", false);
		bgStuffAnimator.SetBool ("content_visible", false);
		oppContainerAnimator.SetBool ("visible", false);
		BackendCommunicationHandler.OnQuickFightOpponentLoaded += QuickOpponentLoadComplete;
		BackendCommunicationHandler.instance.LoadQuickFightOpponent();
	}

	private void GoToLoadingScene()
	{
		SceneManager.LoadScene ("LoadingScene");
	}

	#region matchmaking rullete
	/// <summary>
	/// Clears the pending flag so the roulette runs once, and rebuilds 10 generated ships at the
	/// player's avatar level before starting the coroutine.
	/// </summary>
	private void ShowRullete()
	{
		if (BackendCommunicationHandler.instance.QuickFightOppLoadedOk == false) return;
		shouldStartRullete = false;
		ChangeOppForAdsBtn.interactable = false;
		rulleteTimer=matchmakingRulleteTime;
		rulletTickTimer = 0;
		rulletTickTime = 0.1f;
		if (fakePlayersForRullete == null)
			fakePlayersForRullete = new List<BackendCommunicationHandler.ShipSetupData> ();
		fakePlayersForRullete.Clear ();
		for (int i = 0; i < 10; i++) {
			fakePlayersForRullete.Add (BackendCommunicationHandler.GeneratePlayer(currentAvatarLevel));
		}
		((EscHandlerMainMenu)escHandler).inMatchmaking = true;
		StartCoroutine (MatchmakingRullete ());
	}

	private List<BackendCommunicationHandler.ShipSetupData> fakePlayersForRullete;
	/// <summary>
	/// Cycles through the generated ships with a slowing tick, then shows the real opponent and
	/// restores the buttons and the matchmaking flag.
	/// </summary>
	protected IEnumerator MatchmakingRullete()
	{
		int idx = 0;
		while (rulleteTimer>0) {
			// Unscaled time keeps the roulette running at real speed whatever the time scale is.
			rulleteTimer-=Time.unscaledDeltaTime;
			rulletTickTimer+=Time.unscaledDeltaTime;
			// The interval grows with elapsed time t as e^t/130 with a floor of 0.08 s: it stays
			// at 0.08 until t is about 2.3, is 0.15 s at t=3 and 0.42 s at t=4, and reaches 1.14 s
			// at t=5.
			rulletTickTime = Mathf.Max(0.08f, Mathf.Exp(matchmakingRulleteTime-rulleteTimer)/130f);
			if(rulletTickTimer>=rulletTickTime) {
				ShowOpponent(fakePlayersForRullete [idx]);
				sfxManager.PlayRulleteClick();
				rulletTickTimer = 0;
				idx++;
				// Wraps so the 10 ships repeat in order.
				if(idx==fakePlayersForRullete.Count) {
					idx = 0;
				}
			}
			yield return null;
		}
		ShowOpponent(BackendCommunicationHandler.instance.QuickFightOpponent);
		FightBtn.interactable = true;
		ChangeOppForAdsBtn.interactable = Appodeal.canShow (Appodeal.REWARDED_VIDEO);
		((EscHandlerMainMenu)escHandler).inMatchmaking = false;
	}
	#endregion matchmaking rullete

	#region ad
	/// <summary>
	/// Does nothing if no rewarded video is ready. Otherwise both buttons lock and the menu music
	/// pauses until onRewardedVideoClosed restores them.
	/// </summary>
	public void ChangeOpponentForAds()
	{
		if (Appodeal.canShow (Appodeal.REWARDED_VIDEO)) {
			FightBtn.interactable = false;
			ChangeOppForAdsBtn.interactable = false;
			MusicControllerScript.instance.PauseMenuMusic ();
			Appodeal.setRewardedVideoCallbacks (this);
			Appodeal.show (Appodeal.REWARDED_VIDEO);
		}
	}

	/// <summary>
	/// Called when a rewarded video failed to load.
	/// </summary>
	public void onRewardedVideoFailedToLoad()
	{
	}

	/// <summary>
	/// Called when a rewarded video is shown.
	/// </summary>
	public void onRewardedVideoShown()
	{
	}

	/// <summary>
	/// Called when a rewarded video is closed.
	/// </summary>
	/// <param name="finished">
	/// Indicates whether the video was viewed to the end,
	/// or it was skipped by a user.
	/// </param>
	public void onRewardedVideoClosed(bool finished)
	{
		// A completed ad deletes the saved opponent key and requests a new opponent; the roulette
		// then starts when the load-complete callback reaches UpdateView.
		if (finished) {
			SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("current_quick_fight_opp");
			bgStuffAnimator.SetBool ("content_visible", true);
			oppContainerAnimator.SetBool ("visible", true);
			bgStuffAnimator.SetBool ("loading_error_visible", false);
			bgStuffAnimator.SetBool ("loading_visible", false);
			BackendCommunicationHandler.instance.LoadQuickFightOpponent();
			BackendCommunicationHandler.OnQuickFightOpponentLoaded += QuickOpponentLoadComplete;
			shouldStartRullete = true;
		} else {
			// Skipped ad: the same opponent stays, so Fight comes back and the swap button if an ad can show.
			FightBtn.interactable = true;
			ChangeOppForAdsBtn.interactable = Appodeal.canShow (Appodeal.REWARDED_VIDEO);
		}
		MusicControllerScript.instance.PlayMenuMusic ();
		// The callbacks are cleared on either outcome so this menu only hears from the ad it
		// started.
		Appodeal.setRewardedVideoCallbacks (null);
	}

	/// <summary>
	/// Called when a rewarded video is loaded.
	/// </summary>
	/// <param name="precache">If set to <c>true</c> precache.</param>
	public void onRewardedVideoLoaded(bool precache)
	{
	}

	/// <summary>
	/// Obsolete. Called when a video has finished playing
	/// </summary>
	/// <param name='amount'>The amount to reward</param>
	/// <param name='name'>The name of the virtual currency</param>
	public void onRewardedVideoFinished(double amount, string name){ }
	#endregion ad
}
