/*
 * Draws one level circle on the map by comparing its Level with the static currentLeague, which
 * MapSceneManager sets. Lower levels look completed, the equal level looks current and moves the
 * map marker to itself, and higher levels look locked with their balloon shown. Boss levels use
 * their own sprite set. Init caches the component lookups once and is called by Reset. The balloon
 * label is shown or hidden through an animator bool, and SetFriendBaloon can swap that animator
 * for a friend's marker.
 */
using UnityEngine;

public class MapLvlCircle : MonoBehaviour {

	public int Level;

	[SerializeField]
	private GameObject baloon;

	[SerializeField]
	private GameObject[] stars;

	private Animator mAnimator;

	private LineRenderer path;
	private Animator balloonAnimator;
	private TextMesh lvlLabel;
	private SpriteRenderer mSpriteRenderer;

	[SerializeField]
	private Sprite LvlCompleteCircle;

	[SerializeField]
	private Sprite LvlNotCompleteCircle;

	[SerializeField]
	private Sprite LvlLockedCircle;

	[SerializeField]
	private Sprite BossLvlCompleteCircle;

	[SerializeField]
	private Sprite BossLvlNotCompleteCircle;

	[SerializeField]
	private Sprite BossLvlLockedCircle;

	[SerializeField]
	private Sprite openChestSprite;

	[SerializeField]
	private Sprite emptyChestSprite;

	[SerializeField]
	private Color32 CompletePathColor;

	[SerializeField]
	private Color32 NotCompletePathColor;

	[SerializeField]
	private SpriteRenderer chest;

	public bool BossLvl;
	private bool active;

	private Vector2 touchStartPositon;

	public static int currentLeague = 0;

	private bool inited;
	private bool controlsEnabled = true;

	public bool ControlsEnabled {
		set {
			controlsEnabled = value;
		}
	}

	private void Init () {
		if (inited) {
			return;
		}

		mAnimator = GetComponent<Animator> ();
		path = GetComponent<LineRenderer>();
		balloonAnimator = baloon.GetComponent<Animator>();
		mSpriteRenderer = GetComponent<SpriteRenderer>();
		lvlLabel = baloon.GetComponentInChildren<TextMesh> ();
		inited = true;
	}

	public void Reset () {
		Init ();

		// The boss marker is placed on the circle whose Level matches
		// GameMapScript.bossMarkerCurrentLvl.
		if (Level == GameMapScript.bossMarkerCurrentLvl) {
			Camera.main.GetComponent<GameMapScript>().SetBossMapMarkerCurrentPosition(transform.position);
		}

		if (currentLeague == Level || Level == GameMapScript.bossMarkerCurrentLvl) {
			HideBaloonVisibility ();
		}

		lvlLabel.text = Level + "";

		// For example, with currentLeague 3, level 2 gets the complete sprite, level 3 gets the
		// not-complete sprite and the marker, and level 5 gets the locked sprite.
		if (Level < currentLeague) {
			mSpriteRenderer.sprite = BossLvl ? BossLvlCompleteCircle : LvlCompleteCircle;
		} else if (Level == currentLeague) {
			mSpriteRenderer.sprite = BossLvl ? BossLvlNotCompleteCircle : LvlNotCompleteCircle;
			Camera.main.GetComponent<GameMapScript>().SetMapMarkerPosition(transform.position);
			MapUIScript.currentLeagueCirclePos = transform.position;
		} else {
			baloon.SetActive (true);
			mSpriteRenderer.sprite = BossLvl ? BossLvlLockedCircle : LvlLockedCircle;
		}
	}

	public void RefreshChestSprite () {
		// This method only ever switches to the open chest, and only for levels already passed.
		if (chest != null && currentLeague > Level) {
			chest.sprite = openChestSprite;
		}
	}

	public void HideBaloonVisibility () {
		// The visible field keeps the same animator state from being sent again.
		if (!visible) {
			return;
		}

		visible = false;
		balloonAnimator.SetBool ("visible", visible);
	}

	public void ShowBaloonVisibility () {
		if (visible) {
			return;
		}

		visible = true;
		balloonAnimator.SetBool ("visible", visible);
	}

	public void SetFriendBaloon (GameObject friendMarker) {
		Transform baloonTransform = baloon.GetComponent<Transform>();
		Transform friendBaloonTrans = friendMarker.GetComponent<Transform>();

		// Looked up here as well because Init may not have run yet.
		if (balloonAnimator == null) {
			balloonAnimator = baloon.GetComponent<Animator>();
		}
		balloonAnimator.SetBool ("visible", false);

		// The friend marker takes the balloon's place. The original balloon is hidden, and later
		// show or hide calls drive the friend's animator, which starts in the current visible
		// state.
		friendBaloonTrans.SetParent(baloonTransform.parent);
		friendBaloonTrans.localPosition = baloonTransform.localPosition;
		friendBaloonTrans.localScale = Vector3.one;
		balloonAnimator = friendMarker.GetComponent<Animator> ();
		balloonAnimator.SetBool ("visible", visible);
	}

	/// <summary>
	/// Starts true, so the first Hide takes effect and a Show before any Hide does nothing.
	/// </summary>
	private bool visible = true;

}
