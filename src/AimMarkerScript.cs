/*
 * Plays an aim marker's fade-out animation, then returns the marker to the QuickPool pool after
 * 0.5 s for right-side markers and 0.25 s for the others.
 */
using UnityEngine;

public class AimMarkerScript : MonoBehaviour
{
	private Animator mAnimator;
	[SerializeField]
	private bool isRight;

	private void Awake()
	{
		mAnimator = GetComponent<Animator>();
	}

	public void FadeOut()
	{
		if (isRight)
		{
			mAnimator.SetTrigger("fade_out");
			base.Invoke("DespawnSelf", 0.50f);
		}
		else
		{
			mAnimator.SetTrigger("fade_out");
			base.Invoke("DespawnSelf", 0.25f);
		}
	}

	private void DespawnSelf()
	{
		// Detaching and restoring unit scale keeps a reused marker from inheriting its last
		// parent's transform.
		transform.parent = null;
		transform.localScale = Vector3.one;
		QuickPool.ObjectsPool.Despawn(gameObject);
	}
}
