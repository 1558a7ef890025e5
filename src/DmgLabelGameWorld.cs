using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Damage number shown where a versus shot hit a ship (pooled "HitDmgCanvas"). It rises for
/// lifeTime seconds and goes back to the pool.
/// </summary>
public class DmgLabelGameWorld : MonoBehaviour
{
	[SerializeField]
	private Text label;
	[SerializeField]
	private Color playerDamageColor = new Color(1f, 0.25f, 0.2f);
	[SerializeField]
	private Color opponentDamageColor = new Color(1f, 1f, 1f);
	[SerializeField]
	private Color critColor = new Color(1f, 0.85f, 0.1f);
	[SerializeField]
	private float lifeTime = 1f;
	[SerializeField]
	private float riseSpeed = 1f;

	private Animator mAnimator;

	/// <summary>
	/// isPlayer: the damage was done to the local player's ship; crit: a critical hit (shown with
	/// a "!" in the crit colour).
	/// </summary>
	public void ResetDmgLabel(float damage, bool isPlayer, bool crit)
	{
		if (mAnimator == null)
		{
			mAnimator = GetComponent<Animator>();
		}
		if (label != null)
		{
			label.text = "-" + Mathf.RoundToInt(damage) + (crit ? "!" : "");
			label.color = crit ? critColor : (isPlayer ? playerDamageColor : opponentDamageColor);
		}
		if (mAnimator != null)
		{
			mAnimator.SetTrigger(crit ? "show_crit" : "show");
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
