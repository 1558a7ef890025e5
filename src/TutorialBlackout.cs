using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen dark overlay for tutorials with a round cutout over the one control the player
/// should tap. Show(false) makes it appear at once; Show() fades it in.
/// </summary>
public class TutorialBlackout : MonoBehaviour, ICanvasRaycastFilter {

	/// <summary>
	/// The hole in the overlay; it is moved over the target and sized in canvas pixels.
	/// </summary>
	[SerializeField]
	private RectTransform cutout;

	[SerializeField]
	private float fadeDuration = 0.3f;

	private Animator mAnimator;
	private bool inited;
	private bool visible;

	private void Init() {
		if (inited) {
			return;
		}
		mAnimator = GetComponent<Animator>();
		inited = true;
	}

	public void Show(bool animated = true) {
		Init();
		visible = true;
		gameObject.SetActive(true);
		if (mAnimator != null) {
			mAnimator.SetBool("instant", !animated);
			mAnimator.SetBool("visible", true);
		}
	}

	/// <summary>
	/// Fades out and switches the overlay off after the fade, on unscaled time so it also closes
	/// while a tutorial has stopped time.
	/// </summary>
	public void Hide() {
		Init();
		if (!visible) {
			return;
		}
		visible = false;
		if (mAnimator != null) {
			mAnimator.SetBool("instant", false);
			mAnimator.SetBool("visible", false);
		}
		if (gameObject.activeInHierarchy && fadeDuration > 0f) {
			StartCoroutine(DisableAfterFade());
		} else {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The overlay takes every touch but those in the cutout, which reach the control beneath.
	/// </summary>
	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
		return !RectTransformUtility.RectangleContainsScreenPoint(cutout, sp, eventCamera);
	}

	public void SetCutoutOverUiObj(Vector3 position, int size) {
		cutout.position = position;
		cutout.sizeDelta = new Vector2(size, size);
	}

	private IEnumerator DisableAfterFade() {
		float timer = fadeDuration;
		while (timer > 0f) {
			timer -= Time.unscaledDeltaTime;
			yield return null;
		}
		// A Show during the fade keeps the overlay on.
		if (!visible) {
			gameObject.SetActive(false);
		}
	}
}
