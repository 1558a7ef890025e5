/*
 * Groups the scene's parallax movers so they can be halted or restarted together. Awake halts
 * them, so the layers stand still until ResetParallaxSpeeds is called. The opponent layer is
 * restarted separately, through ResetMpOpponentLayerSpeed. The midground differs from the other
 * layers: stopping turns it to move right at its reset speed instead of halting it, and restarting
 * points it left again.
 */
using UnityEngine;

public class AdjustParallaxLayersScript : MonoBehaviour
{
	public BaseMoveScript ShoreMoveScript;
	public BaseMoveScript BackgroundMoveScript;
	public BaseMoveScript MidgroundMoveScript;
	public BaseMoveScript FrontWatherLayerMoveScript;
	public BaseMoveScript MidWaterLayerMoveScript;
	public BaseMoveScript BackWatherLayerMoveScript;
	public BaseMoveScript GroundMoveScript;
	public BaseMoveScript CloudsMoveScript;
	public BaseMoveScript MPOpponentMoveScript;

	private void Awake()
	{
		StopParallaxLayers();
	}

	public void ResetParallaxSpeeds()
	{
		ShoreMoveScript.ResetSpeed();
		BackgroundMoveScript.ResetSpeed();
		// The direction is set before ResetSpeed because StopParallaxLayers had turned this layer
		// to +x.
		MidgroundMoveScript.direction = new Vector2(-1f, 0f);
		MidgroundMoveScript.ResetSpeed();
		BackWatherLayerMoveScript.ResetSpeed();
		MidWaterLayerMoveScript.ResetSpeed();
		FrontWatherLayerMoveScript.ResetSpeed();
		GroundMoveScript.ResetSpeed();
		CloudsMoveScript.ResetSpeed();
	}

	public void StopParallaxLayers()
	{
		ShoreMoveScript.Stop();
		BackgroundMoveScript.Stop();
		// The midground keeps moving while the other layers stop, now rightward.
		MidgroundMoveScript.direction = new Vector2(1f, 0f);
		MidgroundMoveScript.ResetSpeed();
		BackWatherLayerMoveScript.Stop();
		MidWaterLayerMoveScript.Stop();
		FrontWatherLayerMoveScript.Stop();
		GroundMoveScript.Stop();
		CloudsMoveScript.Stop();
		// The opponent mover is optional, so it is null-checked and disabled rather than stopped;
		// ResetParallaxSpeeds does not re-enable it.
		if (MPOpponentMoveScript != null)
			MPOpponentMoveScript.enabled = false;
	}

	public void ResetMpOpponentLayerSpeed()
	{
		if (MPOpponentMoveScript != null)
		{
			MPOpponentMoveScript.enabled = true;
			MPOpponentMoveScript.ResetSpeed();
		}
	}
}
