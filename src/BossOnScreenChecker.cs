/*
 * When this object's renderer becomes visible to a camera, this stops the player's movement and,
 * if a parent BossScript exists, marks it on screen.
 */
using UnityEngine;

public class BossOnScreenChecker : MonoBehaviour
{
	private BossScript bossScript;
	public bool isBoss = true;

	private void Awake()
	{
		bossScript = base.GetComponentInParent<BossScript>();
	}

	private void OnBecameVisible()
	{
		SpecialEffectsHelper.playerScript.StopMovement(isBoss);
		if (bossScript != null)
		{
			bossScript.OnScreen = true;
		}
	}
}
