using System.Collections.Generic;
using QuickPool;
using SecPlayerPrefs;
using SPStudios.Tools;
using UnityEngine;

/// <summary>
/// Final enemy of a boss level. Spawned in announcement mode (it can't be hit or shoot), it fights
/// once on screen: weapons in turn and rocket volleys. When its hit points run out it is beaten,
/// not dead: the bullet-time camera shows it, fatality markers appear, and each further hit takes
/// one away; the hit that clears the last one kills it and ends the level.
/// </summary>
public class BossScript : EnemyScript
{
	/// <summary>
	/// ExposedWeaponType while beaten: no thunderstrike type (0, 1, 2) matches it.
	/// </summary>
	public const short BOSS_FINISH_HIM_TYPE = 2003;

	public WeaponScript[] weapons;

	public float TimeBetweenWeaponChange = 4f;

	public float RocketAttackInterval = 8f;

	/// <summary>
	/// Hits the fatality takes after the boss is beaten, one marker each.
	/// </summary>
	[SerializeField]
	private int fatalityHits = 3;

	public bool isBossBeated;

	public List<AimMarkerScript> fatalityMarkers;

	protected bool onScreen;
	protected int currentShotWeaponIdx;
	protected float weaponSwitchTimer;
	protected float rocketAttackTimer;
	protected float nextRocketShotTimer;
	protected int rocketsCount;
	protected WeaponRocketLauncherScript rocketLauncher;

	private float piastre;
	private short startExposedType;
	private bool startTypeKept;
	private ConnectTutorialHand fatalityHand;

	/// <summary>
	/// Setting it true starts the fight: the weapon switch and rocket timers are armed and the boss
	/// stops where it is.
	/// </summary>
	public virtual bool OnScreen
	{
		get
		{
			return onScreen;
		}
		set
		{
			onScreen = value;
			mAnimator.SetBool("is_on_screen", value);
			if (!value)
			{
				return;
			}
			if (weapons.Length > 1)
			{
				weaponSwitchTimer = TimeBetweenWeaponChange;
			}
			if (rocketLauncher != null)
			{
				rocketAttackTimer = RocketAttackInterval;
			}
			if (moveScript != null)
			{
				moveScript.Stop(false);
				moveScript.SetSpeed(0f);
			}
		}
	}

	// FatBossScript has an Awake of its own doing the same.
	private void Awake()
	{
		Init();
		rocketLauncher = GetComponentInChildren<WeaponRocketLauncherScript>();
		fatalityMarkers = new List<AimMarkerScript>();
		Shuffle();
		hasWeapon = weapons.Length > 0;
	}

	/// <summary>
	/// Weapons fire in turn, switching every TimeBetweenWeaponChange seconds; a rocket volley of
	/// the launcher's size comes every RocketAttackInterval seconds. FatBossScript has its own.
	/// </summary>
	private void Update()
	{
		if (!onScreen || dead || isBossBeated || AnouncementEnemy)
		{
			return;
		}
		if (hasWeapon)
		{
			if (weaponSwitchTimer > 0f)
			{
				weaponSwitchTimer -= Time.deltaTime;
				if (weaponSwitchTimer <= 0f)
				{
					weaponSwitchTimer = TimeBetweenWeaponChange;
					currentShotWeaponIdx = (currentShotWeaponIdx + 1) % weapons.Length;
				}
			}
			if (weapons[currentShotWeaponIdx].CanAttack)
			{
				mAnimator.SetTrigger("shooting");
				weapons[currentShotWeaponIdx].Attack(true);
			}
		}
		if (rocketLauncher == null || SpecialEffectsHelper.playerScript == null)
		{
			return;
		}
		if (rocketAttackTimer > 0f)
		{
			rocketAttackTimer -= Time.deltaTime;
			if (rocketAttackTimer <= 0f)
			{
				rocketsCount = Mathf.Max(1, Random.Range(rocketLauncher.minRocketsInVolley, rocketLauncher.maxRocketsInVolley + 1));
				nextRocketShotTimer = 0.01f;
				mAnimator.SetTrigger("shoot_rockets");
			}
		}
		else if (nextRocketShotTimer > 0f)
		{
			nextRocketShotTimer -= Time.deltaTime;
			if (nextRocketShotTimer <= 0f)
			{
				rocketLauncher.Attack(true, SpecialEffectsHelper.playerScript.gameObject, false);
				rocketsCount--;
				if (rocketsCount <= 0)
				{
					rocketAttackTimer = RocketAttackInterval;
				}
				else
				{
					nextRocketShotTimer = Random.Range(rocketLauncher.minTimeBetweenRockets, rocketLauncher.maxTimeBetweenRockets);
				}
			}
		}
	}

