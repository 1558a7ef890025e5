/*
 * Moves the object each frame by movementVector times the frame time unless stopped; Tesla
 * projectiles use unscaled time, so slowed time does not slow them.
 */
using UnityEngine;

public class MoveProjectileScript : BaseMoveScript
{

	[SerializeField]
	private bool isTorpedo;

    [SerializeField]
    private bool isTesla;

	
	protected override void Update()
	{
		if(isStopped)
		{
			return;
		}

        if (isTesla)
        {
            mTransform.Translate((Vector3)movementVector * Time.unscaledDeltaTime);
        }
        else
        {
            mTransform.Translate((Vector3)movementVector * Time.deltaTime);
        }
	}
}
