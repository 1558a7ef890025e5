/*
 * Forwards the base movement's speed changes and stops to an optional BaseMovementModifier among
 * the children, with extra handling when that modifier is exactly a RushMovementModifier. The
 * modifier is looked up only in SetSpeed and SetXMovementZero, so until one of them runs, the
 * other methods find no modifier and act on the base movement alone.
 */
using UnityEngine;

public class MoveEnemyScript : BaseMoveScript
{
    BaseMovementModifier moveModifier;
    
    public override void ResetSpeed()
    {
        base.ResetSpeed();
        if (!object.ReferenceEquals(moveModifier, null))
			moveModifier.ResumeMovement();
    }

    public override void AddSpeed(float addSpeed)
    {
        base.AddSpeed(addSpeed);

        if (!object.ReferenceEquals(moveModifier, null))
			moveModifier.AddSpeed(addSpeed);
    }

    public override void SetSpeed(float newSpeed)
    {
        base.SetSpeed(newSpeed);

		moveModifier = GetComponentInChildren<BaseMovementModifier>();
		if (!object.ReferenceEquals(moveModifier, null))
		{
			moveModifier.XSpeed = currentSpeed;
            moveModifier.SetUp();
		}
    }

    /// <summary>
    /// Zeroes both speed axes and the movement vector, then passes the zero speed to the modifier
    /// and resets it.
    /// </summary>
    public void SetXMovementZero()
    {
		speed = Vector2.zero;
		currentSpeed = speed.x;
		movementVector = direction * currentSpeed;
		
		moveModifier = GetComponentInChildren<BaseMovementModifier>();
		if (!object.ReferenceEquals(moveModifier, null))
		{
			moveModifier.XSpeed = currentSpeed;
            moveModifier.ResetSpeed();
		}
    }

    /// <summary>
    /// Returns early when already stopped, so the modifier is not stopped twice; with blockRush
    /// set, a rush modifier keeps moving while the base movement stops.
    /// </summary>
    public void Stop(bool blockRush = false)
    {
        if (isStopped)
            return;

        base.Stop();
        if (moveModifier != null)
        {
            if(!blockRush || !HasRushModifier())
                moveModifier.StopMovement();
        }
    }

    public void CancelRush()
    {
        if (!HasRushModifier())
            return;
        moveModifier.Dispose();
    }

    public void HandlePlayerRessurect()
    {
        if (!HasRushModifier())
            return;
        moveModifier.HandlePlayerRessurect();
    }

    public void OnEnemyDespawn()
    {
		if (!object.ReferenceEquals(moveModifier, null))
		{
            moveModifier.Dispose();
            moveModifier.transform.parent = null;
            QuickPool.ObjectsPool.Despawn(moveModifier.gameObject);
        }

    }
    
	public float GetSpeed()
	{
		return currentSpeed;
	}
    
    public void StopIfHaveRushAfterAppear()
    {
        if (HasRushModifier() && ((RushMovementModifier)moveModifier).StartRushAffterAppear)
        {
            Stop();
        }
    }

    /// <summary>
    /// Compares the exact type, so a class derived from RushMovementModifier does not count as a
    /// rush.
    /// </summary>
    public bool HasRushModifier()
    {
        return !object.ReferenceEquals(moveModifier, null) && moveModifier.GetType() == typeof(RushMovementModifier);
    }
}
