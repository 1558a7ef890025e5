using UnityEngine;
using System.Collections;
using SPStudios.Tools;

/// <summary>
/// Barrel flies on an arc, dives under the water, surfaces, then hands over to the forward movement
/// script.
/// </summary>
public class MoveExplosiveBarellScript : BaseMoveScript
{
	public bool isEnemy;
	
	private Transform Projectile;             //Taking the projectile object as Transform
	public float firingAngle = 45f;          //Calculation needed Parameters
	public float gravity = 9.8f;
	private float Vy;
	private float elapse_time;
	private float grav;
	public float target_Distance = 1.5f;
	
	// -1 - arc flight; 1 - surfacing; 0 - moves forward
	private int stage;
	
	private MoveProjectileScript forwardMoveScript;
	
	private bool splashAudioPlayed;
	
	private void Awake()
	{
		Projectile = transform;
		
		forwardMoveScript = GetComponent<MoveProjectileScript>();
	}
	
	public void StartMovement()
	{
		isStopped = false;
		
		if(isEnemy)
		{
			forwardMoveScript.direction = Vector2.left;
		}
		else
		{
			forwardMoveScript.direction = Vector2.right;
		}
		
		StartCoroutine(SimulateProjectile());
	}
	
	IEnumerator SimulateProjectile ()         //Following function is to define all
	{                          //the starting parameters needed to pass to formula
		// Forward movement is off during the arc and dive, and on again only once the barrel has
		// surfaced.
		forwardMoveScript.enabled = false;
		
		stage = -1;
		
		grav = gravity;
		
		splashAudioPlayed = false;
		
		//---------- Calculate the veloctiy needed to throw the object to the target at specified angle across the Horizon ------------
		float projectile_Velocity = target_Distance / (Mathf.Sin(2f * firingAngle * Mathf.Deg2Rad) / gravity);		
		
		//--------- Extract the X  velocity usind cosine ---------
		float Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
		
		
		if(isEnemy)
		{
			Vx *= -1f;
		}
		
		//-------- Extract the Y velocity using sine ---------
		Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);
		
		
		elapse_time = 0f;
		
		// The coroutine ends on reaching stage 0, when Update hands movement to forwardMoveScript.
		while (stage != 0 && !isStopped) 
		{
			if(stage < 0)
			{
				Projectile.Translate (Vx * Time.deltaTime, (Vy - (grav * elapse_time)) * Time.deltaTime, 0f);
			}
			else
			{
				// Surfacing: 70 percent horizontal speed and a rising speed that grows, since
				// gravity is added here.
				Projectile.Translate (Vx * 0.7f * Time.deltaTime, (Vy + grav * elapse_time) * Time.deltaTime, 0f);
			}
			
			elapse_time += Time.deltaTime;
			
			yield return null;
		}
	}

	protected override void Update()
	{
		if(stage < 0)
		{
			
			// Splash sound plays once, when the barrel first drops below -1.
			if(Projectile.position.y < -1f  && !splashAudioPlayed)
			{
				Singletons.Get<SfxManager>().PlayWaterSplashEffect();
				splashAudioPlayed = true;
			}
			
			// At -1.8 the dive turns to surfacing with timing restarted, half the vertical speed
			// and 30 percent gravity.
			if(Projectile.position.y <= -1.8f)
			{
				stage = 1;
				elapse_time = 0f;
				Vy *= 0.5f;
				grav *= 0.3f;
			}
		}
		else if(stage > 0)
		{
			// Surfacing ends above -1.3; the stage switch stops the coroutine on its next step.
			if(Projectile.position.y > -1.3f)
			{
				stage = 0;
				if(forwardMoveScript != null)
				{
					forwardMoveScript.ResetSpeed();
					forwardMoveScript.enabled = true;
				}
			}
		}
	}

	
	public override void Stop()
	{
		base.Stop();
		forwardMoveScript.Stop();
	}
}
