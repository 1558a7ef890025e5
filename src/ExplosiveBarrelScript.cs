/*
 * Fires an explosive barrel. Once the base attack check passes, it spawns the pooled projectile at
 * the weapon's position and rotation, copies damage and effect flags onto its shot, and starts the
 * barrel's movement.
 */
using QuickPool;
using UnityEngine;

public class ExplosiveBarrelScript : BaseWeaponScript
{
	public override bool Attack()
	{
		if (!base.Attack())
		{
			return false;
		}
		AchievementHandler.OnShot();
		GameObject barrel = ObjectsPool.Spawn(bulletPrefab, base.transform.position, base.transform.rotation);
		PlayerShotScript shot = barrel.GetComponentInChildren<PlayerShotScript>();
		if (shot != null)
		{
			shot.damage = damage;
			shot.isBreakThrough = IsBreakThrough;
			shot.gameObject.layer = LayerMask.NameToLayer((!IsEnemy) ? "Bullet" : "EnemyBullet");
			shot.isFreeze = IsFreeze;
			shot.isElectric = IsElectric;
			shot.InitShot(this);
			// The cast requires the shot's MoveScript to be a MoveExplosiveBarellScript; any other
			// type throws InvalidCastException.
			MoveExplosiveBarellScript moveExplosiveBarellScript = (MoveExplosiveBarellScript)shot.MoveScript;
			moveExplosiveBarellScript.isEnemy = IsEnemy;
			moveExplosiveBarellScript.StartMovement();
		}
		return true;
	}
}
