using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The Tesla gun on a ship. While enabled, the player's gun fires a bolt at every point the player
/// taps (the slingshot weapons are off meanwhile); the versus opponent's gun fires by itself at
/// its target. Bolts are PlayerShotScript shots with the Tesla code, which take a share of the hit
/// enemy's hit points; they move on unscaled time.
/// </summary>
public class TeslaGunScript : MonoBehaviour
{
	private const short TESLA_WEAPON = 508;

	/// <summary>
	/// The camera taps are read through, set by SpecialEffectsHelper.
	/// </summary>
	public static Camera mCamera;

	[SerializeField]
	private GameObject bulletPrefab;
	[SerializeField]
	private Transform firePoint;
	[SerializeField]
	private float shotSpeed = 20f;
	/// <summary>
	/// Damage of a bolt to a ship in versus (against enemies it takes a share of their hit points).
	/// </summary>
	[SerializeField]
	private float shotDamage = 10f;
	[SerializeField]
	private float timeBetweenShots = 0.25f;
	[SerializeField]
	private float autoattackInterval = 1f;

	private bool isEnabled;
	private bool isEnemy;
	private GameObject autoattackTarget;
	private float shotTimer;
	private Animator mAnimator;

	public bool IsEnabled
	{
		get { return isEnabled; }
	}

	/// <summary>
	/// The versus opponent's gun: it fires by itself, and its bolts hit the player's ship.
	/// </summary>
	public bool IsEnemy
	{
		get { return isEnemy; }
		set { isEnemy = value; }
	}

	private void Awake()
	{
		mAnimator = GetComponent<Animator>();
		if (firePoint == null)
		{
			firePoint = transform;
		}
	}

	public void SetEnabled(bool enabled)
	{
		if (isEnabled == enabled)
		{
			return;
		}
		isEnabled = enabled;
		shotTimer = isEnemy ? autoattackInterval : 0f;
		if (mAnimator != null)
		{
			mAnimator.SetBool("active", enabled);
		}
		if (SpecialEffectsHelper.sfxManager != null && !isEnemy)
		{
			if (enabled)
			{
				SpecialEffectsHelper.sfxManager.LightningGunLoop();
			}
			else
			{
				SpecialEffectsHelper.sfxManager.LightningGunClose();
			}
		}
	}

	/// <summary>
	/// What the gun aims at when it fires by itself (its RocketTargerMarker, if it has one).
	/// </summary>
	public void SetTargetForAutoattack(GameObject target)
	{
		RocketTargerMarker marker = target.GetComponentInChildren<RocketTargerMarker>();
		autoattackTarget = marker != null ? marker.gameObject : target;
	}

	private void Update()
	{
		if (!isEnabled)
		{
			return;
		}
		if (shotTimer > 0f)
		{
			shotTimer -= Time.unscaledDeltaTime;
		}

		if (isEnemy)
		{
			// The opponent's gun keeps the fight's pace, so it waits through a pause.
			if (shotTimer <= 0f && Time.timeScale > 0f && autoattackTarget != null && autoattackTarget.activeInHierarchy)
			{
				shotTimer = autoattackInterval;
				Fire(autoattackTarget.transform.position);
			}
			return;
		}

		if (shotTimer > 0f || Input.touchCount == 0 || mCamera == null)
		{
			return;
		}
		Touch touch = Input.GetTouch(0);
		if (touch.phase != TouchPhase.Began)
		{
			return;
		}
		if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(touch.fingerId))
		{
			return;
		}
		Vector3 point = mCamera.ScreenToWorldPoint(touch.position);
		point.z = 0f;
		shotTimer = timeBetweenShots;
		Fire(point);
	}

	private void Fire(Vector3 point)
	{
		if (bulletPrefab == null)
		{
			return;
		}
		Vector3 from = firePoint.position;
		Vector3 aim = point - from;
		aim.z = 0f;
		Quaternion rotation = Quaternion.AngleAxis(Mathf.Atan2(aim.y, aim.x) * Mathf.Rad2Deg, Vector3.forward);
		GameObject bolt = QuickPool.ObjectsPool.Spawn(bulletPrefab, from, rotation);
		if (bolt == null)
		{
			return;
		}
		PlayerShotScript shot = bolt.GetComponentInChildren<PlayerShotScript>();
		if (shot == null)
		{
			return;
		}
		shot.weapon = TESLA_WEAPON;
		shot.damage = shotDamage;
		shot.extraDamage = 0f;
		shot.isBreakThrough = false;
		shot.isFreeze = false;
		shot.isElectric = false;
		shot.gameObject.layer = LayerMask.NameToLayer(isEnemy ? "EnemyBullet" : "Bullet");
		shot.InitShot(null);

		Rigidbody2D body = bolt.GetComponentInChildren<Rigidbody2D>();
		if (body != null)
		{
			// The bolt's mover carries it; its body only meets the triggers.
			body.simulated = true;
			body.isKinematic = true;
			body.velocity = Vector2.zero;
		}
		if (shot.MoveScript != null)
		{
			shot.MoveScript.direction = Vector2.right;
			shot.MoveScript.SetSpeed(shotSpeed);
			shot.MoveScript.ResumeMovement();
		}
		if (isEnemy && SpecialEffectsHelper.sfxManager != null)
		{
			SpecialEffectsHelper.sfxManager.PlayEnemyTeslaSound();
		}
	}
}
