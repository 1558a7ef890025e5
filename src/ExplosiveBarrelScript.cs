using QuickPool;
using UnityEngine;

public class ExplosiveBarrelScript : BaseWeaponScript
{
	/// <summary>
	/// Spawns one pooled barrel that carries this weapon's damage and flags. It returns false when
	/// the base attack refuses.
	/// </summary>
	public override bool Attack()
	{
		if (!base.Attack())
		{
			return false;
		}
		AchievementHandler.OnShot();
		GameObject gameObject = ObjectsPool.Spawn(bulletPrefab, base.transform.position, base.transform.rotation);
		PlayerShotScript componentInChildren = gameObject.GetComponentInChildren<PlayerShotScript>();
		if (componentInChildren != null)
		{
			componentInChildren.damage = damage;
			componentInChildren.isBreakThrough = IsBreakThrough;
			// Enemy barrels go on the EnemyBullet layer and player barrels on Bullet, so
			// collisions pick the right side.
			componentInChildren.gameObject.layer = LayerMask.NameToLayer((!IsEnemy) ? "Bullet" : "EnemyBullet");
			componentInChildren.isFreeze = IsFreeze;
			componentInChildren.isElectric = IsElectric;
			componentInChildren.InitShot(this);
			// The cast assumes the bullet prefab's move script is a MoveExplosiveBarellScript; any
			// other type throws here.
			MoveExplosiveBarellScript moveExplosiveBarellScript = (MoveExplosiveBarellScript)componentInChildren.MoveScript;
			moveExplosiveBarellScript.isEnemy = IsEnemy;
			moveExplosiveBarellScript.StartMovement();
		}
		return true;
	}
}
