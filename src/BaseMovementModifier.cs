/*
 * Base component for movement behaviours: public tuning fields, a write-only speed and virtual
 * hooks for subclasses to override. Only StopMovement and ResumeMovement do anything here, and
 * they toggle the protected stopped flag.
 */
using UnityEngine;

public class BaseMovementModifier : MonoBehaviour
{
	public float MaxArgument = 1f;

	public float MinArgument = 0f;

	public bool shouldIncreaseStartArgument;

	public bool sameStartArgument;

	public bool shouldOppositeStartArgument;

	public int DoNotCountEnemies = 1;

	public float startArgument = 0f;

	protected float xSpeed = 1f;

	protected bool stopped;

	public float XSpeed
	{
		set
		{
			xSpeed = value;
		}
	}

	public virtual void SetUp()
	{
	}

	public virtual void StopMovement()
	{
		stopped = true;
	}

	public virtual void ResumeMovement()
	{
		stopped = false;
	}

	public virtual void AddSpeed(float speed)
	{
	}

	public virtual void ResetSpeed()
	{
	}

	public virtual void Dispose()
	{
	}

	public virtual void HandlePlayerRessurect()
	{
	}
}
