/*
 * Drives one pooled player projectile from spawn to despawn: it applies damage and weapon effects
 * on trigger hits and then returns itself to the pool. InitShot must run after each spawn; it
 * caches components once, re-arms the collider and physics, picks the damage modifier and starts
 * the lifetime timer. OnTriggerEnter2D branches on the tag of what was hit (enemy, boss shield or
 * player) and on the shot's flags. It reports hits and despawns to the firing weapon script. Each
 * exit path ends in DespawnSelf, which restores the visuals before the object goes back to the
 * pool.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;
using QuickPool;
using SPStudios.Tools;
using System;

public class PlayerShotScript : MonoBehaviour {
	public Sprite[] shotSprites;
	/// <summary>
	/// Weapon ids compared with the weapon field: 508 selects the percentage-damage Tesla rules,
	/// and 500 to 503 select which hit explosion plays.
	/// </summary>
	private const short CANNON_WEAPON = 503;
	private const short RIFLE_WEAPON = 502;
	private const short TORPEDO_WEAPON = 500;
	private const short HARPOON_WEAPON = 501;
	private const short TESLA_WEAPON = 508;

	/// <summary>
	/// Lowered to half by DecreaseBreakThroughCount once the first break-through hit has landed.
	/// </summary>
	public float damage = 1;

	public float lifeTime = 10;
	public float extraDamage = 0;
	public float criticalChance;

	public bool isPlayerRocket = false;
	public bool isBreakThrough = false;
	public bool isFreeze = false;
	public bool isElectric = false;
	public bool isLastShotInLvl = false;

	public short weapon;

	private SpriteRenderer[] projectileSprites;

	public LayerMask ElectricDamageLayers;

	/// <summary>
	/// Hits a break-through shot has left; InitShot sets it to 3 for non-Tesla break-through shots,
	/// and the shot stops when it reaches 0.
	/// </summary>
	private int breakThroughCount = 0;

	[SerializeField]
	private TrailRenderer trail;

	[SerializeField]
	private ParticleSystem particle;
	/// <summary>
	/// Pooled trail that InitShot attaches to break-through shots; DespawnSelf detaches it so it
	/// can fade out and return to the pool through breakThruReturn.
	/// </summary>
	private SmoothTrail breakThroughTrail;
	private ReturnParticleSysToPool breakThruReturn;

	/// <summary>
	/// When true, the pooled root, mover, rigidbody and sprites sit on the parent object, so
	/// lookups and the final despawn target transform.parent.
	/// </summary>
	public bool IsMoveScriptInParent;
	private BaseMoveScript moveScript;
	public BaseMoveScript MoveScript {
		get { return moveScript; }
	}

	/// <summary>
	/// Passed to HealthScript.Damage: 1 for freeze, 2 for non-Tesla break-through, 3 for electric,
	/// otherwise 0, chosen in that order of precedence by InitShot.
	/// </summary>
	private int modifier;
	private bool isInit = false;

	private BoxCollider2D mCollider;
	private Rigidbody2D rigidBody;
	private bool haveRigidBody;

	/// <summary>
	/// Counts down one break-through hit and parks the shot once none are left; only has an effect
	/// when isBreakThrough is set.
	/// </summary>
	public void DecreaseBreakThroughCount()
	{
		if (isBreakThrough) {
			// The check runs before the decrement, so only the first hit is at full damage: with
			// damage 10, hits deal 10, then 5, then 5, because the enemy branch applies damage
			// before calling this.
			if (breakThroughCount == 3) {
				damage *= 0.5f;
			}
			
			breakThroughCount--;
			// After the third hit the shot freezes and turns invisible but stays alive briefly, so
			// the trail stops emitting before the object is pooled.
			if (breakThroughCount == 0) {
				moveScript.Stop();
				mCollider.enabled = false;
				for (int i = 0; i < projectileSprites.Length; i++) {
					projectileSprites[i].enabled = false;
				}
				if (breakThroughTrail != null) {
					breakThroughTrail.Emit = false;
				}
				weaponScript.ShotFromRoundDespawned ();
				// This delay comes after the trail emission is switched off; DespawnSelf cancels
				// the pending lifetime timer when it runs.
				Invoke ("DespawnSelf", 0.4f);
			}
		}
	}

	/// <summary>
	/// Static, so Tesla damage dealt to a boss during the tutorial adds up across all shots until
	/// it reaches 2.
	/// </summary>
	private static float bossTeslaDmg = 0;

	/// <summary>
	/// Static scratch references shared by every shot; tmpHealth is also read later in the same hit
	/// to keep the electric chain off the target that was struck directly.
	/// </summary>
	private static HealthScript tmpHealth;
	private static EnemyScript tmpEnemy;
	private BaseWeaponScript weaponScript;
	/// <summary>
	/// Prepares a freshly spawned shot; the components are cached only on the first call, while the
	/// collider, the physics and the timer are reset on each call. OnTriggerEnter2D reads
	/// mCollider, so this must run before any hit.
	/// </summary>
	public void InitShot(BaseWeaponScript wep)
	{
		if (!isInit) {
			if (IsMoveScriptInParent) {
				projectileSprites = transform.parent.GetComponentsInChildren<SpriteRenderer> ();
				moveScript = gameObject.GetComponentInParent<BaseMoveScript> ();
				rigidBody = gameObject.GetComponentInParent<Rigidbody2D> ();
			} else {
				projectileSprites = GetComponentsInChildren<SpriteRenderer> ();
				moveScript = gameObject.GetComponent<BaseMoveScript> ();
				rigidBody = gameObject.GetComponent<Rigidbody2D> ();
			}
			mCollider = GetComponent<BoxCollider2D> ();
			// A plain reference check, cached once so the hit paths can skip disabling physics on
			// shots that have no Rigidbody2D.
			haveRigidBody = !ReferenceEquals(rigidBody, null);
			isInit = true;
		}
		weaponScript = wep;
		mCollider.enabled = true;
		if(haveRigidBody)rigidBody.simulated = true;
		if (isPlayerRocket && SecPlayerPrefs.SecurePlayerPrefs.HasKey ("CurrentRocketPowerColor")) {
			int clr = SecPlayerPrefs.SecurePlayerPrefs.GetInt ("CurrentRocketPowerColor");
			// Stored colour indices above 9 fall back to 9, so shotSprites needs at least ten
			// entries for rockets.
			if (clr > 9) {
				clr = 9;
			}
			GetComponent<SpriteRenderer> ().sprite = shotSprites [clr];
		}

		if (isFreeze)
			modifier = 1;
		else if (isBreakThrough && weapon!=TESLA_WEAPON) {
			breakThroughCount = 3;
			if(trail!=null)
				trail.enabled = false;

			// The trail is spawned at the shot's position and parented to it so it follows; the
			// ordinary trail is switched off above so the two don't overlap.
			GameObject trailObj = ObjectsPool.Spawn ("BreakThroughTrail", transform.position, Quaternion.identity);
			if (trailObj != null) {
				trailObj.transform.parent = this.transform;

				breakThroughTrail = trailObj.GetComponent<SmoothTrail> ();
				if (breakThroughTrail != null) {
					breakThroughTrail.Emit = true;
				}
				breakThruReturn = trailObj.GetComponent<ReturnParticleSysToPool> ();
				
			}
			modifier = 2;
		} else if (isElectric)
			modifier = 3;
		else
			modifier = 0;
		// Break-through shots rely on the pooled trail instead of the particle system.
		if (!isBreakThrough && particle != null) {
			particle.Play (true);
		}
		// Lifetime fallback: the shot despawns after lifeTime seconds even if it never hits or
		// leaves the screen.
		Invoke ("DespawnSelf", lifeTime);
	}

	/// <summary>
	/// Returns the shot to the pool. It cancels all pending DespawnSelf timers first, so an earlier
	/// lifetime or hit timer can't despawn the object after it has been reused.
	/// </summary>
	private void DespawnSelf()
	{
		CancelInvoke ("DespawnSelf");
		// The trail is unparented before the shot is pooled so it stays in the world and returns
		// itself after its own delay.
		if (isBreakThrough && breakThroughTrail != null) {
			breakThroughTrail.Emit = false;
			breakThroughTrail.transform.parent = null;
			breakThruReturn.InitEffect ();
		}

		// The hit paths hide the sprites; they are re-enabled here so the next spawn of this
		// pooled object is visible.
		for (int i = 0; i < projectileSprites.Length; i++) {
			projectileSprites[i].enabled = true;
		}
		if(trail!=null)
			trail.enabled = true;

		ObjectsPool.Despawn (IsMoveScriptInParent?transform.parent.gameObject:gameObject);
	}

	void OnTriggerEnter2D(Collider2D otherCollider)
	{
		// Player rockets never take part in trigger hits, and a disabled collider means this shot
		// has already finished its hit.
		if (isPlayerRocket || !mCollider.enabled) return;
		if (otherCollider.CompareTag ("Enemy") || otherCollider.CompareTag("GreenCircleEnemy")) {
			tmpHealth = otherCollider.GetComponentInParent<HealthScript> ();
			if(tmpHealth!=null)
			{
				// Tesla damage is a share of the target's current hp, not the damage field: a
				// non-boss with hp 50 takes 12 (24%), and a boss with hp 300 takes 3 (1%). The
				// shot then despawns at once with no effects.
				if(weapon == TESLA_WEAPON) {
					if(!tmpHealth.isBoss) {
						tmpHealth.Damage(tmpHealth.hp*0.24f, 0, weapon, modifier);	
					} else {
						tmpHealth.Damage(tmpHealth.hp*0.01f, 0, weapon, modifier);	
						if(SpecialEffectsHelper.currentTutorial == 8) {
							bossTeslaDmg+=tmpHealth.hp*0.01f;
							// Once tutorial Tesla damage on a boss totals at least 2, the boss's
							// time restore starts, the lesson is saved as learned and the tutorial
							// counter is cleared.
							if(bossTeslaDmg>=2) {
								otherCollider.GetComponentInParent<BossScript>().StartTimeRestore();
								SecPlayerPrefs.SecurePlayerPrefs.SetInt("tesla_is_learned_boss", 1);
								SpecialEffectsHelper.currentTutorial = -1;
							}
						}
					}
					DespawnSelf();
					return;
				}
				// Ordinary hit: damage plus extraDamage with the modifier chosen in InitShot, and
				// the firing weapon is told the round hit.
				tmpHealth.Damage(damage, extraDamage, weapon, modifier);
				weaponScript.ShotFromRoundHit = true;
				// A boss hit disables the collider even for break-through shots, so one shot lands
				// on a boss only once while it keeps flying.
				if(tmpHealth.isBoss)
					mCollider.enabled = false;
			}

			// Electric hits look within radius 10 and deal half damage to up to 3 other non-boss
			// enemies that are on camera and alive, drawing a chain from the struck collider to
			// each one.
			if(isElectric) {
				int chainCount = 0;
				Collider2D[] hitColliders=Physics2D.OverlapCircleAll(transform.position, 10, ElectricDamageLayers);
				for(int i = 0; i < hitColliders.Length; i++) {
					tmpEnemy = hitColliders[i].GetComponentInParent<EnemyScript>();
					HealthScript nearbyHealth=hitColliders[i].GetComponentInParent<HealthScript>();
					// tmpHealth is excluded so the directly hit enemy doesn't also take chain
					// damage; it can be null when the struck object had no HealthScript.
					if(nearbyHealth!=null && !nearbyHealth.isBoss && !nearbyHealth.Equals(tmpHealth) && tmpEnemy!=null && tmpEnemy.IsOnCamera && !tmpEnemy.Dead) {
						nearbyHealth.Damage(damage/2, 0, TESLA_WEAPON, 3);
						GameObject electricChainObj = ObjectsPool.Spawn ("ElectricChain", Vector3.zero, Quaternion.identity);
						electricChainObj.transform.parent = otherCollider.transform;
						electricChainObj.transform.localPosition = Vector3.zero;
						ElectricChainScript electricChain = electricChainObj.GetComponent<ElectricChainScript>();
						if(electricChain != null) {
							electricChain.InitChain(otherCollider.transform, tmpEnemy.GetBodyTransform());
						}
						chainCount++;
					}
					// The cap is checked after each collider, so colliders that don't qualify
					// don't count toward the 3.
					if(chainCount==3)break;
				}
			} else if(isFreeze) {
				tmpEnemy=otherCollider.GetComponentInParent<EnemyScript>();
				if(tmpEnemy!=null) {
					tmpEnemy.Freeze(2f);
				}
			} else if(isBreakThrough && weapon != TESLA_WEAPON) {
				DecreaseBreakThroughCount();
			}
			// Non-break-through shots disable their collider right away so a second overlapping
			// enemy can't be hit in the same flight.
			if(!isBreakThrough)
				mCollider.enabled = false;
			
			if(weapon == TORPEDO_WEAPON) 
				SpecialEffectsHelper.TorpedoHitExplosion(transform.position, false, false);
			else if(weapon == CANNON_WEAPON) 
				SpecialEffectsHelper.CannonHitExplosion(transform.position);
			else if(weapon == RIFLE_WEAPON) 
				SpecialEffectsHelper.SniperHitExplosion(transform.position);
			else if(weapon == HARPOON_WEAPON) 
				SpecialEffectsHelper.HarpoonHitExplosion(transform.position);
			// Stops and hides the shot but delays the despawn 0.6 s so the particle emission can
			// die out instead of vanishing.
			if(!isBreakThrough) {
				moveScript.Stop();
				if(haveRigidBody)rigidBody.simulated = false;
				for (int i = 0; i < projectileSprites.Length; i++) {
					projectileSprites[i].enabled = false;
				}
				if(particle!=null)
					particle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
				weaponScript.ShotFromRoundDespawned ();
				Invoke ("DespawnSelf", 0.6f);
			}
			if(isLastShotInLvl) {
				// The catch handles the null reference thrown when the hit collider has no
				// RocketTargerMarker, leaving the bullet-time target unchanged.
				try {
					Singletons.Get<SpecialEffectsHelper>().ChangeBulletTimeTrackingObj(otherCollider.GetComponent<RocketTargerMarker>().transform);
				}
				catch(NullReferenceException) {
					
				}
			}
		} else if(otherCollider.CompareTag("BossShield"))
		{
			// Shield hits deal no damage and don't report to the weapon; the shot only explodes,
			// freezes, hides and despawns after 0.4 s.
			if(weapon == TORPEDO_WEAPON) 
				SpecialEffectsHelper.TorpedoHitExplosion(transform.position, false, false);
			else if(weapon == CANNON_WEAPON) 
				SpecialEffectsHelper.CannonHitExplosion(transform.position);
			else if(weapon == RIFLE_WEAPON) 
				SpecialEffectsHelper.SniperHitExplosion(transform.position);
			else if(weapon == HARPOON_WEAPON) 
				SpecialEffectsHelper.HarpoonHitExplosion(transform.position);
			moveScript.Stop();
			if(haveRigidBody)rigidBody.simulated = false;
			for (int i = 0; i < projectileSprites.Length; i++) {
				projectileSprites[i].enabled = false;
			}
			Invoke ("DespawnSelf", 0.4f);
		}
		else if (otherCollider.CompareTag("Player")) {
			// Tesla shots are left out of the hit report here, as in the enemy path, where they
			// return before the report.
			if(weapon!=TESLA_WEAPON)
				weaponScript.ShotFromRoundHit = true;
			if(isBreakThrough && weapon != TESLA_WEAPON)
				DecreaseBreakThroughCount();

			// The torpedo explosion gets true when the shot's y rotation is above 100 degrees;
			// weapons other than these four use the generic explosion.
			if(weapon == TORPEDO_WEAPON) 
				SpecialEffectsHelper.TorpedoHitExplosion(transform.position, transform.eulerAngles.y>100, false);
			else if(weapon == CANNON_WEAPON) 
				SpecialEffectsHelper.CannonHitExplosion(transform.position);
			else if(weapon == RIFLE_WEAPON) 
				SpecialEffectsHelper.SniperHitExplosion(transform.position);
			else if(weapon == HARPOON_WEAPON) 
				SpecialEffectsHelper.HarpoonHitExplosion(transform.position);
			else
				SpecialEffectsHelper.HitExplosion(gameObject.transform.position);
			if(!isBreakThrough) {
				// A Tesla shot hitting the player despawns immediately with no delayed fade.
				if(weapon == TESLA_WEAPON) {
					DespawnSelf();
					return;
				}
				mCollider.enabled = false;
				moveScript.Stop();
				if(haveRigidBody)rigidBody.simulated = false;
				for (int i = 0; i < projectileSprites.Length; i++) {
					projectileSprites[i].enabled = false;
				}
				if(particle!=null)
					particle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
				weaponScript.ShotFromRoundDespawned ();
				Invoke ("DespawnSelf", 0.6f);
			}
		}
	}

	/// <summary>
	/// Fires when the shot leaves every camera's view.
	/// </summary>
	void OnBecameInvisible()
	{
		//hide those of our projectiles that go out of the screen
		if(weapon!=TESLA_WEAPON)
			weaponScript.ShotFromRoundDespawned ();
		// Player rockets are skipped here and wait for their lifetime timer; other shots stop
		// emitting and are pooled after 1 s.
		if (!isPlayerRocket) { //probably this is the player's projectile, lets return it to the pool
			if(isBreakThrough && breakThroughTrail!=null) {
				breakThroughTrail.Emit = false;
			}
			if(particle!=null)
				particle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
			Invoke("DespawnSelf", 1);
		}
	}
}
