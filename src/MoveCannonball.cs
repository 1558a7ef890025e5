using UnityEngine;
using System.Collections;

/// <summary>
/// Ballistic cannonball fired at 45 degrees towards Target, until isStopped is set.
/// </summary>
public class MoveCannonball : MoveProjectileScript {

	public GameObject Target;
	public bool isEnemy;

	private Transform Projectile;             	//Taking the projectile object as Transform
	private float firingAngle = 45f;        	//Calculation needed Parameters
	private float gravity = 9.8f;
	
	/// <summary>
	/// Empty override so the base movement does not move the ball again on top of the arc.
	/// </summary>
	protected override void Update()
	{
		
	}
	
	private void Awake()
	{
		Projectile = transform;
	}

	public void StartMovement()
	{
		isStopped = false;
		StartCoroutine(SimulateProjectile());
	}
	
	IEnumerator SimulateProjectile ()         //Following function is to define all
	{                          //the starting parameters needed to pass to formula
		Projectile.transform.rotation = Quaternion.identity;             
		
		float target_Distance = Vector3.Distance (Projectile.position, Target.transform.position);

		// When firing down onto a target more than 1 unit lower, the aimed distance is cut to
		// three quarters, since the drop adds range.
		if(Projectile.position.y - Target.transform.position.y > 1f)
		{
			target_Distance *= 0.75f;
		}

		
		//---------- Calculate the veloctiy needed to throw the object to the target at specified angle across the Horizon ------------
		float projectile_Velocity = target_Distance / (Mathf.Sin(2f * firingAngle * Mathf.Deg2Rad) / gravity);		
		
		//--------- Extract the X  velocity usind cosine ---------
		float Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
		// Enemy balls fly left, so only the horizontal velocity is flipped.
		if(isEnemy)
		{
			Vx *= -1f;
		}
		
		//-------- Extract the Y velocity using sine ---------
		float Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);
		
		float elapse_time = 0f;

		while (!isStopped) 
		{
		    // Vertical speed falls by gravity times elapsed time, giving a parabola; the loop ends
		    // only through isStopped.
		    Projectile.Translate (Vx * Time.deltaTime, (Vy - (gravity * elapse_time)) * Time.deltaTime, 0f);
			
			elapse_time += Time.deltaTime;
			
			yield return null;
		}
	}
}
