/*
 * Fires a weapon in bursts. Each Attack spends one of maxMultishot shots and queues the next burst
 * shot 0.3 s later through timerForNextShot; after the last shot it starts a reloadTime reload
 * with Animator flags. Update counts both timers down and fires the queued shot, reusing the
 * stored target when there is one. Untargeted bursts also record how many shots of the round are
 * alive, so ShotFromRoundDespawned can reset the player's combo when a whole round vanishes
 * without a hit.
 */
using UnityEngine;

public class BaseWeaponScript : MonoBehaviour
{
	public GameObject bulletPrefab;

	public float damage = 1f;

	public float extraDamage = 1f;

	public float reloadTime = 1f;

	public int maxMultishot = 1;

	public float criticalChance = 20f;

	[SerializeField]
	private int shotAudioIndex;

	[SerializeField]
	protected SpriteRenderer[] spriteRenderers;

	public float reloadingTimer;

	public float timerForNextShot;

	private bool isBreakThrough;

	private bool isFreeze;

	private bool isElectric;

	protected int shotsLeft;

	private bool isEnemy;

	protected static Rigidbody2D tmpRigidbody;

	protected static GameObject tmpShotObj;

	protected static PlayerShotScript tmpPlayerShotScript;

	private static int i;

	private GameObject prevTarget;

	protected Collider2D touchCollider;

	protected Animator mAnimator;

	protected bool reloadEndSet;

	protected bool disabled;

	private bool shotFromRoundHit;

	private int shotsFromRoundStillAlive;

	public bool SetDisabled
	{
		set
		{
			this.disabled = value;
		}
	}

	public Collider2D TouchCollider
	{
		set
		{
			this.touchCollider = value;
		}
	}

	public bool IsEnemy
	{
		get
		{
			return this.isEnemy;
		}
		set
		{
			this.isEnemy = value;
		}
	}

	/// <summary>
	/// Setting any one of IsBreakThrough, IsFreeze or IsElectric to true clears the other two, so
	/// through these setters at most one modifier is on. Setting one to false touches only its own
	/// flag.
	/// </summary>
	public bool IsBreakThrough
	{
		get
		{
			return this.isBreakThrough;
		}
		set
		{
			this.isBreakThrough = value;
			if (value)
			{
				this.isFreeze = false;
				this.isElectric = false;
			}
		}
	}

	public bool IsFreeze
	{
		get
		{
			return this.isFreeze;
		}
		set
		{
			this.isFreeze = value;
			if (value)
			{
				this.isBreakThrough = false;
				this.isElectric = false;
			}
		}
	}

	public bool IsElectric
	{
		get
		{
			return this.isElectric;
		}
		set
		{
			this.isElectric = value;
			if (value)
			{
				this.isBreakThrough = false;
				this.isFreeze = false;
			}
		}
	}

	public bool ShotFromRoundHit
	{
		set
		{
			this.shotFromRoundHit = value;
		}
	}

    /// <summary>
    /// Each despawned shot of the current round calls this. The combo resets only for a non-enemy
    /// weapon, once the count reaches zero and ShotFromRoundHit was never set true.
    /// </summary>
    public void ShotFromRoundDespawned()
    {
        this.shotsFromRoundStillAlive--;
		if (!isEnemy && shotsFromRoundStillAlive <= 0 && !shotFromRoundHit)
		{
			SpecialEffectsHelper.playerScript.ResetCombo();
		}
    }

    public void DisableAllModfiers()
    {
        isBreakThrough = false;
        isFreeze = false;
        isElectric = false;
    }

	public virtual bool Attack()
	{
		if (this.reloadingTimer > 0f)
		{
			return false;
		}
		// A non-positive shotsLeft starts a new round. For example, maxMultishot 3 gives shotsLeft
		// 2 and a 0.3 s wait after the first shot, then 1, then 0, which starts the reload.
		if (this.shotsLeft <= 0)
		{
			this.shotsLeft = this.maxMultishot;
			this.shotsFromRoundStillAlive = this.shotsLeft;
			this.shotFromRoundHit = false;
			this.prevTarget = null;
		}
		this.shotsLeft--;
		if (this.shotsLeft > 0)
		{
			this.timerForNextShot = 0.3f;
		}
		else
		{
			this.reloadingTimer = this.reloadTime;
			this.mAnimator.SetBool("reload_start", true);
			this.mAnimator.SetBool("reload_end_breaked", false);
			this.reloadEndSet = false;
		}
		SpecialEffectsHelper.sfxManager.PlayShipShotAudio(this.shotAudioIndex);
		return true;
	}

	public virtual bool Attack(GameObject target)
	{
		if (this.reloadingTimer > 0f)
		{
			return false;
		}
		// Unlike the untargeted overload, a new round here does not reset the alive count, hit
		// flag or stored target, and the reload branch leaves reload_end_breaked alone.
		if (this.shotsLeft <= 0)
		{
			this.shotsLeft = this.maxMultishot;
		}
		this.shotsLeft--;
		if (this.shotsLeft > 0)
		{
			this.prevTarget = target;
			this.timerForNextShot = 0.3f;
		}
		else
		{
			this.reloadingTimer = this.reloadTime;
			this.mAnimator.SetBool("reload_start", true);
			this.reloadEndSet = false;
		}
		SpecialEffectsHelper.sfxManager.PlayShipShotAudio(this.shotAudioIndex);
		return true;
	}

	protected virtual void Update()
	{
		// A running reload takes priority over a queued burst shot, and reloadEndSet makes the
		// reload_end trigger fire once per reload. Both timers use scaled time.
		if (this.reloadingTimer > 0f)
		{
			this.reloadingTimer -= Time.deltaTime;
			if (this.reloadingTimer <= 0f && !this.reloadEndSet)
			{
				this.mAnimator.SetTrigger("reload_end");
				this.mAnimator.SetBool("reload_start", false);
				this.reloadEndSet = true;
			}
		}
		else if (this.timerForNextShot > 0f)
		{
			this.timerForNextShot -= Time.deltaTime;
			if (this.timerForNextShot <= 0f)
			{
				// A stored prevTarget keeps burst shots aimed at the first target; an untargeted
				// burst clears it.
				if (this.prevTarget != null)
				{
					this.Attack(this.prevTarget);
				}
				else
				{
					this.Attack();
				}
			}
		}
	}
}
