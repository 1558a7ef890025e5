using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Combo count shown where an enemy was killed (pooled "ComboCanvas"). It rises for lifeTime
/// seconds and goes back to the pool.
/// </summary>
public class ComboLableGameWorld : MonoBehaviour
{
	/// <summary>
	/// The localised word for "combo", set when the fight starts.
	/// </summary>
	public static string ComboWord = "Combo";

	[SerializeField]
	private Text label;
	[SerializeField]
	private float lifeTime = 1f;
	[SerializeField]
	private float riseSpeed = 1f;

	private Animator mAnimator;

	public void ResetComboLabel(int combo)
	{
		if (mAnimator == null)
		{
			mAnimator = GetComponent<Animator>();
		}
		if (label != null)
		{
			label.text = ComboWord + " X" + combo;
		}
		if (mAnimator != null)
		{
			mAnimator.SetTrigger("show");
		}
		CancelInvoke("DespawnSelf");
		Invoke("DespawnSelf", lifeTime);
	}

	private void Update()
	{
		transform.position += Vector3.up * riseSpeed * Time.deltaTime;
	}

	private void DespawnSelf()
	{
		QuickPool.ObjectsPool.Despawn(gameObject);
	}
}
