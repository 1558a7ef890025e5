/*
 * Runs the league leaderboard screen. Show pans the main camera down, reads the avatar level,
 * subscribes to the backend's highscore-loaded event and starts a load unless one is running or
 * already succeeded. UpdateView then picks the loading, error or content state from the backend
 * flags. Once data is in, ShowLoadedLeaderboard fills pooled rows, finds the player's row by
 * device id and sets nextOpponentIdx, which HighlightPlayerByIdx, Fight and MatchmakingRullete all
 * read. Fight locks the UI and scrolls the table, then a roulette coroutine steps the highlight
 * from row 0 to the opponent before storing that opponent and switching scenes. Hide and
 * BeforeDeactivateSelf return ships and rows to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using QuickPool;
using SecPlayerPrefs;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Menu screen that shows one league table and the ship of the selected row, and launches a league
/// fight against the computed opponent.
/// </summary>
public class LeagueTableMenu : BaseUIMenu
{
	private int currentAvatarLevel = 1;
	[SerializeField]
	private GameObject playersTableStuff;
	[SerializeField]
	private GameObject loadingObjStuff;
	[SerializeField]
	private GameObject loadingErrorStuff;
	[SerializeField]
	private RectTransform tableContent;
	[SerializeField]
	private TextMeshProUGUI leagueTitle;
	[SerializeField]
	private TextMeshProUGUI leagueEndsIn;
	[SerializeField]
	private TextMeshProUGUI leagueTrophieGoal;
	[SerializeField]
	private TextMeshProUGUI playerPlaceAndNickname;
	[SerializeField]
	private TextMeshProUGUI playerTrophies;
	[SerializeField]
	private Button fightButton;
	private List<GameObject> currentDeckElements;
	private List<LeagueTableEntry> currentEntries;
	private LeagueTableEntry tempEntry;
	[SerializeField]
	private Animator sceneTableStuffAnimator;
	[SerializeField]
	private Transform tableShipContainer;
	[SerializeField]
	private Transform abilityDeck;
	private PlayerScript currentVisibleShip;
	/// <summary>
	/// Index of the row whose ship is spawned in tableShipContainer, or -1 when none is shown;
	/// HighlightPlayerByIdx compares against it to avoid respawning the same ship.
	/// </summary>
	private int visibleShipIdx = -1;
	[SerializeField]
	private Animator lvlStartTutorHand;
	[SerializeField]
	private Button mapButton;
	[SerializeField]
	private GameObject nextOpponentIcon;
	[SerializeField]
	private Color32 GoldColor;
	[SerializeField]
	private Color32 SilverColor;
	[SerializeField]
	private Color32 BronzeColor;
	/// <summary>
	/// When true, Hide and BeforeDeactivateSelf leave the scene-side table animator visible and
	/// active.
	/// </summary>
	public static bool goingToMap;
	private List<int> opponentIndexes;
	private Camera mCamera;

	/// <summary>
	/// Index shared by LeagueHighscorePlayers and currentEntries.
	/// </summary>
	private int nextOpponentIdx;

	private StringBuilder stringBuilder;

	private TimeSpan tmpSpan;

	/// <summary>
	/// Countdown to the next roulette step, in unscaled seconds; reloaded from rulletTickTime after
	/// each step.
	/// </summary>
	private float rulletTickTimer;

	private float rulletTickTime;

	private void Awake()
	{
		stringBuilder = new StringBuilder();
		// Puts this instance in a static field that the entry rows can reach.
		LeagueTableEntry.leagueTable = this;
		mCamera = Camera.main;
	}

	public override void Show(bool goingBack = false)
	{
		base.Show(goingBack);
		((EscHandlerMainMenu)escHandler).harborScript.DespawnCurrentShip();
		sceneTableStuffAnimator.gameObject.SetActive(true);
		sceneTableStuffAnimator.SetBool("visible", true);
		Vector3 position = tableShipContainer.position;
		// Puts the ship container 1.96 units right of the camera's current x, so the ship sits
		// beside the table wherever the camera was.
		position.x = Camera.main.transform.position.x + 1.96f;
		tableShipContainer.position = position;
		((EscHandlerMainMenu)escHandler).cameraIsMooving = true;
		// Moves only the camera's y, to -6.91, keeping its x and z.
		DOTween.To(() => mCamera.transform.position, delegate(Vector3 x)
		{
			mCamera.transform.position = x;
		}, new Vector3(mCamera.transform.position.x, -6.91f, mCamera.transform.position.z), 1f).SetEase(Ease.OutExpo).OnComplete(CameraMovementFinished)
			.Play();
		sceneTableStuffAnimator.SetBool("visible", true);
		if (SecurePlayerPrefs.HasKey("current_avatar_lvl"))
		{
			currentAvatarLevel = SecurePlayerPrefs.GetInt("current_avatar_lvl");
		}
		// Example: level 3 shows the localized "league" text followed by " 3".
		leagueTitle.text = LanguageManager.Instance.GetTextValue("league") + " " + currentAvatarLevel;
		if (EscHandlerMainMenu.InStartLeagueTutor)
		{
			mapButton.interactable = false;
		}
		// Subscribing before the load starts means its completion is not missed; Hide and Fight
		// unsubscribe.
		BackendCommunicationHandler.OnLeagueHighscoreLoad += LoadingComplete;
		// Only one load runs at a time, and data from an earlier successful load is reused.
		if (!BackendCommunicationHandler.instance.IsLeagueHighscoreLoading && !BackendCommunicationHandler.instance.LeagueHighscoreLoadedOk)
		{
			BackendCommunicationHandler.instance.LoadLeagueHighscores();
		}
		// Called right away so the screen shows the current state even when data was loaded
		// before; LoadingComplete calls it again when the load ends.
		UpdateView();
	}

	private void CameraMovementFinished()
	{
		((EscHandlerMainMenu)escHandler).cameraIsMooving = false;
	}

	private void UpdateView()
	{
		fightButton.interactable = BackendCommunicationHandler.instance.LeagueHighscoreLoadedOk;
		if (BackendCommunicationHandler.instance.IsLeagueHighscoreLoading)
		{
			mAnimator.SetBool("loading_visible", true);
			mAnimator.SetBool("loading_error_visible", false);
			mAnimator.SetBool("content_visible", false);
		}
		else if (BackendCommunicationHandler.instance.LeagueHighscoreLoadedOk)
		{
			ShowLoadedLeaderboard();
			mAnimator.SetBool("content_visible", true);
			mAnimator.SetBool("loading_error_visible", false);
			mAnimator.SetBool("loading_visible", false);
		}
		else
		{
			mAnimator.SetBool("loading_error_visible", true);
			mAnimator.SetBool("loading_visible", false);
			mAnimator.SetBool("content_visible", false);
		}
	}

	private void ShowLoadedLeaderboard()
	{
		if (EscHandlerMainMenu.InStartLeagueTutor)
		{
			lvlStartTutorHand.gameObject.SetActive(true);
			// Opens a blackout cutout of size 650 over the fight button.
			escHandler.TutorBlackout.SetCutoutOverUiObj(fightButton.GetComponent<RectTransform>().position, 650);
			escHandler.TutorBlackout.Show();
		}
		if (currentEntries == null)
		{
			currentEntries = new List<LeagueTableEntry>();
		}
		// Returns rows from a previous build to the pool so that rebuilding does not duplicate
		// them.
		for (int i = 0; i < currentEntries.Count; i++)
		{
			ObjectsPool.Despawn(currentEntries[i].gameObject);
		}
		currentEntries.Clear();
		// Levels start at 1 and the array is zero-based, so level 1 reads index 0.
		leagueTrophieGoal.text = Constants.starsToLvlUp[currentAvatarLevel - 1] + string.Empty;
		// "--" and "YOU" stay when the player's device id is not in the list or no nickname is
		// stored.
		string playerPlace = "--";
		string deviceId = BackendCommunicationHandler.GetDeviceId();
		string playerNick = "YOU";
		if (SecurePlayerPrefs.HasKey("nickname"))
		{
			playerNick = SecurePlayerPrefs.GetString("nickname");
		}
		int playerStars = 0;
		if (SecurePlayerPrefs.HasKey("current_stars_count"))
		{
			playerStars = SecurePlayerPrefs.GetInt("current_stars_count");
		}
		for (int j = 0; j < BackendCommunicationHandler.instance.LeagueHighscorePlayers.Count; j++)
		{
			// Rows come from the pool by name, so the parent and the scale are set again on each
			// reuse.
			GameObject entryObj = ObjectsPool.Spawn("LeagueTableEntry", Vector2.zero, Quaternion.identity);
			RectTransform entryRect = entryObj.GetComponent<RectTransform>();
			entryRect.SetParent(tableContent);
			entryRect.localScale = Vector3.one;
			tempEntry = entryRect.GetComponent<LeagueTableEntry>();
			tempEntry.Idx = j;
			// Example: j = 0 shows "1  " followed by the nickname.
			tempEntry.PlaceAndNick.text = j + 1 + "  " + BackendCommunicationHandler.instance.LeagueHighscorePlayers[j].NickName;
			tempEntry.TrophiesCount.text = BackendCommunicationHandler.instance.LeagueHighscorePlayers[j].Trophies + string.Empty;
			// The first three rows get a medal and a gold, silver or bronze highlight; all others
			// get a fully transparent colour.
			tempEntry.goldImg.SetActive(j == 0);
			tempEntry.silverImg.SetActive(j == 1);
			tempEntry.bronzeImg.SetActive(j == 2);
			if (j == 0)
			{
				tempEntry.prizePlaceHightlightImage.color = GoldColor;
			}
			else if (j == 1)
			{
				tempEntry.prizePlaceHightlightImage.color = SilverColor;
			}
			else if (j == 2)
			{
				tempEntry.prizePlaceHightlightImage.color = BronzeColor;
			}
			else
			{
				tempEntry.prizePlaceHightlightImage.color = new Color(0f, 0f, 0f, 0f);
			}
			// Only even indices past the podium are marked, that is j = 4, 6, 8 and so on.
			tempEntry.SetEven(j % 2 == 0 && j > 2);
			currentEntries.Add(tempEntry);
			if (BackendCommunicationHandler.instance.LeagueHighscorePlayers[j].DeviceId.Equals(deviceId))
			{
				playerPlace = j + 1 + string.Empty;
				// The next opponent is the row just above the player's own row, or the one just
				// below when the player leads the table.
				nextOpponentIdx = j > 0 ? j - 1 : j + 1;
			}
		}
		RectTransform contentRect = tableContent.GetComponent<RectTransform>();
		// Deep opponents scroll the list: index 7 gives y = -1400 + 8·100 = -600, and index 10
		// gives -300. Indices up to 6 use the fixed -880.
		if (nextOpponentIdx > 6)
		{
			contentRect.anchoredPosition = new Vector2(contentRect.anchoredPosition.x, -1400f + (nextOpponentIdx + 1) * 100);
		}
		else
		{
			contentRect.anchoredPosition = new Vector2(contentRect.anchoredPosition.x, -880f);
		}
		playerPlaceAndNickname.text = playerPlace + "  " + playerNick;
		playerTrophies.text = playerStars + string.Empty;
		HighlightPlayerByIdx(nextOpponentIdx);
		// If the opponent's ship was already visible, HighlightPlayerByIdx returns early without
		// touching the freshly spawned rows, so the row is marked here directly.
		currentEntries[nextOpponentIdx].SetSelected(true);
		// Refreshes the countdown every second, starting now; Hide cancels it.
		InvokeRepeating("UpdateLeagueTimer", 0f, 1f);
	}

	/// <summary>
	/// Selects a row, spawns that player's ship in the scene, and shows the next-opponent icon when
	/// the row is the opponent.
	/// </summary>
	public void HighlightPlayerByIdx(int idx, bool highlightOpponentBeforeFight = false)
	{
		// The same row is already shown, so the ship is kept and only the before-fight highlight
		// is reapplied when asked for.
		if (idx == visibleShipIdx)
		{
			if (highlightOpponentBeforeFight)
			{
				currentEntries[idx].SetSelected(true, highlightOpponentBeforeFight);
			}
			return;
		}
		visibleShipIdx = idx;
		for (int i = 0; i < currentEntries.Count; i++)
		{
			// Exactly one row ends up selected, and only that row can carry the before-fight flag.
			currentEntries[i].SetSelected(visibleShipIdx == i, visibleShipIdx == i && highlightOpponentBeforeFight);
		}
		// The old ship's weapons go back first, then the ship itself.
		if (currentVisibleShip != null)
		{
			currentVisibleShip.DespawnWeapons();
			ObjectsPool.Despawn(currentVisibleShip.gameObject);
			currentVisibleShip = null;
		}
		// The pool name of the ship comes from the player's ShipName.
		currentVisibleShip = ObjectsPool.Spawn(BackendCommunicationHandler.instance.LeagueHighscorePlayers[idx].ShipName, Vector3.zero, Quaternion.identity).GetComponent<PlayerScript>();
		currentVisibleShip.transform.parent = tableShipContainer;
		// The local position becomes zero and so does vector, whose x and y are then set to 1.4
		// for the scale.
		Vector3 vector = (currentVisibleShip.transform.localPosition = Vector3.zero);
		vector.x = (vector.y = 1.4f);
		currentVisibleShip.transform.localScale = vector;
		currentVisibleShip.SetUpForHarbor(BackendCommunicationHandler.instance.LeagueHighscorePlayers[idx], null, true);
		if (currentDeckElements == null)
		{
			currentDeckElements = new List<GameObject>();
		}
		// Releases any deck elements held in the list before it is cleared.
		for (int j = 0; j < currentDeckElements.Count; j++)
		{
			ObjectsPool.Despawn(currentDeckElements[j]);
		}
		currentDeckElements.Clear();
		nextOpponentIcon.SetActive(idx == nextOpponentIdx);
	}

	private void LoadingComplete()
	{
		UpdateView();
	}

	/// <summary>
	/// Acts only when no load is running and the last one failed. It clears the rows and shows the
	/// loading state itself; LoadingComplete updates the view once the load ends.
	/// </summary>
	public void RetryLoadHighscore()
	{
		if (!BackendCommunicationHandler.instance.IsLeagueHighscoreLoading && !BackendCommunicationHandler.instance.LeagueHighscoreLoadedOk)
		{
			if (currentEntries == null)
			{
				currentEntries = new List<LeagueTableEntry>();
			}
			for (int i = 0; i < currentEntries.Count; i++)
			{
				ObjectsPool.Despawn(currentEntries[i].gameObject);
			}
			currentEntries.Clear();
			BackendCommunicationHandler.instance.LoadLeagueHighscores();
			mAnimator.SetBool("loading_visible", true);
			mAnimator.SetBool("loading_error_visible", false);
			mAnimator.SetBool("content_visible", false);
		}
	}

	/// <summary>
	/// Ignored until data is loaded. It ends the start tutorial if active, locks every control
	/// except the opponent's row, and starts the roulette, first scrolling the table when needed.
	/// </summary>
	public void Fight()
	{
		if (!BackendCommunicationHandler.instance.LeagueHighscoreLoadedOk)
		{
			return;
		}
		if (EscHandlerMainMenu.InStartLeagueTutor)
		{
			lvlStartTutorHand.gameObject.SetActive(false);
			escHandler.TutorBlackout.Hide();
			SecurePlayerPrefs.SetBool("start_lvl_tutorial_complete", true);
			EscHandlerMainMenu.InStartLeagueTutor = false;
		}
		for (int i = 0; i < currentEntries.Count; i++)
		{
			currentEntries[i].RowButton.interactable = i == nextOpponentIdx;
		}
		if (visibleShipIdx != nextOpponentIdx)
		{
			// Makes sure the opponent's ship is the one on screen before the roulette starts.
			HighlightPlayerByIdx(nextOpponentIdx);
		}
		((EscHandlerMainMenu)escHandler).topPanel.SetVisiblity(false);
		((EscHandlerMainMenu)escHandler).harborScript.WriteCurrentPlayerShipSetup();
		AchievementHandler.SaveAchivementProgress();
		fightButton.interactable = false;
		mapButton.interactable = false;
		mAnimator.SetTrigger("hide_buttons");
		// Unsubscribing keeps a later load from rebuilding the table during matchmaking.
		BackendCommunicationHandler.OnLeagueHighscoreLoad -= LoadingComplete;
		RectTransform scrollRect = tableContent.GetComponent<RectTransform>();
		// Content above -862 first tweens to -865 in 0.25 s of unscaled time, and TableMovedToTop
		// starts the roulette after it; otherwise the roulette starts at once.
		if (scrollRect.anchoredPosition.y > -862f)
		{
			DOTween.To(() => scrollRect.anchoredPosition, delegate(Vector2 x)
			{
				scrollRect.anchoredPosition = x;
			}, new Vector2(scrollRect.anchoredPosition.x, -865f), 0.25f).SetEase(Ease.InOutQuad).SetUpdate(isIndependentUpdate: true)
				.OnComplete(TableMovedToTop)
				.Play();
		}
		else
		{
			StartCoroutine(MatchmakingRullete());
		}
		// Records that a league fight has been started.
		SecurePlayerPrefs.SetBool("unfinished_league_fight", true);
	}

	private void TableMovedToTop()
	{
		StartCoroutine(MatchmakingRullete());
	}

	/// <summary>
	/// Steps the highlight from row 0 down to nextOpponentIdx with a click sound on each step, then
	/// stores the opponent and switches to the loading scene.
	/// </summary>
	protected IEnumerator MatchmakingRullete()
	{
		((EscHandlerMainMenu)escHandler).inMatchmaking = true;
		int idx = 0;
		// Starts on row 0; the before-fight highlight is applied here only when row 0 is the
		// opponent.
		HighlightPlayerByIdx(idx, idx == nextOpponentIdx);
		sceneTableStuffAnimator.SetBool("enemy_selection", idx != nextOpponentIdx);
		sfxManager.PlayRulleteClick();
		// The step time is 4 / nextOpponentIdx, capped at 0.5. Index 4 gives 1.0, capped to 0.5;
		// index 10 gives 0.4, so 10 steps take 4 s. Index 0 keeps 0.5, but the loop below is
		// skipped.
		rulletTickTime = 0.5f;
		if (nextOpponentIdx > 0)
		{
			rulletTickTime = 4f / nextOpponentIdx;
		}
		if (rulletTickTime > 0.5f)
		{
			rulletTickTime = 0.5f;
		}
		rulletTickTimer = rulletTickTime;
		if (nextOpponentIdx > 6)
		{
			RectTransform scrollRect = tableContent.GetComponent<RectTransform>();
			// Same offset as ShowLoadedLeaderboard, capped at 865. The tween lasts rulletTickTime
			// · nextOpponentIdx, so the scroll ends with the last step, e.g. 0.4 · 10 = 4 s to
			// -300.
			float y = -1400f + (nextOpponentIdx + 1) * 100;
			if (y > 865f)
			{
				y = 865f;
			}
			DOTween.To(() => scrollRect.anchoredPosition, delegate(Vector2 x)
			{
				scrollRect.anchoredPosition = x;
			}, new Vector2(scrollRect.anchoredPosition.x, y), rulletTickTime * nextOpponentIdx).SetEase(Ease.InOutQuad)
				.SetUpdate(isIndependentUpdate: true)
				.Play();
		}
		// Runs once per frame on unscaled time. The timer is reloaded only while the opponent is
		// not yet reached, so after the last step it stays at or below zero and the loop ends.
		while (rulletTickTimer > 0f && nextOpponentIdx != 0)
		{
			rulletTickTimer -= Time.unscaledDeltaTime;
			if (rulletTickTimer <= 0f)
			{
				idx++;
				HighlightPlayerByIdx(idx, idx == nextOpponentIdx);
				sfxManager.PlayRulleteClick();
				if (idx != nextOpponentIdx)
				{
					rulletTickTimer = rulletTickTime;
				}
			}
			yield return null;
		}
		sceneTableStuffAnimator.SetBool("enemy_selection", false);
		// Short pause on the chosen opponent before leaving.
		yield return new WaitForSeconds(0.7f);
		// The opponent's record is stored as JSON through JsonUtility, the quick-fight flag is
		// removed and "Gameplay" is set as the level to load.
		SecurePlayerPrefs.SetString("current_players_ship_setup_mpopp", JsonUtility.ToJson(BackendCommunicationHandler.instance.LeagueHighscorePlayers[nextOpponentIdx]));
		SecurePlayerPrefs.DeleteKey("quick_fight_flag");
		SecurePlayerPrefs.SetString("load_lvl", "Gameplay");
		escHandler.LoadingScreen.Show();
		LevelsLibrary.ClearUnlockedPatterns();
		SPStudios.Tools.Singletons.UnregisterAllSingletons();
		// Waits twice the loading screen's fade time so that it is fully shown before the scene
		// changes.
		Invoke("GoToLoadingScene", escHandler.LoadingScreen.visibilityChangeDuration * 2f);
		yield break;
	}

	private void GoToLoadingScene()
	{
		SceneManager.LoadScene("LoadingScene");
	}

	public override void Hide()
	{
		// Does nothing when the menu is already hidden.
		if (visible)
		{
			base.Hide();
			CancelInvoke("UpdateLeagueTimer");
			mAnimator.SetBool("loading_visible", false);
			mAnimator.SetBool("loading_error_visible", false);
			mAnimator.SetBool("content_visible", false);
			fightButton.interactable = true;
			if (!goingToMap)
			{
				sceneTableStuffAnimator.SetBool("visible", false);
			}
			if (currentVisibleShip != null)
			{
				currentVisibleShip.DespawnWeapons();
				ObjectsPool.Despawn(currentVisibleShip.gameObject);
				currentVisibleShip = null;
				// Resetting the index makes the next HighlightPlayerByIdx spawn a ship even for
				// the same row.
				visibleShipIdx = -1;
			}
			if (currentDeckElements != null)
			{
				for (int i = 0; i < currentDeckElements.Count; i++)
				{
					ObjectsPool.Despawn(currentDeckElements[i]);
				}
			}
			if (currentEntries != null)
			{
				for (int j = 0; j < currentEntries.Count; j++)
				{
					// The rows stay spawned until BeforeDeactivateSelf, so their selected and even
					// marks are cleared here.
					currentEntries[j].SetSelected(false);
					currentEntries[j].SetEven(false);
				}
			}
			((EscHandlerMainMenu)escHandler).harborScript.UpdateShip();
			BackendCommunicationHandler.OnLeagueHighscoreLoad -= LoadingComplete;
		}
	}

	/// <summary>
	/// Runs on deactivation: hides the scene-side table unless heading to the map, and returns
	/// every row to the pool.
	/// </summary>
	protected override void BeforeDeactivateSelf()
	{
		if (!goingToMap)
		{
			sceneTableStuffAnimator.gameObject.SetActive(false);
		}
		if (currentEntries == null)
		{
			currentEntries = new List<LeagueTableEntry>();
		}
		for (int i = 0; i < currentEntries.Count; i++)
		{
			ObjectsPool.Despawn(currentEntries[i].gameObject);
		}
		currentEntries.Clear();
	}

	private void UpdateLeagueTimer()
	{
		stringBuilder.Length = 0;
		// Clears the builder before each rebuild of the text.
		stringBuilder.Capacity = 0;
		tmpSpan = BackendCommunicationHandler.instance.SpanToLeagueEnd;
		// TotalHours folds whole days into the hours: 1 day 2 h 5 m 9 s reads "26H 5M 9S". Zero
		// minutes are left out, so 45 s reads "45S".
		if (tmpSpan.TotalHours >= 1.0)
		{
			stringBuilder.Append((int)tmpSpan.TotalHours + "H ");
		}
		if (tmpSpan.Minutes > 0)
		{
			stringBuilder.Append(tmpSpan.Minutes + "M ");
		}
		stringBuilder.Append(tmpSpan.Seconds + "S");
		leagueEndsIn.text = stringBuilder.ToString();
	}
}
