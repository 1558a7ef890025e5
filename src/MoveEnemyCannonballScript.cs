using UnityEngine;
using System.Collections;

/// <summary>
/// Enemy barrel or cannonball thrown leftward along an arc; the loop never ends, so the object must
/// be stopped or despawned from outside.
/// </summary>
public class MoveEnemyCannonballScript : MoveProjectileScript {

	public GameObject Target;
	
	private Transform Projectile;                   //Taking the projectile object as Transform

	[SerializeField]
	private bool isBossBarrel;

	[SerializeField]
	private bool isStaticShipBarrel;
	
	private float target_Distance;
	private float projectile_Velocity;
	private float Vx;
	private float Vy;
	private float elapse_time;
	private float rotationSpeed;
	
	public float firingAngle = 45f;        	//Calculation needed Parameters
	public float gravity = 9.8f;
	
	protected override void Update()
	{
		
	}

	private void Awake()
	{
		Projectile = transform;
	}
	
	public void StartMovement()
	{
		StartCoroutine(SimulateProjectile());
	}
	
	IEnumerator SimulateProjectile ()         //Following function is to define all
	{                          //the starting parameters needed to pass to formula
		// Signed x distance; positive when the projectile is to the right of the target.
		target_Distance = Projectile.position.x - Target.transform.position.x;


	
		if(isBossBarrel)
		{
			target_Distance *= 0.25f;
		}
		else if(isStaticShipBarrel)
		{
			target_Distance *= 0.5f;
		}
		
		target_Distance += UnityEngine.Random.Range(-0.3f, 0.7f);
		
		// Clamped to at least 1 so the velocity and rotation speed stay positive and finite.
		if(target_Distance < 1f)
		{
			target_Distance = 1f;
		}

		// An angle near zero makes sin(2a) near zero and the velocity blow up, hence the 5 degree
		// floor.
		if(firingAngle < 5f)
		{
			firingAngle = 5f;
		}

		//---------- Calculate the veloctiy needed to throw the object to the target at specified angle across the Horizon ------------
		projectile_Velocity = target_Distance / (Mathf.Sin(2f * firingAngle * Mathf.Deg2Rad) / gravity);		
		
		//--------- Extract the X  velocity usind cosine ---------
		Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);

		
		//-------- Extract the Y velocity using sine ---------
		Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);


		// Ordinary shots are capped at 6.5 horizontal speed; boss barrels are not.
		if(Vx > 6.5f && !isBossBarrel)
		{
			Vx = 6.5f;
		}


		// Turns 2 times the angle over the estimated flight time. Example: angle 45, distance 6.5,
		// Vx 6.5 gives 90 degrees per second.
		rotationSpeed = (2f * firingAngle) / (target_Distance / Vx); 

		elapse_time = 0f;
		
		while (true) 
		{
			// Vertical term is negated relative to the other arcs to match this object's local
			// axes.
			Projectile.Translate (Vx * Time.deltaTime, -(Vy - (gravity * elapse_time)) * Time.deltaTime, 0f);
			
			if(!isBossBarrel && !isStaticShipBarrel)
			{
				Projectile.Rotate(0f, 0f, rotationSpeed * Time.deltaTime);
			}
			
			elapse_time += Time.deltaTime;
			
			yield return null;
		}
	}
}
