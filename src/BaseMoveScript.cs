using UnityEngine;

/// <summary>
/// Straight-line mover: each frame mTransform moves by movementVector (direction times
/// currentSpeed) in its own space, until Stop. speed is the configured speed, whose x is what
/// ResetSpeed goes back to; currentSpeed is the one in use.
/// </summary>
public class BaseMoveScript : MonoBehaviour
{
	public Vector2 speed = new Vector2(1f, 1f);

	public Vector2 direction = new Vector2(-1f, 0f);

	protected float currentSpeed;

	protected Vector2 movementVector;

	protected Transform mTransform;

	protected bool isStopped;

	// Subclasses with an Awake of their own (the arc movers) keep their own transform and never
	// use the straight movement, so nothing else depends on this running.
	private void Awake()
	{
		mTransform = transform;
		currentSpeed = speed.x;
		movementVector = direction * currentSpeed;
	}

	protected virtual void Update()
	{
		if (isStopped)
		{
			return;
		}

		mTransform.Translate((Vector3)movementVector * Time.deltaTime);
	}

	/// <summary>
	/// Back to the configured speed along the current direction, moving again if stopped.
	/// </summary>
	public virtual void ResetSpeed()
	{
		currentSpeed = speed.x;
		movementVector = direction * currentSpeed;
		isStopped = false;
	}

	/// <summary>
	/// Makes newSpeed the configured speed too, so a later ResetSpeed keeps it.
	/// </summary>
	public virtual void SetSpeed(float newSpeed)
	{
		speed = new Vector2(newSpeed, newSpeed);
		currentSpeed = newSpeed;
		movementVector = direction * currentSpeed;
	}

	public virtual void AddSpeed(float addSpeed)
	{
		currentSpeed += addSpeed;
		movementVector = direction * currentSpeed;
	}

	public virtual void Stop()
	{
		isStopped = true;
	}

	public void ResumeMovement()
	{
		isStopped = false;
	}
}
