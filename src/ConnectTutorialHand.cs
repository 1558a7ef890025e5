using UnityEngine;

/// <summary>
/// Tutorial hand spawned from the "ConnectTutorialHand" pool. It drags from where it was spawned
/// to the target, waits a moment, jumps back and repeats until TutorialFinished returns it to the
/// pool. It runs on unscaled time, so it keeps moving while a tutorial slows or stops time.
/// </summary>
public class ConnectTutorialHand : MonoBehaviour {

	[SerializeField]
	private float moveTime = 1.0f;

	[SerializeField]
	private float pauseTime = 0.5f;

	private Vector3 startPos;
	private Vector3 targetPos;
	private float timer;
	private bool animating;
	private Animator mAnimator;

	public void SetHandAnimation(Vector3 target) {
		if (mAnimator == null) {
			mAnimator = GetComponent<Animator>();
		}
		startPos = transform.position;
		targetPos = target;
		timer = 0f;
		animating = true;
		if (mAnimator != null) {
			mAnimator.SetBool("pressed", true);
		}
	}

	void Update() {
		if (!animating || moveTime <= 0f) {
			return;
		}
		timer += Time.unscaledDeltaTime;
		// One cycle is the drag plus a pause at the target; the hand then starts over from the
		// spawn point.
		float cycle = moveTime + pauseTime;
		while (timer >= cycle) {
			timer -= cycle;
		}
		bool moving = timer < moveTime;
		transform.position = Vector3.Lerp(startPos, targetPos, Mathf.SmoothStep(0f, 1f, moving ? timer / moveTime : 1f));
		if (mAnimator != null) {
			mAnimator.SetBool("pressed", moving);
		}
	}

	/// <summary>
	/// Puts the hand back where it was spawned and returns it to the pool; a second call after
	/// that does nothing.
	/// </summary>
	public void TutorialFinished() {
		if (!gameObject.activeSelf) {
			return;
		}
		if (animating) {
			transform.position = startPos;
		}
		animating = false;
		if (mAnimator != null) {
			mAnimator.SetBool("pressed", false);
		}
		QuickPool.ObjectsPool.Despawn(gameObject);
	}
}
