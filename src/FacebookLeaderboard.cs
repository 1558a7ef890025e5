/*
 * Shows one level's leaderboard and drives Animator bools for the connect button, loading icon and
 * error state. SetUp must run first. UpdateView picks a state from the Facebook login and the
 * backend's loading flags. While loading, it subscribes LoadingComplete to the static
 * OnHighscoreLoad event, which removes itself and renders the rows. Logging in or retrying
 * despawns the current rows, subscribes again and asks the backend to reload this level's scores.
 */
using Facebook.Unity;
using QuickPool;
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FacebookLeaderboard : MonoBehaviour
{
    [SerializeField]
    private Button connectBtn;

    [SerializeField]
    private Button retryBtn;

    [SerializeField]
    private RectTransform contentRect;

    private Animator mAnimator;

    /// <summary>
    /// Stays -1 until SetUp stores the real level.
    /// </summary>
    private int level = -1;

    private int playerScore;

    private int maxScoreForLvl;

    private bool isSetUp;

    private List<GameObject> currentEntities;

    public void SetUp(int lvl, int score, int maxScore)
    {
        // Later calls are ignored, so the first level and scores stay in use.
        if (isSetUp)
        {
            return;
        }
        mAnimator = GetComponent<Animator>();
        level = lvl;
        playerScore = score;
        maxScoreForLvl = maxScore;
        currentEntities = new List<GameObject>();
        isSetUp = true;
    }

    public void UpdateView()
    {
        if (!isSetUp)
        {
            return;
        }
        if (!FB.IsLoggedIn)
        {
            connectBtn.enabled = true;
            mAnimator.SetBool("connect_btn_visible", true);
            ShowLoadedLeaderboard();
            return;
        }

        if (BackendCommunicationHandler.instance.HighscoreLoadingError)
        {
            retryBtn.enabled = true;
            mAnimator.SetBool("retry_btn_visible", true);
            mAnimator.SetBool("loading_error_visible", true);
        }
        else if (!BackendCommunicationHandler.instance.IsHighscoreLoading)
        {
            ShowLoadedLeaderboard();
        }
        else
        {
            mAnimator.SetBool("loading_icon_visible", true);
            BackendCommunicationHandler.OnHighscoreLoad += LoadingComplete;
        }
    }

    private void ShowLoadedLeaderboard()
    {
        string id = "userId";
        if (FB.IsLoggedIn)
        {
            id = AccessToken.CurrentAccessToken.UserId;
        }
        BackendCommunicationHandler.instance.AddPlayerScoreToLeaderboard(id, playerScore, LanguageManager.Instance.GetTextValue("you"), maxScoreForLvl);

        var leaderboardData = BackendCommunicationHandler.instance.ThisLvlHighscore;
        
		// Rows stack downward in contentRect's local space, 280 units apart: the third row sits at
		// y = 1325 - 560 = 765.
		var pos = new Vector3(0, 1325, 0);
        int place = 1;
		foreach (var item in leaderboardData.highscore)
		{
			var entry = ObjectsPool.Spawn("FbLeaderboardEntity", Vector3.zero, Quaternion.identity);
			// Rows are tracked so that login or retry can return them to the pool.
			currentEntities.Add(entry);
			var entryView = entry.GetComponent<FBLeaderboardEntry>();
			entryView.playerName.text = item.name;
			if (!object.ReferenceEquals(item.picture, null))
			{
				entryView.playerPicture.sprite = item.picture;
			}
			entryView.playerScore.text = item.score.ToString();
			// Places count from 1 in list order, shown as "1.", "2." and so on.
			entryView.playerPlace.text = place + ".";

			var rt = entry.GetComponent<RectTransform>();
			rt.SetParent(contentRect);
			rt.localPosition = pos;
			// SetParent keeps world scale by default, so local scale is reset to one after
			// reparenting.
			rt.localScale = Vector3.one;
			pos.y -= 280;
			place++;
		}
    }

    public void FbLogIn()
    {
        if (!FB.IsLoggedIn)
        {
            connectBtn.enabled = false;
            mAnimator.SetBool("connect_btn_visible", false);
            List<string> permissions = new List<string>()
            {
                "public_profile",
                "email",
                "user_friends"
            };
            FB.LogInWithReadPermissions(permissions, FBLogInCallback);
        }
    }

    public void RetryLoadLeaderboard()
    {
        // Acts only when the player is logged in and the last load failed.
        if (!FB.IsLoggedIn)
        {
            return;
        }
        if (!BackendCommunicationHandler.instance.HighscoreLoadingError)
        {
            return;
        }
        foreach (GameObject current in this.currentEntities)
        {
            ObjectsPool.Despawn(current);
        }
        this.currentEntities.Clear();
        // Subscribing before the load starts means a completion raised during LoadLevelHighscores
        // still reaches LoadingComplete.
        BackendCommunicationHandler.OnHighscoreLoad += LoadingComplete;
        BackendCommunicationHandler.instance.LoadLevelHighscores(this.level);
        this.retryBtn.enabled = false;
        this.mAnimator.SetBool("loading_icon_visible", true);
        this.mAnimator.SetBool("retry_btn_visible", false);
        this.mAnimator.SetBool("loading_error_visible", false);
    }

    private void FBLogInCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            foreach (var current in currentEntities)
            {
                ObjectsPool.Despawn(current);
            }
            currentEntities.Clear();
            BackendCommunicationHandler.OnHighscoreLoad += LoadingComplete;
            BackendCommunicationHandler.instance.LoadLevelHighscores(this.level);
            mAnimator.SetBool("loading_icon_visible", true);
            // After login, the player's score is also posted under their Facebook user id.
            BackendCommunicationHandler.instance.PostLevelScore(AccessToken.CurrentAccessToken.UserId, level, playerScore);
            return;
        }
        // A failed or cancelled login brings the connect button back.
        connectBtn.enabled = true;
        mAnimator.SetBool("connect_btn_visible", true);
    }

    private void LoadingComplete()
    {
        Debug.Log("OnHighscoreLoad evet fired");
        // Unsubscribing first makes each subscription handle one event; each login or retry adds a
        // new one.
        BackendCommunicationHandler.OnHighscoreLoad -= LoadingComplete;
        mAnimator.SetBool("loading_icon_visible", false);
        if (BackendCommunicationHandler.instance.HighscoreLoadingError)
        {
            retryBtn.enabled = true;
            mAnimator.SetBool("retry_btn_visible", true);
            mAnimator.SetBool("loading_error_visible", true);
            return;
        }
        ShowLoadedLeaderboard();
    }
}
