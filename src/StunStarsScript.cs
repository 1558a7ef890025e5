/*
 * Plays a pooled stun-star effect, hides it near the end of a given duration, then returns it to
 * the pool.
 */
using UnityEngine;

public class StunStarsScript : MonoBehaviour {

    private Animator mAnimator;

	private void Awake() {
		mAnimator = GetComponent<Animator> ();
	}

    public void InitStunStars(float time) {
		mAnimator.SetBool ("visible", true);
		// With time 2, the stars hide at 1.8s and despawn at 2.2s.
		Invoke ("DespawnSelf", time + 0.2f);
		Invoke ("SetIvisible", time - 0.2f);
	}

	private void DespawnSelf() {
		transform.parent = null;
		CancelInvoke ("DespawnSelf");
		QuickPool.ObjectsPool.Despawn (gameObject);
	}

	private void SetIvisible() {
		CancelInvoke ("SetIvisible");
		mAnimator.SetBool ("visible", false);
	}
}
