using UnityEngine;
using System.Collections;

/// <summary>
/// Enemy torpedo that leaps towards the player along an arc, rotating as it goes; it never stops by
/// itself.
/// </summary>
public class MoveEnemyTorpedoScript : MoveProjectileScript {

	public GameObject Target;

	private Transform Projectile;                   //Taking the projectile object as Transform
	
	private float target_Distance;
	private float yDist;
	private float projectile_Velocity;
	private float Vx;
	private float Vy;
	private float elapse_time;
	private float rotationSpeed;
	private float rotationOffset;
	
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
		Target = SpecialEffectsHelper.playerScript.gameObject;
		StartCoroutine(SimulateProjectile());
	}
	
	IEnumerator SimulateProjectile ()         //Following function is to define all
	{                          //the starting parameters needed to pass to formula
		// Aims 2 units past the player's x, then shortens the range by the height the player is
		// above the torpedo.
		target_Distance = Projectile.position.x - Target.transform.position.x + 2f;

		yDist = Target.transform.position.y - Projectile.position.y;

		target_Distance -= yDist;
		
		
		if(target_Distance < 1f)
		{
			target_Distance = 1f;
		}

		// Launch angle taken from the current z rotation less 180, plus 20; floored at 10 so the
		// velocity stays finite.
		firingAngle = 20f + Projectile.eulerAngles.z - 180f;

		if(firingAngle < 10f)
		{
			firingAngle = 10f;
		}


		//---------- Calculate the veloctiy needed to throw the object to the target at specified angle across the Horizon ------------
		projectile_Velocity = target_Distance / (Mathf.Sin(2f * firingAngle * Mathf.Deg2Rad) / gravity);		
		
		//--------- Extract the X  velocity usind cosine ---------
		Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);

		
		//-------- Extract the Y velocity using sine ---------
		Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);
		


		elapse_time = 0f;

		// Offset of the current rotation from 180; eulerAngles.z is never negative, so only the
		// else branch runs.
		rotationOffset = Projectile.eulerAngles.z;
		if(rotationOffset < 0)
		{
			rotationOffset = 180f - rotationOffset;
		}
		else
		{
			rotationOffset -= 180f;
		}

		// Spreads the turn over the estimated flight time, target_Distance divided by Vx.
		rotationSpeed = (firingAngle + rotationOffset) / (target_Distance / Vx); 

		while (true) 
		{
			Projectile.Translate (Vx * Time.deltaTime, (Vy - (gravity * elapse_time)) * Time.deltaTime, 0f);
			
			Projectile.Rotate(0f, 0f, -rotationSpeed * Time.deltaTime);
			
			elapse_time += Time.deltaTime;
			
			yield return null;
		}
	}
}