	/// <summary>
	/// Level values: hit points (also the full value), damage of every weapon and of the rockets,
	/// and the piastres the boss is worth, paid out in coins when it dies.
	/// </summary>
	public void SetBalanceValues(float hp, float weaponDmg, float rocketDmg, float piastre)
	{
		HP = hp;
		Dmg = weaponDmg;
		if (hpScript != null)
		{
			hpScript.hp = hp;
			hpScript.isBoss = true;
			hpScript.enabled = true;
			hpScript.ResetHPObject();
		}
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i].damag = weaponDmg;
		}
		if (rocketLauncher != null)
		{
			rocketLauncher.damage = rocketDmg;
		}
		this.piastre = piastre;
	}

	/// <summary>
	/// In announcement mode the boss is only shown, still: it can't be hit, doesn't shoot, and its
	/// on-screen checker (on a child) is off so it can't stop the player before the fight. Entering
	/// it also makes a pooled boss whole again; leaving it, the boss sails in.
	/// </summary>
	public void SetIsAnouncement(bool isAnouncement)
	{
		AnouncementEnemy = isAnouncement;
		BossOnScreenChecker checker = GetComponentInChildren<BossOnScreenChecker>(true);
		if (checker != null && checker.gameObject != gameObject)
		{
			checker.gameObject.SetActive(!isAnouncement);
		}
		if (!isAnouncement)
		{
			// Sails in until it is on screen.
			if (moveScript != null)
			{
				moveScript.ResetSpeed();
			}
			return;
		}
		if (moveScript != null)
		{
			moveScript.Stop(false);
		}
		if (!startTypeKept)
		{
			startExposedType = ExposedWeaponType;
			startTypeKept = true;
		}
		ExposedWeaponType = startExposedType;
		if (dead)
		{
			// A boss from an earlier fight: what its death switched off comes back.
			foreach (Collider2D col in GetComponentsInChildren<Collider2D>(true))
			{
				col.enabled = true;
			}
			tag = "Enemy";
		}
		dead = false;
		isBossBeated = false;
		onScreen = false;
		aimed = false;
		KilledByShot = false;
		KilledByWeapon = 0;
		currentShotWeaponIdx = 0;
		rocketAttackTimer = nextRocketShotTimer = weaponSwitchTimer = 0f;
		ClearFatalityMarkers();
		if (hpScript != null)
		{
			hpScript.enabled = true;
		}
		mAnimator.SetBool("is_on_screen", false);
		mAnimator.SetBool("killed_by_weapon", false);
		mAnimator.SetBool("killed_by_crash", false);
		mAnimator.SetBool("killed_by_electricity", false);
		mAnimator.SetBool("finish_him", false);
	}

	/// <summary>
	/// Random order of the weapons (Fisher-Yates).
	/// </summary>
	public void Shuffle()
	{
		for (int i = weapons.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			WeaponScript tmp = weapons[i];
			weapons[i] = weapons[j];
			weapons[j] = tmp;
		}
	}

	/// <summary>
	/// Ends the boss Tesla tutorial: the hand goes and time runs again.
	/// </summary>
	public void StartTimeRestore()
	{
		Singletons.Get<SpecialEffectsHelper>().HideTeslaTutorialHand();
	}

	public override void BossBeated()
	{
		ExposedWeaponType = BOSS_FINISH_HIM_TYPE;
		isBossBeated = true;
		Singletons.Get<SpecialEffectsHelper>().EnableBulletTimeCamera(bodyTransform, 2.5f, true);
		Invoke("StartFatalityTutorial", 0.5f);
	}

	/// <summary>
	/// Brings the camera back to the fight so the ship's weapons can be dragged, and puts up one
	/// marker per fatality hit. The first time, a hand shows the drag on the cap cannon.
	/// </summary>
	public void StartFatalityTutorial()
	{
		if (dead)
		{
			return;
		}
		SpecialEffectsHelper helper = Singletons.Get<SpecialEffectsHelper>();
		helper.DisableBulletTimeCamera(true);
		mAnimator.SetBool("finish_him", true);

		ClearFatalityMarkers();
		for (int i = 0; i < fatalityHits; i++)
		{
			GameObject marker = ObjectsPool.Spawn("AimTriangle", Vector3.zero, Quaternion.identity);
			if (marker == null)
			{
				break;
			}
			AimMarkerScript markerScript = marker.GetComponent<AimMarkerScript>();
			if (markerScript == null)
			{
				ObjectsPool.Despawn(marker);
				break;
			}
			marker.transform.parent = bodyTransform;
			// Stacked upwards over the body so each can be seen going.
			marker.transform.localPosition = new Vector3(0f, 0.4f * i, 0f);
			marker.transform.localScale = Vector3.one;
			fatalityMarkers.Add(markerScript);
		}

		if (!SecurePlayerPrefs.HasKey("boss_fatality_learned") && SpecialEffectsHelper.playerScript != null)
		{
			Vector3 handStart = SpecialEffectsHelper.playerScript.CapSlot.transform.position;
			GameObject hand = ObjectsPool.Spawn("ConnectTutorialHand", handStart, Quaternion.identity);
			if (hand != null)
			{
				fatalityHand = hand.GetComponent<ConnectTutorialHand>();
				if (fatalityHand != null)
				{
					fatalityHand.SetHandAnimation(handStart + new Vector3(-2f, -1f, 0f));
				}
			}
		}
	}

	public override void BlinkOnTakeDamage()
	{
		mAnimator.SetTrigger("damaged");
		if (isBossBeated && fatalityMarkers.Count > 0)
		{
			fatalityMarkers[0].FadeOut();
			fatalityMarkers.RemoveAt(0);
		}
		else
		{
			DisableAimMarker();
		}
	}

	/// <summary>
	/// The boss stays where it sank (it has no pattern to go back to); its worth drops as coins,
	/// and a second later the level is won.
	/// </summary>
	public override void Die()
	{
		if (dead || AnouncementEnemy)
		{
			return;
		}
		base.Die();
		CancelInvoke("RemoveFromScene");
		CancelInvoke("StartFatalityTutorial");
		ClearFatalityMarkers();
		if (fatalityHand != null)
		{
			fatalityHand.TutorialFinished();
			fatalityHand = null;
			SecurePlayerPrefs.SetBool("boss_fatality_learned", true);
		}
		DropPiastres();
		Singletons.Get<SpecialEffectsHelper>().DisableBulletTimeCamera(false);
		Invoke("WinLevel", 1f);
	}

	private void WinLevel()
	{
		Singletons.Get<SpecialEffectsHelper>().EnableLvlEndCamera();
		if (SpecialEffectsHelper.generator != null)
		{
			SpecialEffectsHelper.generator.LevelEnd();
		}
	}

	// As many coins as the boss's piastres buy at the level's price of one coin.
	private void DropPiastres()
	{
		if (piastre <= 0f || GeneratorScript.EnemiesInLvlCount <= 0)
		{
			return;
		}
		float coinPrice = (int)(LevelsLibrary.piastresAmount / GeneratorScript.EnemiesInLvlCount);
		int coins = coinPrice > 0f ? Mathf.RoundToInt(piastre / coinPrice) : 0;
		for (int i = 0; i < coins; i++)
		{
			GameObject coin = ObjectsPool.Spawn("PiastreCoin", bodyTransform.position, Quaternion.identity);
			if (coin == null)
			{
				return;
			}
			coin.transform.parent = SpecialEffectsHelper.groundContainer;
			PiastreScript coinScript = coin.GetComponent<PiastreScript>();
			if (coinScript != null)
			{
				coinScript.Reset(true, false);
			}
		}
	}

	private void ClearFatalityMarkers()
	{
		if (fatalityMarkers == null)
		{
			fatalityMarkers = new List<AimMarkerScript>();
		}
		for (int i = 0; i < fatalityMarkers.Count; i++)
		{
			fatalityMarkers[i].FadeOut();
		}
		fatalityMarkers.Clear();
	}
}
