/*
 * Drives a boss that alternates timed fire between its weapons and launches rocket volleys at the
 * player. Awake prepares the launcher, markers and weapon flag. Assigning OnScreen arms the timers
 * and marks the boss on screen, after a delay when it has weapons. Update attacks only after that,
 * and does nothing once the boss is beaten or dead or ZeroLvlPlayerKilled has run. BossBeated
 * switches to the finish-him type, so later hits consume fatality markers instead of the aim
 * marker.
 */
using System;
using System.Collections.Generic;
using QuickPool;
using SPStudios.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FatBossScript : BossScript
{
	[SerializeField]
	private Transform containerToAimMarker;

	private bool killedZeroLvlPlayer;

	public override bool OnScreen
	{
		get
		{
			return onScreen;
		}
		// Any assignment runs these arming steps; the assigned value itself is not read.
		set
		{
			int avatarLevel = 0;
			if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_avatar_lvl"))
			{
				avatarLevel = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
			}
			if (weapons.Length > 1)
			{
				weaponSwitchTimer = TimeBetweenWeaponChange;
			}
			// Rockets are armed only when no level is saved, the level is 0, or it is 21 or more;
			// levels 1 to 20 get no rocket timer here.
			if (avatarLevel == 0 || avatarLevel >= 21)
			{
				rocketAttackTimer = RocketAttackInterval;
			}
			// An armed boss counts as on screen 3.3 s later, an unarmed one at once. Invoke calls
			// by method name, so renaming SetOnScreen breaks this call.
			if (hasWeapon)
			{
				Invoke("SetOnScreen", 3.3f);
			}
			else
			{
				SetOnScreen();
			}
			// Movement stops either way.
			moveScript.Stop(false);
			moveScript.SetSpeed(0f);
		}
	}

	private void SetOnScreen()
	{
		onScreen = true;
		mAnimator.SetBool("is_on_screen", true);
		if (rocketLauncher.FromAbove)
		{
			rocketLauncher.transform.position = new Vector3(rocketLauncher.transform.position.x, SpecialEffectsHelper.cameraOriginalSize + 0.2f, 0f);
		}
	}

	public override void BossBeated()
	{
		ExposedWeaponType = BOSS_FINISH_HIM_TYPE;
		mAnimator.SetBool("stunned", false);
		isBossBeated = true;
		Singletons.Get<SpecialEffectsHelper>().EnableBulletTimeCamera(bodyTransform, 2.5f, true);
		// StartFatalityTutorial is invoked by name half a second later.
		Invoke("StartFatalityTutorial", 0.5f);
	}

	private void Awake()
	{
		Init();
		rocketLauncher = GetComponentInChildren<WeaponRocketLauncherScript>();
		fatalityMarkers = new List<AimMarkerScript>();
		Shuffle();
		hasWeapon = (weapons.Length > 0);
		// Aim markers attach to the body when no container is assigned.
		if (containerToAimMarker == null)
		{
			containerToAimMarker = bodyTransform;
		}
	}

	public void Update()
	{
		if (isBossBeated || Dead || !onScreen || isBossBeated || killedZeroLvlPlayer)
		{
			return;
		}
		if (hasWeapon)
		{
			// The timer runs only when the setter armed it for more than one weapon. Each expiry
			// advances the index and wraps, e.g. with 3 weapons index 2 becomes 3, then 0.
			if (weaponSwitchTimer > 0f)
			{
				weaponSwitchTimer -= Time.deltaTime;
				if (weaponSwitchTimer <= 0f)
				{
					weaponSwitchTimer = TimeBetweenWeaponChange;
					currentShotWeaponIdx++;
					if (currentShotWeaponIdx == weapons.Length)
					{
						currentShotWeaponIdx = 0;
					}
				}
			}
			if (weapons[currentShotWeaponIdx].CanAttack)
			{
				// The weapon type picks which shooting animation bool is set; ResetShootngState
				// clears all three 0.1 s later.
				if (weapons[currentShotWeaponIdx].WeaponType == 1 || weapons[currentShotWeaponIdx].WeaponType == 6)
				{
					mAnimator.SetBool("shooting", true);
				}
				else if (weapons[currentShotWeaponIdx].WeaponType == 0 || weapons[currentShotWeaponIdx].WeaponType == 8)
				{
					mAnimator.SetBool("shooting_second_weapon", true);
				}
				else
				{
					mAnimator.SetBool("shooting_third_weapon", true);
				}
				weapons[currentShotWeaponIdx].Attack(true);
				Invoke("ResetShootngState", 0.1f);
			}
		}
		// When the interval expires, a volley starts. Say the count is 3: one rocket fires now,
		// leaving 2, and nextRocketShotTimer fires the others after random gaps. When the count
		// reaches zero, the interval restarts.
		if (rocketAttackTimer > 0f)
		{
			rocketAttackTimer -= Time.deltaTime;
			if (rocketAttackTimer <= 0f)
			{
				rocketsCount = UnityEngine.Random.Range(rocketLauncher.minRocketsInVolley, rocketLauncher.maxRocketsInVolley);
				rocketLauncher.Attack(true, SpecialEffectsHelper.playerScript.gameObject, false);
				rocketsCount--;
				nextRocketShotTimer = UnityEngine.Random.Range(rocketLauncher.minTimeBetweenRockets, rocketLauncher.maxTimeBetweenRockets);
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
				if (rocketsCount == 0)
				{
					rocketAttackTimer = RocketAttackInterval;
				}
				else
				{
					nextRocketShotTimer = UnityEngine.Random.Range(rocketLauncher.minTimeBetweenRockets, rocketLauncher.maxTimeBetweenRockets);
				}
			}
		}
	}

	private void ResetShootngState()
	{
		if (mAnimator != null)
		{
			mAnimator.SetBool("shooting", false);
			mAnimator.SetBool("shooting_second_weapon", false);
			mAnimator.SetBool("shooting_third_weapon", false);
		}
	}

	public override void BlinkOnTakeDamage()
	{
		mAnimator.SetTrigger("damaged");
		// In finish-him mode, each hit fades and removes the oldest fatality marker. Otherwise it
		// fades the aim marker and clears aimed, so Aimed can spawn another.
		if (ExposedWeaponType == BOSS_FINISH_HIM_TYPE && fatalityMarkers.Count > 0)
		{
			fatalityMarkers[0].FadeOut();
			fatalityMarkers.RemoveAt(0);
		}
		else if (!object.ReferenceEquals(aimMarker, null))
		{
			aimMarker.FadeOut();
			aimed = false;
		}
		SpecialEffectsHelper.sfxManager.PlayBossBulletHit();
	}

	public void SetExposedPartAirType()
	{
	}

	public void SetExposedPartWaterType()
	{
	}

	public void SetExposedPartUnderwaterType()
	{
	}

	public void ZeroLvlPlayerKilled()
	{
		// From here on, Update returns immediately.
		killedZeroLvlPlayer = true;
	}

	public override void Aimed()
	{
		// Only one aim marker exists while aimed is true.
		if (aimed)
		{
			return;
		}
		// The pooled "AimTriangle" is parented to the container at its local origin with unit
		// scale.
		var gameObj = ObjectsPool.Spawn("AimTriangle", Vector3.zero, Quaternion.identity);
		if (!object.ReferenceEquals(gameObj, null))
		{
			aimMarker = gameObj.GetComponent<AimMarkerScript>();
			if (!object.ReferenceEquals(aimMarker, null))
			{
				aimMarker.transform.parent = containerToAimMarker;
				aimMarker.transform.localPosition = Vector3.zero;
				aimMarker.transform.localScale = Vector3.one;
				aimed = true;
			}
		}
		// DisableAimMarker is scheduled for 3 s later even when no marker was spawned.
		Invoke("DisableAimMarker", 3f);
	}
}
