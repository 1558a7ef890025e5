using UnityEngine;

/// <summary>
/// Makes its enemy (the parent) rush at the player's ship: rushDelay seconds after the enemy is on
/// screen, or, with StartRushAffterAppear, after it has stopped on appearing, it turns to the ship
/// and speeds at it until it rams it or dies.
/// </summary>
public class RushMovementModifier : BaseMovementModifier
{
	/// <summary>
	/// The enemy first stops where it appears on screen and rushes from there.
	/// </summary>
	public bool StartRushAffterAppear;

	[SerializeField]
	private float rushDelay = 1f;
	[SerializeField]
	private float rushSpeed = 4f;

	private Transform mTransform;
	private EnemyScript enemy;
	private MoveEnemyScript enemyMover;
	private bool setUp;
	private bool waitingToAppear;
	private float delayTimer;
	private bool rushing;
	private bool disposed;
	private bool rushedBeforeDeath;

	public override void SetUp()
	{
		mTransform = transform.parent;
		enemy = mTransform.GetComponent<EnemyScript>();
		enemyMover = mTransform.GetComponent<MoveEnemyScript>();
		stopped = false;
		disposed = false;
		rushing = false;
		rushedBeforeDeath = false;
		waitingToAppear = StartRushAffterAppear;
		delayTimer = -1f;
		setUp = true;
	}

	/// <summary>
	/// The stop on appearing starts the countdown of a StartRushAffterAppear rush; any other stop
	/// halts the rush.
	/// </summary>
	public override void StopMovement()
	{
		if (waitingToAppear && !rushing)
		{
			waitingToAppear = false;
			delayTimer = rushDelay;
			return;
		}
		base.StopMovement();
	}

	/// <summary>
	/// The rush ends for good (the enemy died or the player did).
	/// </summary>
	public override void Dispose()
	{
		rushedBeforeDeath = rushing;
		rushing = false;
		disposed = true;
		delayTimer = -1f;
	}

	public override void HandlePlayerRessurect()
	{
		disposed = false;
		stopped = false;
		if (rushedBeforeDeath)
		{
			rushing = true;
		}
	}

	private void Update()
	{
		if (!setUp || disposed || stopped || mTransform == null || enemy == null || enemy.Dead || enemy.AnouncementEnemy)
		{
			return;
		}
		PlayerScript player = SpecialEffectsHelper.playerScript;
		if (player == null || player.Dead)
		{
			return;
		}

		if (!rushing)
		{
			if (delayTimer < 0f)
			{
				if (waitingToAppear || !enemy.IsOnCamera)
				{
					return;
				}
				delayTimer = rushDelay;
			}
			delayTimer -= Time.deltaTime;
			if (delayTimer > 0f)
			{
				return;
			}
			rushing = true;
			// The enemy's own movement is held (the rush keeps going) and it turns to the ship.
			if (enemyMover != null)
			{
				enemyMover.Stop(true);
			}
			enemy.TurnToShip();
		}

		Vector3 target = player.hullCollider != null ? player.hullCollider.transform.position : player.transform.position;
		mTransform.position = Vector3.MoveTowards(mTransform.position, new Vector3(target.x, target.y, mTransform.position.z), (rushSpeed + Mathf.Abs(xSpeed)) * Time.deltaTime);
	}
}
