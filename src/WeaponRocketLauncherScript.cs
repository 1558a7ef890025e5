/*
 * Fires one rocket per Attack call from the object pool, with a random horizontal offset between
 * minRazbros and maxRazbros for enemies. It then sets up the rocket's damage, target and
 * waypoints. Each launcher can also start one tap tutorial on an enemy rocket, chosen by which
 * "learned" keys are missing from SecurePlayerPrefs.
 */
using UnityEngine;
using SecPlayerPrefs;

public class WeaponRocketLauncherScript : WeaponScript {

	[SerializeField]
	private float minRazbros;

	[SerializeField]
	private float maxRazbros;

	public bool bunchOfRockets;

	public int minRocketsInVolley;

	public int maxRocketsInVolley;

	public float minTimeBetweenRockets;

	public float maxTimeBetweenRockets;

	[SerializeField]
	private GameObject bulletPrefab;

	/// <summary>
	/// Only enemy shots set this. Player shots keep the zero set in Start.
	/// </summary>
	private Vector3 razbros;

	private bool tutorialStarted;

	private int lvl;

	public float damage;

	public bool FromAbove;

	private void Start() {
		razbros = Vector3.zero;
		// Level is read once in Start. 0 when no level is stored, which blocks the tutorial.
		lvl = 0;
		if (SecurePlayerPrefs.HasKey("current_avatar_lvl")) {
			lvl = SecurePlayerPrefs.GetInt("current_avatar_lvl");
		}
	}

	public bool Attack(bool isEnemy, GameObject target, bool isLastShotInLvl) {
		base.Attack(isEnemy);

		if (isEnemy) {
			razbros = new Vector3(Random.Range(minRazbros, maxRazbros), 0, 0);
		}

		GameObject tmpRocket = QuickPool.ObjectsPool.Spawn(bulletPrefab, transform.position + razbros, transform.rotation);
		if (tmpRocket != null) {
			EnemyShotScript shotScript = tmpRocket.GetComponent<EnemyShotScript>();
			if (shotScript != null) {
				// Damage is set before InitShot so the shot starts with this launcher's value.
				shotScript.damage = damage;
				shotScript.InitShot();
			}

			MoveRocketScript moveScript = tmpRocket.GetComponent<MoveRocketScript>();
			if (moveScript != null) {
				// The target must have a RocketTargerMarker in its children.
				moveScript.Target = target.GetComponentInChildren<RocketTargerMarker>().gameObject;
				if (bunchOfRockets) {
					moveScript.MaxSpeed = 5f;
				}
				// At most one tutorial per launcher instance, since tutorialStarted is never
				// cleared. Both branches cast the mover to MoveBossRocketScript.
				if (isEnemy && !tutorialStarted && lvl > 0  && SpecialEffectsHelper.currentTutorial < 0) {
					if (!SecurePlayerPrefs.HasKey("rocket_tap_is_learned")) {
                        tutorialStarted = true;
						((MoveBossRocketScript)moveScript).showTapTutor = true;
					}
					else if (!SecurePlayerPrefs.HasKey("boss_rocket_tap_is_learned") && maxRazbros > 0) {
                        tutorialStarted = true;
						((MoveBossRocketScript)moveScript).showBossTapTutor = true;
					}
				}
				// Waypoints are set last, after the speed and tutorial flags.
				moveScript.SetRocketWaypoints();
			}
		}
		// Returns true whether or not the pool produced a rocket.
		return true;
	}
}
