using UnityEngine;

/// <summary>
/// The thunderstrike ability, on the player's ship. Attack strikes, during AttackTime, one random
/// visible enemy of the requested type every strikeInterval seconds (the first after the sky has
/// darkened); in versus AttackMpOpponent strikes the opponent once for DamageToOpponent.
/// </summary>
public class ThunderstrikeScript : MonoBehaviour
{
	/// <summary>
	/// Seconds the strike lasts (the night sky is shown as long).
	/// </summary>
	public float AttackTime = 2f;

	/// <summary>
	/// Damage to a versus opponent: the sum of the ship's weapons' damage, added in SetUp.
	/// </summary>
	public int DamageToOpponent;

	[SerializeField]
	private float strikeDamage = 1000f;
	[SerializeField]
	private float strikeInterval = 0.4f;
	[SerializeField]
	private float firstStrikeDelay = 0.5f;

	private PlayerScript player;
	private short strikeType;
	private float strikeTimeLeft;

	private PlayerScript Player
	{
		get
		{
			if (player == null)
			{
				player = GetComponentInParent<PlayerScript>();
			}
			return player;
		}
	}

	/// <summary>
	/// type is the last digit of the enemies' ExposedWeaponType: 0 underwater, 1 water, 2 air.
	/// </summary>
	public void Attack(short type)
	{
		strikeType = type;
		strikeTimeLeft = AttackTime - firstStrikeDelay;
		CancelInvoke("Strike");
		InvokeRepeating("Strike", firstStrikeDelay, strikeInterval);
	}

	public void AttackMpOpponent()
	{
		CancelInvoke("StrikeMpOpponent");
		Invoke("StrikeMpOpponent", firstStrikeDelay);
	}

	private void Strike()
	{
		if (strikeTimeLeft < 0f || Player == null || Player.Dead)
		{
			CancelInvoke("Strike");
			return;
		}
		strikeTimeLeft -= strikeInterval;
		if (Player.generator == null || Player.generator.currentPatternScript == null)
		{
			return;
		}
		Player.KillRandomEnemyOnScreen(strikeDamage, strikeType);
	}

	private void StrikeMpOpponent()
	{
		if (Player != null)
		{
			Player.DmgMpOpponentWithThunderstrike();
		}
	}
}
