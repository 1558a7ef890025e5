using QuickPool;
using UnityEngine;

/// <summary>
/// The cannon: fires bulletPrefab (a pooled PlayerShotScript shot with a Rigidbody2D) from the
/// weapon. From a drag the shot is launched along the arc the sight line previewed; in a versus
/// auto-attack it is thrown at the target on a 45 degree arc. The rifle, the torpedo launcher and
/// the harpoon fire the same way and differ in their weapon code and launch effect.
/// </summary>
public class CannonScript : AngryWeapon
{
	/// <summary>
	/// Code the shots carry: its last digit is the kind of target (0 underwater, 1 water, 2 air)
	/// that takes the extra damage; the cannon's 3 matches none.
	/// </summary>
	protected virtual short WeaponCode
	{
		get { return 503; }
	}

	protected virtual void PlayLaunchEffect()
	{
		SpecialEffectsHelper.CannonEffect(mTransform.position, IsEnemy);
	}

	public override bool Attack()
	{
		if (!base.Attack())
		{
			return false;
		}
		// The same launch speed as simulatePath's preview, so the shot follows the sight line.
		tmpVector = mTransform.right * vectorsDiff.magnitude * Mathf.Exp(vectorsDiff.sqrMagnitude / mResilience) * 0.02f;
		Launch(tmpVector);
		return true;
	}

	public override bool Attack(GameObject target)
	{
		if (!base.Attack(target))
		{
			return false;
		}
		Launch(VelocityTo(target.transform.position));
		return true;
	}

	// Ballistic velocity that reaches point under this weapon's gravity: 45 degrees on level
	// ground, the vertical part corrected for a height difference. Without gravity it flies
	// straight at the speed of a full drag.
	private Vector3 VelocityTo(Vector3 point)
	{
		tmpVector = point - mTransform.position;
		tmpVector.z = 0f;
		float g = -gravity.y;
		if (g < 0.01f || Mathf.Abs(tmpVector.x) < 0.01f)
		{
			float fullDrag = mMaxTension > 0f ? mMaxTension : maxTesnion;
			float resilience = mResilience > 0f ? mResilience : rubberResilience;
			return tmpVector.normalized * fullDrag * Mathf.Exp(fullDrag * fullDrag / resilience) * 0.02f;
		}
		float vx = Mathf.Sqrt(g * Mathf.Abs(tmpVector.x) * 0.5f);
		float flightTime = Mathf.Abs(tmpVector.x) / vx;
		float vy = (tmpVector.y + 0.5f * g * flightTime * flightTime) / flightTime;
		return new Vector3(tmpVector.x < 0f ? -vx : vx, vy, 0f);
	}

	private void Launch(Vector3 velocity)
	{
		if (bulletPrefab == null)
		{
			return;
		}
		AchievementHandler.OnShot();
		tmpShotObj = ObjectsPool.Spawn(bulletPrefab, mTransform.position, Quaternion.AngleAxis(Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg, Vector3.forward));
		if (tmpShotObj == null)
		{
			return;
		}
		tmpPlayerShotScript = tmpShotObj.GetComponentInChildren<PlayerShotScript>();
		if (tmpPlayerShotScript == null)
		{
			return;
		}
		tmpPlayerShotScript.weapon = WeaponCode;
		tmpPlayerShotScript.damage = damage;
		tmpPlayerShotScript.extraDamage = extraDamage;
		tmpPlayerShotScript.criticalChance = criticalChance;
		tmpPlayerShotScript.isBreakThrough = IsBreakThrough;
		tmpPlayerShotScript.isFreeze = IsFreeze;
		tmpPlayerShotScript.isElectric = IsElectric;
		// Enemy shots go on the EnemyBullet layer and the player's on Bullet, so each hits the
		// other side.
		tmpPlayerShotScript.gameObject.layer = LayerMask.NameToLayer(IsEnemy ? "EnemyBullet" : "Bullet");
		tmpPlayerShotScript.InitShot(this);

		tmpRigidbody = tmpShotObj.GetComponentInChildren<Rigidbody2D>();
		if (tmpRigidbody != null)
		{
			// A free body falling with this weapon's gravity, the one the preview used.
			tmpRigidbody.simulated = true;
			tmpRigidbody.isKinematic = false;
			tmpRigidbody.gravityScale = Mathf.Abs(Physics2D.gravity.y) > 0.0001f ? gravity.y / Physics2D.gravity.y : 0f;
			tmpRigidbody.velocity = velocity;
			if (tmpPlayerShotScript.MoveScript != null)
			{
				tmpPlayerShotScript.MoveScript.SetSpeed(0f);
			}
		}
		else if (tmpPlayerShotScript.MoveScript != null)
		{
			// Without a body the shot goes straight along its facing.
			tmpPlayerShotScript.MoveScript.direction = Vector2.right;
			tmpPlayerShotScript.MoveScript.SetSpeed(velocity.magnitude);
			tmpPlayerShotScript.MoveScript.ResumeMovement();
		}
		PlayLaunchEffect();
	}
}
