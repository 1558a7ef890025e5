using UnityEngine;

/// <summary>
/// An enemy's or a boss's weapon. Attack spends the cooldown of shootingRate seconds; a plain
/// WeaponScript also fires shotPrefab from the pool at the weapon. The machine gun, the
/// green-circle launcher and the rocket launcher call it for the cooldown and fire their own shots.
/// </summary>
public class WeaponScript : MonoBehaviour
{
	/// <summary>
	/// The ship's top and bottom aim points, set when the player's ship is set up.
	/// </summary>
	public static Transform shipTopPoint;
	public static Transform shipBottomPoint;

	/// <summary>
	/// Pooled shot (its name is the pool's) with an EnemyShotScript and a mover.
	/// </summary>
	public GameObject shotPrefab;

	public float shootingRate = 0.25f;

	/// <summary>
	/// Damage of one shot.
	/// </summary>
	public float damag = 1f;

	/// <summary>
	/// Kind of weapon, picks a boss's shooting animation (1 and 6 first, 0 and 8 second, others
	/// third).
	/// </summary>
	public int WeaponType;

	public float maximumAngle;
	public float minimumAngle;

	protected Transform mTransform;
	protected Vector3 startRotation;
	protected Vector3 tempVector;

	private float lastShotTime = float.MinValue;

	private void Awake()
	{
		mTransform = transform;
		startRotation = mTransform.localEulerAngles;
	}

	/// <summary>
	/// Ready again shootingRate seconds (scaled time) after the last attack, less one frame, so a
	/// repeating Invoke of the same period is never turned away by frame rounding.
	/// </summary>
	public virtual bool CanAttack
	{
		get
		{
			return Time.time - lastShotTime >= shootingRate - Time.deltaTime;
		}
	}

	public virtual void Attack(bool isEnemy)
	{
		lastShotTime = Time.time;
		if (GetType() == typeof(WeaponScript))
		{
			Fire();
		}
	}

	/// <summary>
	/// Ready to fire at once.
	/// </summary>
	public virtual void ResetWeapon()
	{
		lastShotTime = float.MinValue;
	}

	// A thrown shot (cannonball, barrel, torpedo) flies its arc at the player's ship; any other
	// goes straight along the weapon's facing.
	private void Fire()
	{
		if (shotPrefab == null)
		{
			return;
		}
		GameObject shotObj = QuickPool.ObjectsPool.Spawn(shotPrefab, mTransform.position, mTransform.rotation);
		if (shotObj == null)
		{
			return;
		}
		SpecialEffectsHelper.EnemyShotEffect(mTransform.position, mTransform);
		EnemyShotScript shot = shotObj.GetComponent<EnemyShotScript>();
		if (shot == null)
		{
			return;
		}
		shot.damage = damag;
		shot.InitShot();
		MoveProjectileScript mover = shot.MoveScript;
		if (mover == null)
		{
			return;
		}
		MoveEnemyCannonballScript cannonball = mover as MoveEnemyCannonballScript;
		MoveEnemyTorpedoScript torpedo = mover as MoveEnemyTorpedoScript;
		if (cannonball != null && SpecialEffectsHelper.playerScript != null)
		{
			cannonball.Target = SpecialEffectsHelper.playerScript.gameObject;
			cannonball.StartMovement();
		}
		else if (torpedo != null && SpecialEffectsHelper.playerScript != null)
		{
			torpedo.StartMovement();
		}
		else
		{
			mover.ResetSpeed();
		}
	}
}
