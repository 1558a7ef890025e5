/*
 * Drives the player's ship during a level or a versus fight, and also drives the opponent's ship
 * on the instance where MPOpponent is set. SetUp must run first. It reads the saved ship from
 * SpecialEffectsHelper, spawns the cap cannon and one pooled weapon per filled active slot, and
 * wires each weapon into its CatSlotScript. SetUpForHarbor instead builds a static display ship.
 * During play, trigger hits and outside calls feed Damage, which updates hit points, the damage
 * visuals and the sail flag coroutine, and ends in OnDeath or LevelOneComplete. Shield, shot
 * modifiers and slow motion refuse to start when dead, finished or paused, and end themselves
 * through Invoke by method name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using QuickPool;
using SecPlayerPrefs;
using SPStudios.Tools;
using UnityEngine;
using UnityEngine.UI;

public class PlayerScript : MonoBehaviour 
{
	/// <summary>
	/// Modifier values compared against EnemyShotScript.modifier in OnTriggerEnter2D to choose the
	/// hit effect and whether a shot's damage lands; ULTRA_WEAPON is passed to HealthScript.Damage
	/// by KillRandomEnemyOnScreen.
	/// </summary>
	const int BOSS_ROCKET_MODIFIER = 401;
	const int MACHINEGUN_MODIFIER = 402;
	const int BOSS_BARREL_MODIFIER = 403;
	const int BOSS_CUTSCENE_TESLA = 404;
	const int ULTRA_WEAPON = 508;

	/// <summary>
	/// Compared modulo 10 with a player shot's weapon to add extra damage in versus hits, and
	/// compared with the requested type in Thunderstrike during versus fights.
	/// </summary>
	[Header("0 - submarine, 1 - boat, 2 - air")]
	[SerializeField] short hullType;

	/// <summary>
	/// Set by StartWinAnimation and LevelOneComplete and never cleared in this class; once true,
	/// Damage and the boosters do nothing.
	/// </summary>
	bool levelComplete;
	Animator ShipAnimator;

	bool inBossFight;
	/// <summary>
	/// Set by OnDeath and by SetUpForHarbor. After a revive it stays true for three more seconds
	/// through ResetDeadAfterRevive, so Damage ignores hits in that window.
	/// </summary>
	public bool Dead;

	/// <summary>
	/// Loaded from the saved "score" key in SetUp, raised by OnEnemyKilling, and written back only
	/// in StartWinAnimation.
	/// </summary>
	float score;
	
	public ParallaxScroll parallax;

	public GeneratorScript generator;

	AdjustParallaxLayersScript adjustParallaxScript;

	public CatSlotScript[] CatSlots;

	public CatSlotScript CapSlot;
	[SerializeField] CatSlotScript HullSlot;

	/// <summary>
	/// Scratch list reused by Thunderstrike and KillRandomEnemyOnScreen; it is created only in
	/// SetUp for the local player, so those methods expect the non-opponent instance.
	/// </summary>
	List<EnemyScript> onScreenList;

	ThunderstrikeScript thunderstrikeScript;

	TeslaGunScript teslaGunScript;

	/// <summary>
	/// Kill streak: each kill adds one before the kill's score is multiplied by it; crashes and
	/// death reset it to zero.
	/// </summary>
	int combo;

	/// <summary>
	/// Saved avatar level, 0 when no key exists. Level 0 softens damage so that hits which would
	/// kill are skipped, and reaching zero hp runs LevelOneComplete instead of OnDeath.
	/// </summary>
	short Level;

	bool isPause;

	/// <summary>
	/// Animator bools that AdjustDamageEffects sets true below 0.8, 0.55 and 0.35 of full hp
	/// respectively, and false again above those fractions.
	/// </summary>
	[SerializeField] string[] Dmg80HPAnimatorKeys;
	[SerializeField] string[] Dmg50HPAnimatorKeys;
	[SerializeField] string[] Dmg30HPAnimatorKeys;

	/// <summary>
	/// Below each threshold the Enable list is activated and the Disable list deactivated; above it
	/// the reverse happens.
	/// </summary>
	[SerializeField] GameObject[] Enable80HPElements;
	[SerializeField] GameObject[] Disable80HPElements;
	[SerializeField] GameObject[] Enable50HPElements;
	[SerializeField] GameObject[] Disable50HPElements;
	[SerializeField] GameObject[] Enable30HPElements;
	[SerializeField] GameObject[] Disable30HPElements;

	/// <summary>
	/// Each detail is shown only when the ship tier is at least its EneabledAtTier.
	/// </summary>
	[SerializeField] UpgradeDetailScript[] bodyUpgradeDetails;

	/// <summary>
	/// Sail mesh whose material _Progress value shows hp; its grandparent is turned around for the
	/// opponent and hidden in the harbor.
	/// </summary>
	[SerializeField] MeshRenderer hpFlag;
	Material SailHPMaterial;
	/// <summary>
	/// Seconds left in the current SmoothHpProgress run.
	/// </summary>
	float hpChangeTimer;
	/// <summary>
	/// lastHpPercent, currentHpPercent and shownHpPercent drive the sail flag: the shown value is
	/// moved from last to current over hpChangeTime.
	/// </summary>
	float lastHpPercent;
	float currentHpPercent;
	float shownHpPercent;

	/// <summary>
	/// Same scheme as the hp fields, applied to the RageProgress fill while tesla turns on or off.
	/// </summary>
	float rageProgressChangeTimer;
	float lastRagePercent;
	float currentRagePercent;
	float shownRagePercent;

	/// <summary>
	/// Enabled only while the shield runs.
	/// </summary>
	[SerializeField] Collider2D shieldCollider;
	bool isShieldActivated;

	/// <summary>
	/// Shared by breakthrough, stun and electric shots, so only one of the three can run at a time.
	/// </summary>
	bool shotModifierActivated;

	bool isSlowMoActivated;

	/// <summary>
	/// Scratch vector reused for euler angles across methods; every use overwrites it first.
	/// </summary>
	Vector3 tempVector;

	Vector3 cannonEulerAngle;

	public EscHandler escHandler;

	public GameHUDScript GameHud;

	SpecialEffectsHelper specialEffectsHelper;

	[SerializeField] GameObject[] TeslaParts;

	public Collider2D hullCollider;

	/// <summary>
	/// Counts coin bursts after LevelOneComplete; the fourth burst ends the chain.
	/// </summary>
	int piastreBurstsCounter;

	/// <summary>
	/// Full hit points: tier hp times ShipHpFromNominal, for example 200 at factor 1.5 gives 300.
	/// </summary>
	float shipHp;

	public Transform topPoint;
	public Transform bottomPoint;

	[SerializeField] Transform blackHoleForPiastres;

	SfxManager sfxMngr;

	/// <summary>
	/// Seconds until the failed menu shows after a death outside versus; it counts in unscaled time
	/// because OnDeath stops time.
	/// </summary>
	float showLvlFailedTimer;

	/// <summary>
	/// Its fill doubles as the tesla countdown: while tesla runs, Update sets it to remaining time
	/// over total time each frame.
	/// </summary>
	public Image RageProgress;
	Animator rageProgressAnimator;

	/// <summary>
	/// Total damage received this level, including overkill; only logged in ShowLvlCompleteMenu.
	/// </summary>
	float dmgTaken;

	/// <summary>
	/// True on the instance that plays the opponent in a versus fight; many methods branch on it,
	/// and Update returns at once for it.
	/// </summary>
	public bool MPOpponent;
	/// <summary>
	/// True on both ships in a versus fight: SetUp sets it for the opponent and MpOpponentSpawned
	/// sets it for the player.
	/// </summary>
	bool MpFight;
	bool versusAnnounceShown;
	/// <summary>
	/// autoAttackScript is added only to the opponent in SetUp and drives its weapons;
	/// opponentAutoAttackScript is the player's cached copy of the opponent's one, set through
	/// OpponentPlayerScript.
	/// </summary>
	PlayerAutoAttackScript autoAttackScript;
	PlayerAutoAttackScript opponentAutoAttackScript;

	[SerializeField] TextMesh hpText;

	/// <summary>
	/// In SetUp both lists are filled together, so index i of one matches index i of the other;
	/// SetUpForHarbor fills only installedCats.
	/// </summary>
	List<GameObject> installedCats;
	List<string> catsOrigNames;

	/// <summary>
	/// Set to true for some obligatory tutor fight, to disable the weapons (until cannon
	/// drop on cape panel).
	/// </summary>
	public static bool weaponDisabledForTutor;

	/// <summary>
	/// Handed to each weapon of the local player; the opponent's weapons get none.
	/// </summary>
	public LineRenderer sightLine;

	/// <summary>
	/// Write-only link between the two ships, which must be set after SetUp because the opponent
	/// branch uses autoAttackScript, ShipAnimator and teslaGunScript created there. On the opponent
	/// it aims the auto attack and tesla at the player and parents a pooled OnScreenChecker at its
	/// origin; on the player it only caches the opponent's PlayerAutoAttackScript.
	/// </summary>
	public PlayerScript OpponentPlayerScript
	{
		set
		{
			opponentPlayerScript = value;
			if (MPOpponent)
			{
				autoAttackScript.SetEnemy(opponentPlayerScript.gameObject);

				GameObject onScreenChecker = QuickPool.ObjectsPool.Spawn("OnScreenChecker", Vector2.zero, Quaternion.identity);
				onScreenChecker.transform.parent = transform;
				onScreenChecker.transform.localPosition = new Vector2(0f, 0f);
				ShipAnimator.SetTrigger("in_harbor");

				teslaGunScript.IsEnemy = true;
				teslaGunScript.SetTargetForAutoattack(opponentPlayerScript.gameObject);
			}
			else
			{
				opponentAutoAttackScript = opponentPlayerScript.GetComponent<PlayerAutoAttackScript>();
			}
		}
	}

	PlayerScript opponentPlayerScript;

	public Vector2 SpawnPoint;

	/// <summary>
	/// Scratch references reused in OnTriggerEnter2D and ComboMultiplier.
	/// </summary>
	EnemyShotScript tmpShot;
	GameObject tmpObj;

	/// <summary>
	/// Runs on the player when the opponent appears. Weapons stay locked and HUD buttons hidden
	/// while the versus announce shows; StartMPFight fires 0.4 s after the announce's visibility
	/// time, and the camera zooms out after 0.4 s.
	/// </summary>
	public void MpOpponentSpawned()
	{
		MpFight = true;

		DisableTouch();

		for (int i = 0; i < CatSlots.Length; i++)
		{
			CatSlots[i].SwithWeaponSettingsForVs();
		}
		CapSlot.SwithWeaponSettingsForVs();

		GameHud.HideButtons();

		escHandler.versusAnnounce.gameObject.SetActive(true);
		escHandler.versusAnnounce.Show();
		Invoke("StartMPFight", escHandler.versusAnnounce.VisibilityTime + 0.4f);

		Invoke("ScaleCameraForVs", 0.4f);

		MusicControllerScript.instance.PlayVsJingle();
		MusicControllerScript.instance.PauseLevelMusic();
	}

	/// <summary>
	/// Called through Invoke by its name, so renaming it breaks MpOpponentSpawned.
	/// </summary>
	void ScaleCameraForVs()
	{
		Camera.main.GetComponent<CameraFollow>().ScaleCameraForTesla(1.5f, false);
	}

	/// <summary>
	/// Current hit points, equal to shipHp right after SetUp.
	/// </summary>
	float currentHp = 1f;
	[SerializeField] float hpChangeTime = 0.2f;
	[SerializeField] float rageChangeTime = 0.2f;
	[SerializeField] float slowMotionScale = 0.5f;

	/// <summary>
	/// The timer is positive only while tesla runs, and -1 means idle; Update counts it down in
	/// scaled time.
	/// </summary>
	float teslaActivationTime = 10f;
	float teslaActivationTimer = -1f;

	/// <summary>
	/// Builds the ship for play from saved data. It needs hpFlag, hpText, CapSlot and child
	/// TeslaGunScript and ThunderstrikeScript components; for the local player every call also
	/// bumps the saved lvels_started counter.
	/// </summary>
	public void SetUp()
	{
        if (SecurePlayerPrefs.HasKey("current_avatar_lvl"))
        {
            Level = (short) SecurePlayerPrefs.GetInt("current_avatar_lvl");
        }

		sfxMngr = Singletons.Get<SfxManager>();

		ShipAnimator = GetComponent<Animator>();
		
		SailHPMaterial = hpFlag.material;

		teslaGunScript = GetComponentInChildren<TeslaGunScript>();

		thunderstrikeScript = GetComponentInChildren<ThunderstrikeScript>();

		if (!MPOpponent)
		{
			EnemyScript.Level = Level;

			EnemyScript.harpoonLearned = SecurePlayerPrefs.HasKey("harpoon_is_learned");
			EnemyScript.rocketTapLearned = SecurePlayerPrefs.HasKey("rocket_tap_is_learned");

			adjustParallaxScript = Camera.main.GetComponent<AdjustParallaxLayersScript>();

			onScreenList = new List<EnemyScript>();

			// A missing key counts as 0, so the first start stores 1.
			int levelsStarted = 0;
			if (SecurePlayerPrefs.HasKey("lvels_started"))
			{
				levelsStarted = SecurePlayerPrefs.GetInt("lvels_started");
			}
			levelsStarted = levelsStarted + 1;
			SecurePlayerPrefs.SetInt("lvels_started", levelsStarted);

			rageProgressAnimator = RageProgress.GetComponentInParent<Animator>();

			sfxMngr.PlayPiratShipStart();
		}
		else
		{
			hullCollider.gameObject.layer = LayerMask.NameToLayer("Enemy");
			shieldCollider.gameObject.layer = LayerMask.NameToLayer("Enemy");

			autoAttackScript = gameObject.AddComponent(typeof(PlayerAutoAttackScript)) as PlayerAutoAttackScript;
			autoAttackScript.autoAttackWithBoosters = true;

			if (hpFlag != null)
			{
				// Turns the flag's grandparent and the hp text 180 degrees around y so they face
				// the opposite way on the opponent.
				tempVector = hpFlag.transform.parent.parent.localEulerAngles;
				tempVector.y = 180f;
				hpFlag.transform.parent.parent.localEulerAngles = tempVector;
				hpText.transform.localEulerAngles = tempVector;
			}

			MpFight = true;
		}

		catsOrigNames = new List<string>();
		installedCats = new List<GameObject>();

		// Saved setup for whichever side this instance plays.
		var ship = MPOpponent ? SpecialEffectsHelper.opponentShip : SpecialEffectsHelper.playerShip;

		string weaponName = "cap_cannon";
		shipHp = InventoryScript.hullsData[ship.ShipName].tiers[ship.ShipTier].hp * ship.ShipHpFromNominal;
		hpText.text = (int) shipHp + "";
		currentHp = shipHp;
		currentHpPercent = 1f;
		shownHpPercent = currentHpPercent;

        // The cap cannon level is the ship's Lvl capped at the last tier index. For example, Lvl 7
        // with 5 tiers gives 4: the prefab cap_cannon_level_4 is spawned and its stats are read
        // from tiers[3].
        int weaponLevel = Mathf.Min(ship.Lvl, InventoryScript.weaponsData["cap_cannon"].tiers.Count - 1);
        GameObject weap = ObjectsPool.Spawn(weaponName + "_level_" + weaponLevel, Vector3.zero,
						Quaternion.identity);
		installedCats.Add(weap);
		catsOrigNames.Add(weap.name);
		weap.transform.parent = CapSlot.transform;
		weap.transform.localPosition = Vector3.zero;
		weap.transform.localScale = Vector3.one;
		weap.transform.localRotation = Quaternion.identity;
		// The pool name is stored before this rename so DespawnWeapons can restore it.
		weap.name = weaponName;
		AngryWeapon script = weap.GetComponentInChildren<AngryWeapon>();
		script.damage = InventoryScript.weaponsData[weaponName].tiers[weaponLevel - 1].dmg;
		script.reloadTime = InventoryScript.weaponsData[weaponName].tiers[weaponLevel - 1].reload;
        script.criticalChance = InventoryScript.weaponsData[weaponName].tiers[weaponLevel - 1].critChance;
        script.extraDamage = InventoryScript.weaponsData[weaponName].tiers[weaponLevel - 1].extraDmg;

		if (!MPOpponent)
		{
			script.sightLine = sightLine;
		}
		else
		{
			autoAttackScript.items.Add(script);
		}

		script.PlayerScript = this;

		script.IsEnemy = MPOpponent;

		// Thunderstrike damage to the opponent sums each weapon's damage, truncated to int, times
		// its maxMultishot.
		thunderstrikeScript.DamageToOpponent += (int) script.damage * script.maxMultishot;
        
		CapSlot.SetupWeapon(script);
        
		// Inactive slots are hidden, and active slots with an empty item name stay empty. Prefab
		// names use tier plus one, so tier 2 spawns name_level_3, while stats come from
		// tiers[tier] scaled by the ship's per-slot factors.
		for (int i = 0; i < CatSlots.Length; i++)
		{
			if (!ship.ShipActiveSlots[i])
			{
				CatSlots[i].gameObject.SetActive(false);

				continue;
			}

			if (ship.InstalledItemNames[i].Length > 0)
			{
				GameObject weapon = ObjectsPool.Spawn(ship.InstalledItemNames[i] + "_level_" + (ship.InstalledItemTiers[i] + 1), Vector3.zero,
					Quaternion.identity);
				installedCats.Add(weapon);
				catsOrigNames.Add(weapon.name);
				weapon.transform.parent = CatSlots[i].transform;
				weapon.transform.localPosition = Vector3.zero;
				weapon.transform.localScale = Vector3.one;
				weapon.transform.localRotation = Quaternion.identity;
				weapon.name = ship.InstalledItemNames[i];
				AngryWeapon weaponScript = weapon.GetComponentInChildren<AngryWeapon>();

				weaponScript.damage = InventoryScript.weaponsData[ship.InstalledItemNames[i]].tiers[ship.InstalledItemTiers[i]].dmg *
                    ship.ItemsDmg[i];
                
                weaponScript.extraDamage = InventoryScript.weaponsData[ship.InstalledItemNames[i]].tiers[ship.InstalledItemTiers[i]].extraDmg *
                    ship.ItemsExtraDmg[i];

                weaponScript.reloadTime = InventoryScript.weaponsData[ship.InstalledItemNames[i]].tiers[ship.InstalledItemTiers[i]].reload * ship.ItemsReload[i];

                weaponScript.criticalChance = InventoryScript.weaponsData[ship.InstalledItemNames[i]].tiers[ship.InstalledItemTiers[i]].critChance * ship.ItemsCritChance[i];

                weaponScript.maxMultishot = InventoryScript.weaponsData[ship.InstalledItemNames[i]].multishot;

				if (!MPOpponent)
				{
					weaponScript.sightLine = sightLine;
				}
				else
				{
					autoAttackScript.items.Add(weaponScript);
				}

				weaponScript.PlayerScript = this;

				weaponScript.IsEnemy = MPOpponent;

				thunderstrikeScript.DamageToOpponent += (int) weaponScript.damage*weaponScript.maxMultishot;

				CatSlots[i].SetupWeapon(weaponScript);
			}
		}

		for (int i = 0; i < bodyUpgradeDetails.Length; i++)
		{
			UpgradeDetailScript bodyUpgradeDetail = bodyUpgradeDetails[i];

			bodyUpgradeDetail.gameObject.SetActive(ship.ShipTier >= bodyUpgradeDetail.EneabledAtTier);
		}

		specialEffectsHelper = Singletons.Get<SpecialEffectsHelper>();
		
		// The saved float score is truncated to whole points.
		score = 0;
		if (SecurePlayerPrefs.HasKey("score"))
		{
			score = (int)SecurePlayerPrefs.GetFloat("score");
		}

		// tut begin
		if (!MPOpponent)
		{
			ShipAnimator.SetTrigger("ship_in");
			for (int i = 0; i < CatSlots.Length; i++)
			{
				CatSlots[i].PlayAppear();
			}
			CapSlot.PlayAppear();
			// Until the cannon tutorial key exists, every weapon starts locked, and EnableTouch
			// then unlocks only the cap cannon.
			if (!SecurePlayerPrefs.HasKey("cannon_is_learned"))
			{
				weaponDisabledForTutor = true;
				DisableTouch();
			}
		}
		else
		{
			ShipAnimator.SetBool("in_harbor", true);
		}
		// tut end

	}

	/// <summary>
	/// Builds a display ship from backend data. Old weapons are despawned and Dead is set, so
	/// Damage and Update's play logic stay off, and hp is shown as text only. For the player's own
	/// ship inventoryIdx is read per slot; arenaEnemy ships skip the slot wiring, switch their
	/// weapons to aquarium mode and turn their hp text 180 degrees.
	/// </summary>
	public void SetUpForHarbor(BackendCommunicationHandler.ShipSetupData shipData, int[] inventoryIdx = null, bool arenaEnemy = false)
	{
		HullSlot.gameObject.SetActive(true);
		if (ShipAnimator == null)
		{
			ShipAnimator = GetComponent<Animator>();
		}
		ShipAnimator.SetBool("in_harbor", true);
		if (installedCats == null)
		{
			installedCats = new List<GameObject>();
		}

		// Called without gameplay because harbor weapons are never renamed, so no names need
		// restoring.
		DespawnWeapons();
		Dead = true;

		hpText.text = (int) (InventoryScript.hullsData[shipData.ShipName].tiers[shipData.ShipTier].hp*shipData.ShipHpFromNominal) + "";

		for (int i = 0; i < bodyUpgradeDetails.Length; i++)
		{
			UpgradeDetailScript bodyUpgradeDetail = bodyUpgradeDetails[i];

			bodyUpgradeDetail.gameObject.SetActive(shipData.ShipTier >= bodyUpgradeDetail.EneabledAtTier);
		}

		string weaponName = "cap_cannon";
		// The harbor cap cannon is always the level 1 prefab.
		GameObject weap = ObjectsPool.Spawn(weaponName + "_level_" + 1, Vector3.zero,
						Quaternion.identity);
		weap.transform.parent = CapSlot.transform;
		weap.transform.localPosition = Vector3.zero;
		weap.transform.localScale = Vector3.one;
		weap.transform.localRotation = Quaternion.identity;

		installedCats.Add(weap);

		for (int i = 0; i < CatSlots.Length; i++)
		{
			if (!shipData.ShipActiveSlots[i])
			{
				CatSlots[i].gameObject.SetActive(false);

				continue;
			}

			CatSlots[i].gameObject.SetActive(true);
			CatSlots[i].ClearHarborInstalledItem();

			if (shipData.InstalledItemNames[i].Length > 0)
			{
				GameObject weapon = ObjectsPool.Spawn(shipData.InstalledItemNames[i] + "_level_" + (shipData.InstalledItemTiers[i] + 1), Vector3.zero,
					Quaternion.identity);
				weapon.transform.parent = CatSlots[i].transform;
				weapon.transform.localPosition = Vector3.zero;
				weapon.transform.localScale = Vector3.one;
				weapon.transform.localRotation = Quaternion.identity;

				installedCats.Add(weapon);

				if (!arenaEnemy)
				{
					CatSlots[i].SetupHarborWeapon(weapon,
						shipData.InstalledItemNames[i] + "_world_level" + shipData.InstalledItemTiers[i], inventoryIdx[i]);
				}
				else
				{
					weapon.GetComponentInChildren<AngryWeapon>().HandleAquariumActivation();
				}
			}
		}

		foreach (GameObject teslaPart in TeslaParts)
        {
            // Tesla parts show from avatar Level 10; SetUpForHarbor does not load Level, so before
            // any SetUp it is 0.
            teslaPart.SetActive(Level >= 10);
        }

		if (hpFlag != null)
		{
			hpFlag.transform.parent.parent.gameObject.SetActive(false);
		}

		tempVector = Vector3.zero;
		if (arenaEnemy)
		{
			tempVector.y = 180f;
		}
		hpText.transform.localEulerAngles = tempVector;
	}

	public void UpdateSlotInventoryIdx(int slotIdx, int newInventoryIdx)
	{
		CatSlots[slotIdx].UpdateInventoryIdx(newInventoryIdx);
	}

	/// <summary>
	/// Unparents every tracked weapon and returns it to the pool, then clears the list. With
	/// gameplay true it first restores the pool names from catsOrigNames, which needs the matching
	/// entries that SetUp adds.
	/// </summary>
	public void DespawnWeapons(bool gameplay = false)
	{
		for (int i = 0; i < installedCats.Count; i++)
		{
			installedCats[i].transform.parent = null;
			if (gameplay)
			{
				installedCats[i].name = catsOrigNames[i];
			}
			ObjectsPool.Despawn(installedCats[i]);
		}

		installedCats.Clear();
	}

	/// <summary>
	/// Only the local player uses it. The failed-menu timer runs before the Dead check because it
	/// starts after death, and it counts unscaled time because OnDeath stops time. The tesla timer
	/// counts scaled time, so pause and slow motion stretch it.
	/// </summary>
	void Update()
	{
		if (MPOpponent)
		{
			return;
		}

		if (showLvlFailedTimer > 0f)
		{
			showLvlFailedTimer -= Time.unscaledDeltaTime;
			if (showLvlFailedTimer <= 0f)
			{
				ShowLvlFailedMenu();
			}
		}

		if (Dead || isPause)
		{
			return;
		}

		if (teslaActivationTimer > 0f)
		{
			teslaActivationTimer -= Time.deltaTime;

			if (teslaActivationTimer <= 0f)
			{
				// When time runs out, tesla turns off with the default duration and the
				// achievement is reported.
				SetTeslaGunEnabled(false, 10f);
				AchievementHandler.OnTeslaComplete();
			}

			// For example, 4 s left out of 10 makes the bar 0.4 full; on the expiry frame the
			// ratio is zero or below.
			RageProgress.fillAmount = teslaActivationTimer / teslaActivationTime;
		}
	}

	/// <summary>
	/// Returns false with no effect when dead, finished, paused or already shielded. Otherwise
	/// DisableShield is invoked by name after time seconds of scaled time.
	/// </summary>
	public bool ActvateShield(float time)
	{
		if (Dead || levelComplete || isPause || isShieldActivated)
		{
			return false;
		}

		ShipAnimator.SetBool("shield_activated", true);

		shieldCollider.enabled = true;
		isShieldActivated = true;

		Invoke("DisableShield", time);

		sfxMngr.PlayShieldOnSound();

		return true;
	}

	void DisableShield()
	{
		ShipAnimator.SetBool("shield_activated", false);

		shieldCollider.enabled = false;
		isShieldActivated = false;

		sfxMngr.PlayShieldOffSound();
	}

	/// <summary>
	/// The three shot modifiers share DectivateShotModifiers and one flag, so starting another
	/// while one runs fails until the invoke ends it.
	/// </summary>
	public bool ActivateBreakThroughShots(float time)
	{
		if (Dead || levelComplete || isPause || shotModifierActivated)
		{
			return false;
		}

		CapSlot.SetBreakthrough();

		for (int i = 0; i < CatSlots.Length; i++)
		{
			CatSlots[i].SetBreakthrough();
		}

		shotModifierActivated = true;

		Invoke("DectivateShotModifiers", time);

		return true;
	}

	public bool ActivateStunShots(float time)
	{
		if (Dead || levelComplete || isPause || shotModifierActivated)
		{
			return false;
		}

		CapSlot.SetStun();

		for (int i = 0; i < CatSlots.Length; i++)
		{
			CatSlots[i].SetStun();
		}

		shotModifierActivated = true;

		Invoke("DectivateShotModifiers", time);

		return true;
	}

	public bool ActivateElectricShots(float time)
	{
		if (Dead || levelComplete || isPause || shotModifierActivated)
		{
			return false;
		}

		CapSlot.SetElectric();

		for (int i = 0; i < CatSlots.Length; i++)
		{
			CatSlots[i].SetElectric();
		}

		shotModifierActivated = true;

		Invoke("DectivateShotModifiers", time);

		return true;
	}

	void DectivateShotModifiers()
	{
		CapSlot.DisableWeaponModifier();

		for (int i = 0; i < CatSlots.Length; i++)
		{
			CatSlots[i].DisableWeaponModifier();
		}

		shotModifierActivated = false;
	}

	/// <summary>
	/// In a versus fight it only checks that type equals the opponent's hullType and ignores Dead
	/// and pause. Otherwise it needs a live pattern and one on-camera enemy whose ExposedWeaponType
	/// modulo 10 equals type, so 23 matches type 3. The search stops at the first match because
	/// only the list's count is used.
	/// </summary>
	public bool Thunderstrike(short type, float duration)
	{
		if (MpFight)
		{
			if (opponentPlayerScript.hullType != type)
			{
				return false;
			}

			parallax.FadeInNightSky(thunderstrikeScript.AttackTime);
			thunderstrikeScript.AttackMpOpponent();

			return true;
		}

		if (!Dead && !levelComplete && !isPause && generator.currentPatternScript != null)
		{
			onScreenList.Clear();

			if(generator)
			foreach (EnemyScript enemyScript in generator.currentPatternScript.GetAliveEnemies())
			{
				if (enemyScript != null && enemyScript.IsOnCamera &&
					enemyScript.ExposedWeaponType%10 == type)
				{
					onScreenList.Add(enemyScript);

					break;
				}
			}

			if (onScreenList.Count != 0)
			{
				// The duration is stored before Attack so both the strike and the sky fade use it.
				thunderstrikeScript.AttackTime = duration;
				thunderstrikeScript.Attack(type);
				parallax.FadeInNightSky(thunderstrikeScript.AttackTime);

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Enabling fails while tesla already runs, or when there are no live enemies outside a versus
	/// fight. Passing afterRessurect resumes it with the remaining time rather than restarting it.
	/// </summary>
	public bool SetTeslaGunEnabled(bool isEnabled, float duration = 10f, bool afterRessurect = false)
	{
		if (isEnabled)
		{
			// && binds tighter than ||, so enabling fails when tesla is running and this is not a
			// resume, or, outside versus, when there is no pattern or it has no living enemies.
			if (teslaActivationTimer > 0f && !afterRessurect || (generator.currentPatternScript == null || generator.currentPatternScript.GetAliveEnemies().Count == 0) && !MpFight)
			{
				return false;
			}
		}

		// Stored even when disabling, so the drain ratio below uses the new value.
		teslaActivationTime = duration;

		teslaGunScript.SetEnabled(isEnabled);

		rageProgressAnimator.SetBool("in_rage", isEnabled);
		rageProgressAnimator.SetBool("hidden", !isEnabled);

		if (isEnabled)
		{
			DisableTouch();

			if (!afterRessurect)
			{
				teslaActivationTimer = teslaActivationTime;
			}

			// The bar animates from empty to full over rageChangeTime; restarting the coroutine by
			// name drops any animation already in progress.
			lastRagePercent = 0f;
			currentRagePercent = 1f;
			rageProgressChangeTimer = rageChangeTime;

			StopCoroutine("SmoothTeslaProgress");
			StartCoroutine("SmoothTeslaProgress");
		}
		else
		{
			EnableTouch();

			// The bar drains from its remaining fraction only if time was left; after natural
			// expiry it stays where Update left it.
			if (teslaActivationTimer > 0.01f)
			{
				lastRagePercent = teslaActivationTimer/teslaActivationTime;
				currentRagePercent = 0f;
				rageProgressChangeTimer = rageChangeTime;

				StopCoroutine("SmoothTeslaProgress");
				StartCoroutine("SmoothTeslaProgress");
			}

		}

		return true;
	}

	/// <summary>
	/// The opponent's tesla ignores the rage bar. The timer is set to 1 only as a running flag,
	/// which Update never counts down for the opponent, and DisableMpOpponentTesla resets it to -1
	/// after duration.
	/// </summary>
	public bool EnableMpOpponentTesla(float duration)
	{
		if (teslaActivationTimer > 0f)
		{
			return false;
		}

		teslaActivationTimer = 1f;
		teslaGunScript.SetEnabled(true);

		Invoke("DisableMpOpponentTesla", duration);

		return true;
	}

	void DisableMpOpponentTesla()
	{
		teslaActivationTimer = -1f;
		teslaGunScript.SetEnabled(false);
	}

	/// <summary>
	/// Picks uniformly among on-camera, living enemies of the matching type; integer Random.Range
	/// excludes its upper bound, so the index stays inside the list. Bosses and enemies without a
	/// HealthScript are not hit, and the call then returns false.
	/// </summary>
	public bool KillRandomEnemyOnScreen(float Damage,  short type)
	{
		onScreenList.Clear();

		foreach (EnemyScript enemyScript in generator.currentPatternScript.GetAliveEnemies())
		{
			if (enemyScript != null && enemyScript.IsOnCamera && !enemyScript.Dead &&
				enemyScript.ExposedWeaponType%10 == type)
			{
				onScreenList.Add(enemyScript);
			}
		}

		if (onScreenList.Count != 0)
		{
			HealthScript healthScript = onScreenList[UnityEngine.Random.Range(0, onScreenList.Count)].GetComponent<HealthScript>();
			if (healthScript != null && !healthScript.isBoss)
			{
				healthScript.Damage(Damage, 0f, ULTRA_WEAPON, 0);
				specialEffectsHelper.ThunderHit(healthScript.transform.position);
				escHandler.lvlComplete.MakeDamage = Damage;

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Applies the thunderstrike sum built in SetUp to the opponent and shows the hit effect on it.
	/// </summary>
	public void DmgMpOpponentWithThunderstrike()
	{
		if (MpFight)
		{
			opponentPlayerScript.Damage(thunderstrikeScript.DamageToOpponent);
			specialEffectsHelper.ThunderHit(opponentPlayerScript.transform.position);
		}
	}

	/// <summary>
	/// Lowers hp, clamps it at 0, and refreshes the text, the damage visuals and the flag. The flag
	/// eases from the value currently shown, not from the old hp, so rapid hits chain smoothly.
	/// Example: shipHp 300, hp 150 and a hit of 60 give 90 hp and a percent of 0.3. Death triggers
	/// at 0.5 hp or less, so a fractional remainder below half a point counts as dead.
	/// </summary>
	public void Damage(float damageCount)
	{
		if (levelComplete || Dead)
		{
			return;
		}

		dmgTaken += damageCount;

		lastHpPercent = shownHpPercent;

		currentHp -= damageCount;
		if (currentHp < 0f)
		{
			currentHp = 0f;
		}

		currentHpPercent = currentHp / shipHp;

		hpText.text = (int) currentHp + "";

        if (!MPOpponent)
		{
			// Reported to the level-complete menu per hit, and only for the local player.
			escHandler.lvlComplete.TakeDamage = damageCount;
		}

		AdjustDamageEffects();

		hpChangeTimer = hpChangeTime;
		StopCoroutine("SmoothHpProgress");
		StartCoroutine("SmoothHpProgress");

		ShipAnimator.SetTrigger("damage_blink");

		if (currentHp <= 0.5f)
		{
			if (Level > 0)
			{
				OnDeath();
			}
			else
			{
				LevelOneComplete();
			}

			// A slow motion ends here; the pause of a death outside versus (time scale 0) stays.
			if (Time.timeScale > 0f && Time.timeScale < 1f)
			{
				SpecialEffectsHelper.SlowMotion(1f);
			}
		}
	}

	/// <summary>
	/// Handles three sources: ramming enemies, ramming green circle enemies, and shots. Rams cost
	/// 5% of full hp, or the green enemy's Damage, unless the shield is up, and the rammer is then
	/// killed with maximum damage either way. Shots are enemy shots during a level and player shots
	/// during versus.
	/// </summary>
	void OnTriggerEnter2D(Collider2D otherCollider)
	{
		if (otherCollider.CompareTag("Enemy"))
		{
			EnemyScript enemyScript = otherCollider.GetComponentInParent<EnemyScript>();
			// An enemy already destroyed by a shot no longer crashes into the ship.
			if (enemyScript.KilledByShot)
			{
				return;
			}

			SpecialEffectsHelper.CrashHit(otherCollider.transform.position);

			if (!isShieldActivated)
			{
				ResetCombo();

				LevelCompleteMenu.enemieMissed = true;
				// At Level 0 a ram is skipped when hp is not above 5% of full; with shipHp 300 the
				// ram costs 15 and is skipped at 15 hp or less.
				if (Level != 0 || currentHp > shipHp * 0.05f) {
					Damage(shipHp * 0.05f);
				}
			}

			// If no HealthScript exists in the rammer's parents the call throws, and the exception
			// is swallowed here.
			try
			{
				otherCollider.GetComponentInParent<HealthScript>().Damage(float.MaxValue, 0f, isShieldActivated ? 509 : 0, 0);
			}
			catch (Exception)
			{
				
			}

			// Returning here keeps enemy rams out of the shot handling below, while green circle
			// hits fall through to it.
			return;
		}
		else if (otherCollider.CompareTag("GreenCircleEnemy"))
		{
			GreenCircleEnemyScript greenCircleEnemyScript = otherCollider.GetComponentInParent<GreenCircleEnemyScript>();
			if (greenCircleEnemyScript.KilledByShot)
			{
				return;
			}

			SpecialEffectsHelper.CrashHit(otherCollider.transform.position);

			if (!isShieldActivated)
			{
				ResetCombo();

				Damage(greenCircleEnemyScript.Damage);
			}

			try
			{
				otherCollider.GetComponentInParent<HealthScript>().Damage(float.MaxValue, 0f, isShieldActivated ? 509 : 0, 0);
			}
			catch (Exception)
			{
				
			}
		}
		// Outside versus, only EnemyShotScript hits with positive damage count.
		if (!MpFight)
		{
			tmpShot = null;

			tmpShot = otherCollider.GetComponent<EnemyShotScript>();
			if (!ReferenceEquals(tmpShot, null) && tmpShot.damage > 0f)
			{
				if (tmpShot.modifier == MACHINEGUN_MODIFIER)
				{
					SpecialEffectsHelper.BulletHitEffect(tmpShot.transform.position);
				}
				else if (tmpShot.modifier == BOSS_BARREL_MODIFIER)
				{
					SpecialEffectsHelper.BossBarrelHitEffect(tmpShot.transform.position);
				}
				else
				{
					SpecialEffectsHelper.HitExplosion(tmpShot.transform.position);
				}

				if (!isShieldActivated)
				{
					// At Level 0 a shot is skipped when hp is not above its damage, except boss
					// rockets and the boss cutscene tesla, which always land.
					if (Level != 0 || currentHp > tmpShot.damage || tmpShot.modifier == BOSS_ROCKET_MODIFIER || tmpShot.modifier == BOSS_CUTSCENE_TESLA)
					{
						Damage(tmpShot.damage);
					}
				}

				// Boss rockets are not told that they hit.
				if (tmpShot.modifier != BOSS_ROCKET_MODIFIER)
				{
					tmpShot.OnHit();
				}
				
				if (!tmpShot.IsBossRocket)
				{
					sfxMngr.PlayShipBulletHit();
				}
			}
		}
		else
		{
			PlayerShotScript playerShotScript = otherCollider.GetComponent<PlayerShotScript>();
			if (!ReferenceEquals(playerShotScript, null))
			{
				if (!isShieldActivated)
				{
					// When the weapon and hull types match modulo 10, extraDamage is added to the
					// shot object itself.
					if (playerShotScript.weapon%10 == hullType % 10)
					{
						playerShotScript.damage += playerShotScript.extraDamage;
					}

					// Rolls an integer from 0 to 99 and crits when the roll is at or below
					// criticalChance; a crit doubles the damage after the bonus, so 20 plus 5
					// extra becomes 50.
					bool crit = UnityEngine.Random.Range(0, 100) <= playerShotScript.criticalChance;
					if (crit)
					{
						playerShotScript.damage *= 2;
					}

					Damage(playerShotScript.damage);

                    tmpObj = null;
                    // The pooled damage label gets a random tilt within 5 degrees either way and
                    // is flagged by whether this ship is the local player.
                    tmpObj = ObjectsPool.Spawn("HitDmgCanvas", playerShotScript.transform.position, Quaternion.identity);
                    if (!ReferenceEquals(tmpObj, null))
                    {
                        dmgLabelScript = null;
                        dmgLabelScript = tmpObj.GetComponent<DmgLabelGameWorld>();

                        tempVector = Vector3.zero;
                        tempVector.z = UnityEngine.Random.Range(-5f, 5f);
                        tmpObj.transform.eulerAngles = tempVector;

                        if (!ReferenceEquals(dmgLabelScript, null))
                        {
                            dmgLabelScript.ResetDmgLabel(playerShotScript.damage, !MPOpponent, crit);
                        }
                    }
				}

				sfxMngr.PlayShipBulletHit();
			}
        }
	}

	private ComboLableGameWorld comboLabelScript;
	private DmgLabelGameWorld dmgLabelScript;

	/// <summary>
	/// Does nothing when already dead. In versus it stops the attacking auto attack, starts the
	/// other ship's win animation, and for the local player posts the result and shows the failed
	/// menu without stopping time. During a level it stops time, switches to the death camera,
	/// halts the enemies and leaves the failed menu to Update's 2 s unscaled timer.
	/// </summary>
	void OnDeath()
	{
		if (Dead)
		{
			return;
		}

		ShipAnimator.SetBool("dead", true);
		for (int i = 0; i < CatSlots.Length; i++)
		{
			CatSlots[i].PlayDeath();
		}
		CapSlot.PlayDeath();

		if (!MPOpponent)
		{
			// Tesla is turned off before Dead is set; the opponent has no rage bar animator, so it
			// skips this step.
			SetTeslaGunEnabled(false);
		}

		Dead = true;

		if (MpFight)
		{
			if (!MPOpponent)
			{
				opponentAutoAttackScript.StopFight();
			}
			else
			{
				autoAttackScript.StopFight();
			}

			opponentPlayerScript.StartWinAnimation();

			if (MPOpponent)
			{
				return;
			}

			DisableTouch();

			GameHud.DeactivateControls();

			// The Facebook user id is sent when logged in, otherwise the text "null".
			string fbId = "null";
			if (FB.IsLoggedIn)
			{
				fbId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
			}

		    // Results are not posted while the quick fight key exists.
		    if (!SecurePlayerPrefs.HasKey("quick_fight_flag"))
		    {
		        BackendCommunicationHandler.instance.PostFightResults(SpecialEffectsHelper.playerShip, SpecialEffectsHelper.opponentShip.ID, 1, opponentPlayerScript.GetTrophiesCount(), fbId, 0);
		    }

			escHandler.failedMenu.Show(false , false, true);

			return;
		}

		DisableTouch();

		GameHud.DeactivateControls();

		specialEffectsHelper.EnableDeathCamera();

		PauseTime();

		showLvlFailedTimer = 2f;

		if (generator.currentPatternScript != null)
		{
			for (int i = 0; i < generator.currentPatternScript.GetAliveEnemies().Count; i++)
			{
				generator.currentPatternScript.GetAliveEnemies()[i].StopMovement(true, true);
			}
		}

		sfxMngr.PlayPiratesDeath();

		ResetCombo();
	}

	void ShowLvlFailedMenu()
	{
		escHandler.failedMenu.Show();
	}

	/// <summary>
	/// The combo is raised first, so the first kill after a reset scores times 1 and the third kill
	/// in a row scores times 3.
	/// </summary>
	public void OnEnemyKilling(int score, Vector3 pos, bool increaseRage = true)
	{
		ComboMultiplier(pos);

		escHandler.lvlComplete.ScoreEarned = score*combo;
		this.score += score*combo;

		MissionsControllerScript.IncrementMissionProgressIfActive(19, score*combo);

		LevelCompleteMenu.coinsSpawned++;
	}

	/// <summary>
	/// Opens the illuminator; each pickup cancels the pending close, so it shuts 0.4 s after the
	/// last pickup.
	/// </summary>
	public void PiastrePickUp()
	{
		escHandler.lvlComplete.PiastresPickedUp = 1;

		MissionsControllerScript.IncrementMissionProgressIfActive(0, 1);

		LevelCompleteMenu.coinsPickup++;

		ShipAnimator.SetBool("illuminator_open", true);

		CancelInvoke("CloseIlluminator");
		Invoke("CloseIlluminator", 0.4f);

		sfxMngr.PlayPiastrePickupSound();
	}

	void CloseIlluminator()
	{
		ShipAnimator.SetBool("illuminator_open", false);
	}

	/// <summary>
	/// Combo labels appear only from the second kill on, and every fifth combo plays a shout.
	/// </summary>
	void ComboMultiplier(Vector3 pos)
	{
		combo++;
		escHandler.lvlComplete.MaxCombo = combo;
		GameHud.UpdateComboText(combo);

		escHandler.lvlComplete.MaxCombo = combo;

		if (combo > 1)
		{
			tmpObj = null;
			tmpObj = ObjectsPool.Spawn("ComboCanvas", pos, Quaternion.identity);
			if (!ReferenceEquals(tmpObj, null))
			{
				comboLabelScript = null;
				comboLabelScript = tmpObj.GetComponent<ComboLableGameWorld>();

				tempVector = Vector3.zero;
				tempVector.z = UnityEngine.Random.Range(-5f, 5f);
				tmpObj.transform.eulerAngles = tempVector;

				if (!ReferenceEquals(comboLabelScript, null))
				{
					comboLabelScript.ResetComboLabel(combo);
				}
			}

			if (combo % 5 == 0)
			{
				sfxMngr.PlayRandomShout();
			}

			AchievementHandler.OnComboAchived(combo);
		}
	}

	/// <summary>
	/// The HUD is given 1, the multiplier the next kill will use, while combo itself returns to 0.
	/// </summary>
	public void ResetCombo()
	{
		combo = 0;
		GameHud.UpdateComboText(1);
	}

	/// <summary>
	/// Runs once. It restores normal time, including the fixed and maximum delta, if slow motion
	/// was active. The opponent only stops its attack; the local player locks controls, saves
	/// score, turns tesla off and opens the complete menu after 2 s.
	/// </summary>
	public void StartWinAnimation()
	{
		if (levelComplete)
		{
			return;
		}

		levelComplete = true;

		ShipAnimator.SetBool("win", true);

		if (Time.timeScale < 1f)
		{
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Time.maximumDeltaTime = 0.03333f;
		}

		if (MPOpponent)
		{
			autoAttackScript.StopFight();

            return;
		}

		DisableTouch();

		GameHud.DeactivateControls();
		GameHud.Hide();
		if (!ReferenceEquals(MusicControllerScript.instance, null))
		{
			MusicControllerScript.instance.PauseLevelMusic();
		}

		sfxMngr.PlayVictoryShout();

		Invoke("ShowLvlCompleteMenu", 2f);

		SecurePlayerPrefs.SetFloat("score", score);

		if (teslaGunScript.IsEnabled)
		{
			SetTeslaGunEnabled(false);
		}

		MissionsControllerScript.IncrementMissionProgressIfActive(8, 1);

		if (escHandler.dialogsMenu.HaveEndDialog())
		{
			escHandler.dialogsMenu.ShowEndDialog();
		}
	}

	/// <summary>
	/// Parallax stops only for the local player, and HUD buttons hide only in a boss fight; the
	/// flag is kept for StartMoveAfterResurrect.
	/// </summary>
	public void StopMovement(bool inBossFight = false)
	{
		this.inBossFight = inBossFight;
		
		if (!MPOpponent)
		{
			adjustParallaxScript.StopParallaxLayers();
		}

		if (inBossFight)
		{
			GameHud.HideButtons();
		}
	}

	/// <summary>
	/// Invoked by name from MpOpponentSpawned after the announce; OpponentPlayerScript must be set
	/// first so that opponentAutoAttackScript exists.
	/// </summary>
	public void StartMPFight()
	{
		MusicControllerScript.instance.PauseVsJingle();
		MusicControllerScript.instance.PlayLevelMusic();

		opponentAutoAttackScript.StartFight();
		GameHud.ShowButtons();
		EnableTouch();
	}

	public void ShowLvlCompleteMenu()
	{
		Debug.Log("Dmg taken: " + dmgTaken);
		escHandler.lvlComplete.Show();
		sfxMngr.PlayWinSound();
	}

	/// <summary>
	/// PauseTime stores the current scale, so Unpause brings back a slow motion that was running.
	/// </summary>
	public void Pause()
	{
		if (!isPause && !Dead && !levelComplete)
		{
			PauseTime();
			isPause = true;
			MusicControllerScript.instance.PauseLevelMusic();
		}
	}

	public void Unpause()
	{
		if (isPause)
		{
			isPause = false;
			MusicControllerScript.instance.PlayLevelMusic();
			UnPauseTime();
		}
	}

	float timescaleBeforePause;

    /// <summary>
    /// Each call overwrites timescaleBeforePause, so PauseTime and UnPauseTime calls must not nest.
    /// </summary>
    public void PauseTime()
	{
		timescaleBeforePause = Time.timeScale;
		SpecialEffectsHelper.SlowMotion(0f);
	}

	public void UnPauseTime()
	{
		SpecialEffectsHelper.SlowMotion(timescaleBeforePause);
	}

	/// <summary>
	/// Revives when saved rubies cover ContinuePrice or forAds is true. Hp refills and the flag
	/// rises from empty over 0.5 s; rubies are charged only when the revive is not from ads, and
	/// the price grows by RessurectPriceGrowth either way. Tesla resumes with its remaining time if
	/// any was left, otherwise weapons unlock.
	/// </summary>
	public bool ContinueButtonPresssed(bool forAds = false)
	{
		int rubyCount = 0;
        if (SecurePlayerPrefs.HasKey("ruby"))
        {
            rubyCount = (int) SecurePlayerPrefs.GetFloat("ruby");
        }

		if (rubyCount >= escHandler.failedMenu.ContinuePrice || forAds)
		{
			specialEffectsHelper.DisableDeathCamera();

			lastHpPercent = 0f;
			currentHp = shipHp;
			hpText.text = (int) currentHp + "";
			currentHpPercent = 1f;

			hpChangeTimer = 0.5f;
			StopCoroutine("SmoothHpProgress");
			StartCoroutine("SmoothHpProgress");

			AdjustDamageEffects();

			if (!forAds)
			{
				// For example, 50 rubies at a price of 20 leaves 30.
				rubyCount -= escHandler.failedMenu.ContinuePrice;
				SecurePlayerPrefs.SetFloat("ruby", rubyCount);
				if (!SecurePlayerPrefs.HasKey("used_free_ressurect"))
				{
					SecurePlayerPrefs.SetBool("used_free_ressurect", true);
				}
			}
			else
			{
				LevelFailedScript.adsRessurectUsed = true;
			}


			escHandler.failedMenu.ContinuePrice += Constants.RessurectPriceGrowth;

			ShipAnimator.SetBool("dead", false);

			GameHud.ActivateControls();

			if (teslaActivationTimer > 0.01f)
			{
				SetTeslaGunEnabled(true, 10f, true);
			}
			else
			{
				EnableTouch();
			}

			UnPauseTime();

			// The enemies that OnDeath stopped sail on.
			if (generator.currentPatternScript != null)
			{
				StartMoveAfterResurrect();
			}

			sfxMngr.PlayPiratesRessurect();

			// Dead is cleared after 3 s of scaled time, a grace period because Damage ignores hits
			// while Dead is set.
			Invoke("ResetDeadAfterRevive", 3f);

			return true;
		}
		else
		{
			escHandler.NotEnoughCurrency.Show("ressurect");
		}

		return false;
	}

	void ResetDeadAfterRevive()
	{
		Dead = false;
	}

	/// <summary>
	/// Parallax restarts only outside boss fights; currentPatternScript must exist.
	/// </summary>
	public void StartMoveAfterResurrect()
	{
		if (!inBossFight)
		{
			adjustParallaxScript.ResetParallaxSpeeds();
		}

		for (int i = 0; i < generator.currentPatternScript.GetAliveEnemies().Count; i++)
		{
			generator.currentPatternScript.GetAliveEnemies()[i].StartMovement(true);
		}
	}

	/// <summary>
	/// Each band is set independently from currentHp over shipHp, so a refill reverses them. For
	/// example, 0.5 turns on the 0.8 and 0.55 bands but not the 0.35 band.
	/// </summary>
	void AdjustDamageEffects()
	{
		if (currentHp / shipHp < 0.8f)
		{
			for (int i = 0; i < Dmg80HPAnimatorKeys.Length; i++)
			{
				ShipAnimator.SetBool(Dmg80HPAnimatorKeys[i], true);
			}

			for (int i = 0; i < Disable80HPElements.Length; i++)
			{
				Disable80HPElements[i].SetActive(false);
			}
			
			for (int i = 0; i < Enable80HPElements.Length; i++)
			{
				Enable80HPElements[i].SetActive(true);
			}
		}
		else
		{
			for (int i = 0; i < Dmg80HPAnimatorKeys.Length; i++)
			{
				ShipAnimator.SetBool(Dmg80HPAnimatorKeys[i], false);
			}

			for (int i = 0; i < Disable80HPElements.Length; i++)
			{
				Disable80HPElements[i].SetActive(true);
			}

			for (int i = 0; i < Enable80HPElements.Length; i++)
			{
				Enable80HPElements[i].SetActive(false);
			}
		}

		if (currentHp / shipHp < 0.55f)
		{
			for (int i = 0; i < Dmg50HPAnimatorKeys.Length; i++)
			{
				ShipAnimator.SetBool(Dmg50HPAnimatorKeys[i], true);
			}

			for (int i = 0; i < Disable50HPElements.Length; i++)
			{
				Disable50HPElements[i].SetActive(false);
			}

			for (int i = 0; i < Enable50HPElements.Length; i++)
			{
				Enable50HPElements[i].SetActive(true);
			}
		}
		else
		{
			for (int i = 0; i < Dmg50HPAnimatorKeys.Length; i++)
			{
				ShipAnimator.SetBool(Dmg50HPAnimatorKeys[i], false);
			}

			for (int i = 0; i < Disable50HPElements.Length; i++)
			{
				Disable50HPElements[i].SetActive(true);
			}

			for (int i = 0; i < Enable50HPElements.Length; i++)
			{
				Enable50HPElements[i].SetActive(false);
			}
		}

		if (currentHp / shipHp < 0.35f)
		{
			for (int i = 0; i < Dmg30HPAnimatorKeys.Length; i++)
			{
				ShipAnimator.SetBool(Dmg30HPAnimatorKeys[i], true);
			}

			for (int i = 0; i < Disable30HPElements.Length; i++)
			{
				Disable30HPElements[i].SetActive(false);
			}

			for (int i = 0; i < Enable30HPElements.Length; i++)
			{
				Enable30HPElements[i].SetActive(true);
			}
		}
		else
		{
			for (int i = 0; i < Dmg30HPAnimatorKeys.Length; i++)
			{
				ShipAnimator.SetBool(Dmg30HPAnimatorKeys[i], false);
			}

			for (int i = 0; i < Disable30HPElements.Length; i++)
			{
				Disable30HPElements[i].SetActive(true);
			}

			for (int i = 0; i < Enable30HPElements.Length; i++)
			{
				Enable30HPElements[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// The end is invoked after time times slowMotionScale scaled seconds, so time 4 at scale 0.5
	/// ends after 2 scaled seconds, about 4 real ones. In versus the opponent calls
	/// StartSlowMoPositive on its own auto attack, and the player calls StartSlowMoNegative on the
	/// opponent's.
	/// </summary>
	public bool SlowMotion(float time)
	{
		if (Dead || levelComplete || isPause || isSlowMoActivated)
		{
			return false;
		}

		SpecialEffectsHelper.SlowMotion(slowMotionScale);
		isSlowMoActivated = true;

		Invoke("DisableSlowMo", time * slowMotionScale);

		if (MpFight)
		{
			if (MPOpponent)
			{
				autoAttackScript.StartSlowMoPositive(time);
			}
			else
			{
				opponentAutoAttackScript.StartSlowMoNegative(time);
			}
		}

		return true;
	}

	void DisableSlowMo()
	{
		SpecialEffectsHelper.SlowMotion(1f);
		isSlowMoActivated = false;
	}

	public void PlayShotAudioInWinAnimation()
	{
	}

	/// <summary>
	/// The Level 0 ending: the ship plays dead and the boss is told. Saved booster counts are
	/// deleted, ship and harpoon selection reset, rubies set to Constants.StartRubies, and then the
	/// coin bursts start.
	/// </summary>
	void LevelOneComplete()
	{
		levelComplete = true;
		ShipAnimator.SetBool("dead", true);

		GameHud.DeactivateControls();

		GameHud.Hide();

		DisableTouch();

		MissionsControllerScript.IncrementMissionProgressIfActive(8, 1);

		generator.BossObject.GetComponent<FatBossScript>().ZeroLvlPlayerKilled();
		
		if (!ReferenceEquals(MusicControllerScript.instance, null))
		{
			MusicControllerScript.instance.PauseLevelMusic();
		}

		SecurePlayerPrefs.DeleteKey("UltraAttackCount");
		SecurePlayerPrefs.DeleteKey("SlowMotionCount");
		SecurePlayerPrefs.DeleteKey("ShieldCount");
		SecurePlayerPrefs.SetInt("current_selected_ship", 0);
		SecurePlayerPrefs.SetInt("current_selected_harpoon", 0);
		SecurePlayerPrefs.SetFloat("ruby", Constants.StartRubies);

        piastreBurstsCounter = 0;
        SpawnCoinsBurst();
	}

	/// <summary>
	/// Integer Random.Range(4, 6) gives 4 or 5 coins per burst, each sent to the boss. It
	/// re-invokes itself 0.8 to 1 s later until the fourth burst, which shows the end dialog, so 16
	/// to 20 coins appear in all.
	/// </summary>
	void SpawnCoinsBurst()
	{
		int piastresCount = UnityEngine.Random.Range(4, 6);
        
        for (int i = 0; i < piastresCount; i++)
		{
			GameObject piastre = ObjectsPool.Spawn("PiastreCoin", hullCollider.transform.position, Quaternion.identity);
			if (piastre != null)
			{
				piastre.transform.SetParent(null);

				PiastreScript script = piastre.GetComponent<PiastreScript>();
				if (script != null)
				{
					script.SetAsTakenByBoss(generator.BossObject.transform);
				}
			}
		}
		
		piastreBurstsCounter++;
		if (piastreBurstsCounter != 4)
		{
			Invoke("SpawnCoinsBurst", UnityEngine.Random.Range(.8f, 1f));
		}
		else
		{
			escHandler.dialogsMenu.ShowEndDialog();
		}
	}

	/// <summary>
	/// Moves shownHpPercent linearly toward currentHpPercent in unscaled time, so it also runs
	/// while time is stopped, and snaps to the target on the last step. Going from 1.0 to 0.7 with
	/// hpChangeTime 0.2 moves 1.5 per second.
	/// </summary>
	IEnumerator SmoothHpProgress()
	{
		while (hpChangeTimer > 0f)
		{
			hpChangeTimer -= Time.unscaledDeltaTime;

			if (lastHpPercent > currentHpPercent)
			{
				shownHpPercent -= (lastHpPercent - currentHpPercent)*Time.unscaledDeltaTime/hpChangeTime;
			}
			else
			{
				shownHpPercent += (currentHpPercent - lastHpPercent)*Time.unscaledDeltaTime/hpChangeTime;
			}

			if (hpChangeTimer <= 0f)
			{
				shownHpPercent = currentHpPercent;
			}

			SailHPMaterial.SetFloat("_Progress", shownHpPercent);

			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// Steps the rage bar fill over rageChangeTime in unscaled time and snaps it to
	/// currentRagePercent on the last step.
	/// </summary>
	IEnumerator SmoothTeslaProgress()
	{
		while (rageProgressChangeTimer > 0f)
		{
			rageProgressChangeTimer -= Time.unscaledDeltaTime;

			if (lastHpPercent > currentHpPercent)
			{
				shownRagePercent -= (lastRagePercent - currentRagePercent)*Time.unscaledDeltaTime/rageChangeTime;
			}
			else
			{
				shownRagePercent += (currentRagePercent - lastRagePercent)*Time.unscaledDeltaTime/rageChangeTime;
			}

			if (rageProgressChangeTimer <= 0f)
			{
				shownRagePercent = currentRagePercent;
			}

			RageProgress.fillAmount = shownRagePercent;

			yield return null;
		}

		yield return null;
	}

	public Vector3 GetEndPositionForPiastrePickup()
	{
		return blackHoleForPiastres.position;
	}

	/// <summary>
	/// Locks every slot, the cap cannon included.
	/// </summary>
	public void DisableTouch()
	{
		for (int i = 0; i < CatSlots.Length; i++)
		{
			CatSlots[i].SetIsWeaponEnabled(false);
		}
		CapSlot.SetIsWeaponEnabled(false);
	}

	/// <summary>
	/// While the tutor flag is set, only the cap cannon unlocks.
	/// </summary>
	public void EnableTouch()
	{
		if (weaponDisabledForTutor)
		{
			CapSlot.SetIsWeaponEnabled(true);

			return;
		}

        for (int i = 0; i < CatSlots.Length; i++)
        {
            CatSlots[i].SetIsWeaponEnabled(true);
        }
        CapSlot.SetIsWeaponEnabled(true);
	}

	public void EnableCannon()
	{
		CapSlot.SetIsWeaponEnabled(true);
	}

	/// <summary>
	/// Called on the winner from the loser's OnDeath. Above 70% hp it gives 3, above 50% it gives
	/// 2, otherwise 1, so 0.6 gives 2.
	/// </summary>
	int GetTrophiesCount()
	{
		if (currentHpPercent > 0.7f)
		{
			return 3;
		}
		if (currentHpPercent > 0.5f)
		{
			return 2;
		}
		else
		{
			return 1;
		}
	}
}
