using UnityEngine;

/// <summary>
/// Hit points of an enemy or a boss, on the same object as its EnemyScript. A hit makes the owner
/// blink; at half a hit point or less an enemy dies (as the player's ship does, so the Tesla's shares of
/// what is left end in a kill), and at 0 or below a boss is first beaten, then killed by the
/// fatality hits that clear its markers.
/// </summary>
public class HealthScript : MonoBehaviour
{
	/// <summary>
	/// Current hit points; EnemyScript writes the spawn value here before ResetHPObject.
	/// </summary>
	public float hp = 1f;

	public bool isBoss;

	// The full value that ResetHPObject gives back after a death.
	private float startHp;

	private EnemyScript enemy;
	private BossScript boss;

	private void Awake()
	{
		startHp = hp;
		FindOwner();
	}

	private void FindOwner()
	{
		if (!object.ReferenceEquals(enemy, null))
		{
			return;
		}
		enemy = GetComponent<EnemyScript>();
		boss = enemy as BossScript;
	}

	/// <summary>
	/// A fresh value (above 0) becomes the new full value; after a death the full value comes back.
	/// How the last death came (set by Damage) is cleared for the owner's next life.
	/// </summary>
	public void ResetHPObject()
	{
		FindOwner();
		if (!object.ReferenceEquals(enemy, null))
		{
			enemy.KilledByShot = false;
			enemy.KilledByWeapon = 0;
		}
		if (hp > 0f)
		{
			startHp = hp;
		}
		else
		{
			hp = startHp;
		}
	}

	/// <summary>
	/// extraDamage is added when the weapon code's last digit matches the part the owner exposes
	/// (ExposedWeaponType: 0 underwater, 1 water, 2 air), as a ship's hull type does in versus.
	/// weapon is the source code: 0 a crash, 509 the shield, 508 the Tesla; anything but a crash
	/// counts as killed by a shot. modifier is the shot modifier and changes nothing here.
	/// </summary>
	public void Damage(float damage, float extraDamage, int weapon, int modifier = 0)
	{
		FindOwner();
		if (!enabled || object.ReferenceEquals(enemy, null) || enemy.Dead || enemy.AnouncementEnemy)
		{
			return;
		}

		if (weapon % 10 == enemy.ExposedWeaponType % 10)
		{
			damage += extraDamage;
		}
		hp -= damage;

		if (!object.ReferenceEquals(boss, null))
		{
			enemy.BlinkOnTakeDamage();
			if (hp > 0f)
			{
				return;
			}
			hp = 0f;
			if (!boss.isBossBeated)
			{
				// The beaten boss waits for its fatality: every later hit takes one marker away.
				boss.BossBeated();
			}
			else if (boss.fatalityMarkers.Count == 0 && !boss.IsInvoking("StartFatalityTutorial"))
			{
				Kill(weapon);
			}
			return;
		}

		if (hp > 0.5f)
		{
			enemy.BlinkOnTakeDamage();
			return;
		}
		hp = 0f;
		Kill(weapon);
	}

	private void Kill(int weapon)
	{
		enemy.KilledByShot = weapon != 0;
		enemy.KilledByWeapon = (short)weapon;
		enemy.Die();
	}
}
