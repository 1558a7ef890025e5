/*
 * Fires bursts from an enemy gun: each attack spawns a muzzle effect and fires a shot every
 * shootingRate seconds for shootingTime seconds, then waits cooldownBetweenAttacks before
 * CanAttack is true again. Timed Invoke calls flip the attacking and cooldown flags, and those
 * flags are the state that links Attack, Shoot and the reset methods. Each shot's aim is clamped
 * between the directions to the ship's top and bottom points.
 */
using System;
using UnityEngine;

public class MachineGunScript : WeaponScript
{
	/// <summary>
	/// With the defaults of 1 s each, a full cycle takes 2 s.
	/// </summary>
	public float GetFullCooldown {
		get {
			return cooldownBetweenAttacks + shootingTime;
		}
	}

	public override void ResetWeapon () {
		isAttackInCooldown = true;
		attacking = false;
		isShootInCooldown = false;
		// The first attack is held back by a random delay between zero and cooldownBetweenAttacks.
		Invoke ("ResetAttackCooldown", UnityEngine.Random.Range(0.0f, cooldownBetweenAttacks));
	}

	public override void Attack (bool isEnemy)
	{
		if (!this.attacking && CanAttack) {
			base.Attack (isEnemy);

			shootingEffect = QuickPool.ObjectsPool.Spawn ("EnemyMachineShot", transform.position, Quaternion.identity);
			if (!object.ReferenceEquals (shootingEffect, null)) {
				shootingEffect.transform.parent = transform;
			}
				
			this.attacking = true;

			// A zero delay fires the first shot at once; with shootingTime 1 and shootingRate 0.2
			// that gives about five or six shots per burst.
			InvokeRepeating ("Shoot", 0.0f, shootingRate);
			Invoke ("StopAttacking", shootingTime);
		}
	}

	private void StopAttacking () {
		CancelInvoke ("Shoot");

		this.attacking = false;

		isAttackInCooldown = true;
		Invoke ("ResetAttackCooldown", cooldownBetweenAttacks);

		if (!object.ReferenceEquals (shootingEffect, null)) {
			QuickPool.ObjectsPool.Despawn (shootingEffect);
		}
	}

	private void ResetShotCooldown () {
		isShootInCooldown = false;
	}

	private void ResetAttackCooldown () {
		isAttackInCooldown = false;
	}

	private void Shoot()
	{
		if (this.attacking && !isShootInCooldown) {

			// Blocks a second shot within one shootingRate interval.
			isShootInCooldown = true;
			Invoke ("ResetShotCooldown", shootingRate);

			// The gun returns to startRotation before its z angle is clamped. For example, offsets
			// (-1, 1) to the top point and (-1, -1) to the bottom point give 135 and -135; the
			// second is raised to 225, so z ends between 135 and 225 degrees.
			this.mTransform.localEulerAngles = startRotation;
			tempVector = (WeaponScript.shipTopPoint.transform.position - this.mTransform.position);
			minimumAngle = Mathf.Atan2 (tempVector.y, tempVector.x) * Mathf.Rad2Deg;
			tempVector = (WeaponScript.shipBottomPoint.transform.position - this.mTransform.position);
			maximumAngle = Mathf.Atan2 (tempVector.y, tempVector.x) * Mathf.Rad2Deg;
			if (maximumAngle < 0)
				maximumAngle += 360.0f;
			if (this.mTransform.eulerAngles.z < minimumAngle) {
				tempVector = this.mTransform.eulerAngles;
				tempVector.z = minimumAngle;
				this.mTransform.eulerAngles = tempVector;
			} else if (this.mTransform.eulerAngles.z > maximumAngle) {
				tempVector = this.mTransform.eulerAngles;
				tempVector.z = maximumAngle;
				this.mTransform.eulerAngles = tempVector;
			}
			// The spawn position gets a random vertical offset between yMin and yMax.
			GameObject tmpObj = QuickPool.ObjectsPool.Spawn (this.shotPrefab.gameObject, new Vector3(this.transform.position.x, this.transform.position.y + UnityEngine.Random.Range(this.yMin, this.yMax), this.transform.position.z), this.gameObject.transform.rotation);
			
			if (tmpObj != null) {
				EnemyShotScript tmpShot = tmpObj.GetComponent<EnemyShotScript>();
				
				if (tmpShot != null) {
					tmpShot.damage = this.damag;
					tmpShot.InitShot ();
					tmpShot.MoveScript.transform.rotation = this.transform.rotation;
					tmpShot.MoveScript.ResetSpeed ();
				}
				SpecialEffectsHelper.sfxManager.PlayMachineGunShot();
			}
		}
	}

	public override bool CanAttack {
		get {
			return !attacking && !isAttackInCooldown;
		}
	}
	public float yMax;
	public float yMin;
	[NonSerialized]
	public bool attacking;
	private bool isShootInCooldown;
	private bool isAttackInCooldown;
	public float cooldownBetweenAttacks = 1.0f;
	public float shootingTime = 1.0f;
	private GameObject shootingEffect;
}
