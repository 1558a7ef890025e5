using UnityEngine;

/// <summary>
/// Fight camera, on the main camera. It starts anouncementOffsetX beside the level start while the
/// boss or opponent is announced, and pans to the start when the announcement ends. It then
/// rests there with the bottom of its view where the normal view has it, whatever its size, and
/// follows a tracked object in bullet time, at death and at the level's end. Sizes and moves run
/// on unscaled time, as they happen in slow motion and at a full stop.
/// </summary>
public class CameraFollow : MonoBehaviour
{
	/// <summary>
	/// How far above the top of the normal view the camera may look when it follows something
	/// (the cloud layer); the generator sets it before Start.
	/// </summary>
	public static float cloudsHeight;

	/// <summary>
	/// Orthographic size of the normal view, and of the wider view for the Tesla gun and versus
	/// fights; both grow by 1.3 on a 4:3 screen.
	/// </summary>
	public float originalSize = 3.2f;
	public float teslaSize = 4.5f;

	[SerializeField]
	private float anouncementOffsetX = -2f;
	[SerializeField]
	private float moveToStartTime = 1.5f;
	[SerializeField]
	private float followSpeed = 5f;

	private Camera mCamera;
	private Transform mTransform;
	private Vector3 levelStartPos;
	private float restX;
	private float bottomY;
	private float topY;

	private Transform trackingObject;

	private float sizeFrom;
	private float sizeTo;
	private float sizeTime;
	private float sizeTimer;

	private bool panning;
	private float panFromX;
	private float panTimer;

	private void Awake()
	{
		mCamera = GetComponent<Camera>();
		mTransform = transform;

		SpecialEffectsHelper.cameraAspect = mCamera.aspect;
		SpecialEffectsHelper.is43Screen = mCamera.aspect < 1.4f;
		if (SpecialEffectsHelper.is43Screen)
		{
			originalSize *= 1.3f;
			teslaSize *= 1.3f;
		}
		SpecialEffectsHelper.cameraOriginalSize = originalSize;

		mCamera.orthographicSize = originalSize;
		sizeFrom = sizeTo = originalSize;

		levelStartPos = mTransform.position;
		bottomY = levelStartPos.y - originalSize;
	}

	private void Start()
	{
		topY = levelStartPos.y + originalSize + Mathf.Max(0f, cloudsHeight);
		restX = levelStartPos.x + anouncementOffsetX;
		mTransform.position = new Vector3(restX, ClampY(bottomY, mCamera.orthographicSize), levelStartPos.z);
	}

	private void LateUpdate()
	{
		float dt = Time.unscaledDeltaTime;

		if (sizeTimer < sizeTime)
		{
			sizeTimer += dt;
			mCamera.orthographicSize = Mathf.Lerp(sizeFrom, sizeTo, Mathf.SmoothStep(0f, 1f, sizeTimer / sizeTime));
		}

		bool panEnded = false;
		if (panning)
		{
			panTimer += dt;
			float t = moveToStartTime > 0f ? Mathf.Clamp(panTimer / moveToStartTime, 0f, 1f) : 1f;
			restX = Mathf.Lerp(panFromX, levelStartPos.x, Mathf.SmoothStep(0f, 1f, t));
			panEnded = t >= 1f;
		}

		Vector3 target = new Vector3(restX, bottomY, levelStartPos.z);
		if (trackingObject != null && trackingObject.gameObject.activeInHierarchy)
		{
			target.x = trackingObject.position.x;
			target.y = trackingObject.position.y;
		}
		target.y = ClampY(target.y, mCamera.orthographicSize);

		if (panning)
		{
			mTransform.position = target;
		}
		else
		{
			mTransform.position = Vector3.Lerp(mTransform.position, target, 1f - Mathf.Exp(-followSpeed * dt));
		}

		if (panEnded)
		{
			panning = false;
			LevelStartReached();
		}
	}

	// The view never shows below the sea bed line, nor above the clouds unless it must for its size.
	private float ClampY(float y, float size)
	{
		return Mathf.Max(bottomY + size, Mathf.Min(y, topY - size));
	}

	private void LevelStartReached()
	{
		restX = levelStartPos.x;
		AdjustParallaxLayersScript parallax = GetComponent<AdjustParallaxLayersScript>();
		if (parallax != null)
		{
			parallax.ResetParallaxSpeeds();
		}
		if (SpecialEffectsHelper.generator != null)
		{
			SpecialEffectsHelper.generator.StartCameraComplete();
		}
	}

	/// <summary>
	/// Ends the announcement: pans to the level start, then the scenery scrolls and the generator
	/// spawns the player.
	/// </summary>
	public void MoveCameraToLevelStart()
	{
		panFromX = restX;
		panTimer = 0f;
		panning = true;
	}

	/// <summary>
	/// Changes the orthographic size to size over time seconds.
	/// </summary>
	public void ScaleCamera(float size, float time)
	{
		sizeFrom = mCamera.orthographicSize;
		sizeTo = size;
		sizeTime = Mathf.Max(time, 0.0001f);
		sizeTimer = 0f;
	}

	public void ReturnToStartScale(float time)
	{
		ScaleCamera(originalSize, time);
	}

	/// <summary>
	/// Widens the view to teslaSize (the generator then keeps scenery over the wider view), or
	/// narrows it back to originalSize when backToOriginal.
	/// </summary>
	public void ScaleCameraForTesla(float time, bool backToOriginal)
	{
		ScaleCamera(backToOriginal ? originalSize : teslaSize, time);
		if (SpecialEffectsHelper.generator != null)
		{
			SpecialEffectsHelper.generator.InBurstMode = !backToOriginal;
		}
	}

	/// <summary>
	/// Width of the wide view of a versus fight, in world units.
	/// </summary>
	public float GetMpCameraWidth()
	{
		return 2f * teslaSize * mCamera.aspect;
	}

	public void EnableBulletTime(Transform trackingObject)
	{
		this.trackingObject = trackingObject;
	}

	/// <summary>
	/// Before a boss fatality the camera goes back to the fight; otherwise it stays where it is
	/// until the level-end camera takes over.
	/// </summary>
	public void DisableBulletTime(bool beforeBossFatality)
	{
		trackingObject = null;
		restX = beforeBossFatality ? levelStartPos.x : mTransform.position.x;
	}

	/// <summary>
	/// Follows the player's ship through its win.
	/// </summary>
	public void EnableLevelEndCamera()
	{
		if (SpecialEffectsHelper.playerScript != null)
		{
			trackingObject = SpecialEffectsHelper.playerScript.transform;
		}
	}

	/// <summary>
	/// Follows the player's sinking ship.
	/// </summary>
	public void EnableDeathCamera()
	{
		if (SpecialEffectsHelper.playerScript != null)
		{
			trackingObject = SpecialEffectsHelper.playerScript.transform;
		}
	}

	public void DisableDeathCamera()
	{
		trackingObject = null;
		restX = levelStartPos.x;
	}
}
