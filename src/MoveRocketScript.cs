/*
 * Flies a physics-driven rocket through a short list of waypoints toward its Target. On trigger
 * contact it deals direct and splash damage, plays the explosion and returns itself and its smoke
 * trail to the pool. FixedUpdate does nothing until SetRocketWaypoints has filled the waypoints
 * and set canMove, and a hit or a missing Target clears canMove again. The last waypoint is not
 * fixed but follows the Target on each physics step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SPStudios.Tools;

public class MoveRocketScript : MonoBehaviour
{
	protected Vector2 movement;
	public float MaxSpeed;
	public GameObject Target;
	
	protected int currentWayPointIdx;
	
	protected List<Vector3> Points;

	protected List<Vector3> trajectoryPoints;

	protected ParticleSystem smokeTrail;

	protected Rigidbody2D rocketRigid;
	protected Transform rocketTransform;
	protected float rotationSpeed = 2f;
	protected float deflection;
	protected float dist;
	protected Vector3 CurrentWaypoint;
	protected Vector3 tempEulerAngle;
	protected Vector2 direction;
	protected Vector2 desiredVelocity;
	protected Vector2 steeringForce;
	protected Quaternion rot;
	protected ReturnParticleSysToPool smokeReturnToPoolScript;
	protected bool canMove;
	public LayerMask SplashLayerMask;
	public bool MPOpponentRocket;

	public float splashRadius = 3.2f;
	public float splashDmgPercent = 0.35f;

	/// <summary>
	/// Weapon codes passed to Damage: the first when the rocket is to the right of the hit object,
	/// the second otherwise.
	/// </summary>
	static int ROCKET_WEAPON = 505;
	static int ROCKET_LEFT_WEAPON = 507;

	private void Awake()
	{
		Points = new List<Vector3>();
		rocketRigid = GetComponent<Rigidbody2D>();
		rocketTransform = transform;
	}
	
	public virtual void SetRocketWaypoints()
	{


		tempEulerAngle = Vector3.zero;
		Points.Clear();			// to work with random

		GameObject smokeTrailObj = QuickPool.ObjectsPool.Spawn("RocketSmokeTrail", rocketTransform.position, rocketTransform.rotation);
		if(smokeTrailObj != null)
		{
			smokeTrail = smokeTrailObj.GetComponentInChildren<ParticleSystem>();
			smokeTrail.transform.parent.parent = rocketTransform;
			smokeTrail.Play(true);
			smokeReturnToPoolScript = smokeTrailObj.GetComponent<ReturnParticleSysToPool>();
		}

		// The first waypoint sits 1 right and 1.5 up from launch. The second lies 3 to 6 further
		// right at a random height from -5 to 3, raised to -1.5 if lower, so a roll of -4 becomes
		// -1.5.
		Vector3 p0 = new Vector3(rocketTransform.position.x + 1f,
				rocketTransform.position.y + 1.5f, rocketTransform.position.z);

		Points.Add(p0);

		p0 = new Vector3(p0.x + UnityEngine.Random.Range(3f, 6f),
			UnityEngine.Random.Range(-5f, 3f), rocketTransform.position.z);

		if(p0.y < -1.5)
		{
			p0.y = -1.5f;
		}
		Points.Add(p0);

		trajectoryPoints = Points;
		currentWayPointIdx = 0;
		CurrentWaypoint = trajectoryPoints[0];
		canMove = true;
	}
	
	protected virtual void FixedUpdate()
	{
		if(!canMove)
		{
			return;
		}

		if(Target == null)
		{
			if(smokeTrail != null)
			{
				smokeTrail.Stop();
				smokeTrail.transform.parent.parent = null;
				smokeReturnToPoolScript.InitEffect();
			}

			QuickPool.ObjectsPool.Despawn(rocketTransform.gameObject);

			canMove = false;
			SpecialEffectsHelper.RocketHitExplosion(gameObject.transform.position);


			return;
		}

		// On the last waypoint the aim point is refreshed from the Target each step, shifted left
		// on x by deflection.
		if (currentWayPointIdx == trajectoryPoints.Count - 1) // last trajectory waypoint	 
		{
			CurrentWaypoint.x = Target.transform.position.x - deflection;
			CurrentWaypoint.y = Target.transform.position.y;
		}

		// The rocket is snapped to face the waypoint and then blended back from its previous
		// rotation by rotationSpeed times the step time, so with the default 2 and a 0.02 step it
		// turns 4 percent of the way each step.
		rot = rocketTransform.rotation;

		direction = (CurrentWaypoint - rocketTransform.position).normalized;
		tempEulerAngle.z = Mathf.Atan2(CurrentWaypoint.y - rocketTransform.position.y,
			CurrentWaypoint.x - rocketTransform.position.x) * Mathf.Rad2Deg;
		rocketTransform.eulerAngles = tempEulerAngle;

		rocketTransform.rotation = Quaternion.Lerp(rot, rocketTransform.rotation, rotationSpeed * Time.deltaTime);

		desiredVelocity = direction * MaxSpeed;

		// The force is the gap between MaxSpeed along the heading and the current velocity, so it
		// shrinks as the rocket reaches that velocity.
		steeringForce = desiredVelocity - rocketRigid.velocity;
		
		dist = (rocketTransform.position - CurrentWaypoint).sqrMagnitude;
		// The next waypoint is taken once the rocket is within about 0.71 units (squared distance
		// 0.5), and never past the last one.
		if (dist <= 0.5f && currentWayPointIdx < trajectoryPoints.Count - 1)
		{
			currentWayPointIdx++;
			CurrentWaypoint = trajectoryPoints[currentWayPointIdx];
		}
		
		rocketRigid.AddForce(steeringForce);
	}
		
	private void OnTriggerEnter2D(Collider2D otherCollider) 
	{
		// An opponent's rocket in multiplayer reacts only to the Player and ignores every other
		// contact.
		if(MPOpponentRocket)
		{
			if(otherCollider.CompareTag("Player"))
			{
				SpecialEffectsHelper.RocketHitExplosion(rocketTransform.position);
				PlayerShotScript shotScript = GetComponent<PlayerShotScript>();
				otherCollider.GetComponentInParent<PlayerScript>().Damage(shotScript.damage);
				
				if(smokeTrail != null)
				{
					smokeTrail.Stop();
					smokeTrail.transform.parent.parent = null;
				}
				
				if(smokeReturnToPoolScript != null)
				{
					smokeReturnToPoolScript.InitEffect();
				}
				
				canMove = false;
				QuickPool.ObjectsPool.Despawn(rocketTransform.gameObject);
			}
			
			return;
		}

		SpecialEffectsHelper.RocketHitExplosion(rocketTransform.position);

		PlayerShotScript rocketScript = GetComponent<PlayerShotScript>();

		// A collider tagged Enemy takes the direct hit; any other contact damages the Target
		// instead when it still exists.
		int hitCounter = 0;
		if(otherCollider.CompareTag("Enemy"))
		{
			HealthScript healthScript = otherCollider.GetComponentInParent<HealthScript>();
			if (healthScript != null) 
			{
				if(rocketTransform.position.x > otherCollider.transform.position.x)
				{
					healthScript.Damage(rocketScript.damage, rocketScript.extraDamage, ROCKET_WEAPON);
				}
				else
				{
					healthScript.Damage(rocketScript.damage, rocketScript.extraDamage, ROCKET_LEFT_WEAPON);
				}
				++hitCounter;
			}
		}
		else if(Target != null)
		{
			HealthScript healthScript = Target.GetComponentInParent<HealthScript>();
			if (healthScript != null) 
			{
				if(rocketTransform.position.x > Target.transform.position.x)
				{
					healthScript.Damage(rocketScript.damage, rocketScript.extraDamage, ROCKET_WEAPON);
				}
				else
				{
					healthScript.Damage(rocketScript.damage, rocketScript.extraDamage, ROCKET_LEFT_WEAPON);
				}
				++hitCounter;
			}
		}

		canMove = false;
		
		// Splash damages every non-boss HealthScript on colliders within splashRadius at
		// splashDmgPercent of the damage, so 100 damage gives 35 with the defaults; a directly hit
		// non-boss enemy on SplashLayerMask is damaged again here.
		Collider2D[] enemiesNearby = Physics2D.OverlapCircleAll(rocketTransform.position, splashRadius, SplashLayerMask);
		
		for(int i = 0; i < enemiesNearby.Length; i++)
		{
			HealthScript healthScript = enemiesNearby[i].GetComponentInParent<HealthScript>();
			if (healthScript != null && !healthScript.isBoss) 
			{
				if(rocketTransform.position.x > enemiesNearby[i].transform.position.x)
				{
					healthScript.Damage(rocketScript.damage * splashDmgPercent, rocketScript.extraDamage, ROCKET_WEAPON);
				}
				else
				{
					healthScript.Damage(rocketScript.damage * splashDmgPercent, rocketScript.extraDamage, ROCKET_LEFT_WEAPON);
				}
				++hitCounter;
			}
		}

		
		// On the level's last shot, bullet time follows the hit collider's target marker; a
		// collider without one leaves tracking unchanged.
		if(rocketScript.isLastShotInLvl)
		{
			try
			{
				Singletons.Get<SpecialEffectsHelper>().ChangeBulletTimeTrackingObj(otherCollider.GetComponent<RocketTargerMarker>().transform);
			}
			catch(NullReferenceException) {}
		}


		
		if (smokeTrail != null) 
		{
			smokeTrail.Stop();
			smokeTrail.transform.parent.parent = null;
			smokeReturnToPoolScript.InitEffect();
		}
		
		QuickPool.ObjectsPool.Despawn(rocketTransform.gameObject);
	}
}
