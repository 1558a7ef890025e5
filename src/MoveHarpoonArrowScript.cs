using UnityEngine;
using System.Collections;

public class MoveHarpoonArrowScript : MoveProjectileScript {

	public GameObject Target;
	
	private Transform projectile;             //Taking the projectile object as Transform
	private float firingAngle = 45f;          //Calculation needed Parameters
	public float gravity = 9.8f;
	
	private void Awake()
	{
		projectile = transform;
	}
	
	public void StartMovement()
	{
		isStopped = false;
		StartCoroutine(SimulateProjectile());
	}
	
	protected override void Update()
	{
		
	}
	
	IEnumerator SimulateProjectile ()         //Following function is to define all
	{                          //the starting parameters needed to pass to formula
		float target_Distance = Vector3.Distance (projectile.position, Target.transform.position) * 2f;

		if(target_Distance < 1f)
		{
			target_Distance = 1f;
		}

		firingAngle = transform.eulerAngles.z;

		if(firingAngle <= 0 || firingAngle > 20f)
		{
			firingAngle = 20f;
		}



		//---------- Calculate the veloctiy needed to throw the object to the target at specified angle across the Horizon ------------
		float projectile_Velocity = target_Distance / (Mathf.Sin(2f * firingAngle * Mathf.Deg2Rad) / gravity);		
		
		//--------- Extract the X  velocity usind cosine ---------
		float Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);

		if(Vx > 15f)
		{
			Vx = 15f;
		}
		
		//-------- Extract the Y velocity using sine ---------
		float Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);
		
		float elapse_time = 0f;

		
		float rotationSpeed = (2f * firingAngle) / (target_Distance / Vx); 
		
		
		
		while (!isStopped) 
		{
			projectile.Translate (Vx * Time.deltaTime, (Vy - (gravity * elapse_time)) * Time.deltaTime, 0f);
			
			projectile.Rotate(0f, 0f, -rotationSpeed * Time.deltaTime);
			
			elapse_time += Time.deltaTime;
			
			yield return null;
		}
	}
}
