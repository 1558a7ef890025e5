using UnityEngine;
using System.Collections.Generic;
using System;
using SPStudios.Tools;

/// <summary>
/// Rocket that flies leftward through three waypoints and can be destroyed by tapping it;
/// optionally shows a tap tutorial the first time.
/// </summary>
public class MoveBossRocketScript : MoveRocketScript
{	
	protected Collider2D mCollider;
	public bool showTapTutor;
	public bool showBossTapTutor;
	private GameObject tutorialHand;
	public LayerMask TouchLayerMask;

	/// <summary>
	/// Hides the base Awake, so the fields the base sets there are set again here.
	/// </summary>
	protected void Awake()
	{
		mCollider = GetComponent<Collider2D>();
		rocketRigid = GetComponent<Rigidbody2D>();
		rocketTransform = transform;
		
		Points = new List<Vector3>();
	}
	
	public override void SetRocketWaypoints()
	{
		// Waypoints are rebuilt on every launch, so old random points must not remain.
		Points.Clear();			// to work with random

		tempEulerAngle = Vector3.zero;

		Vector3 p0 = new Vector3(rocketTransform.position.x - UnityEngine.Random.Range(-2f, 2f),
				rocketTransform.position.y + UnityEngine.Random.Range(1.5f, 3f), rocketTransform.position.z);

		Points.Add(p0);

		p0 = new Vector3(rocketTransform.position.x - 4f,
				rocketTransform.position.y + 2f, rocketTransform.position.z);

		Points.Add(p0);

		// Built from the second point's x, so the last point always lies 7 to 10 units left of the
		// launch position.
		p0 = new Vector3(p0.x - UnityEngine.Random.Range(3f, 6f),
			UnityEngine.Random.Range(-5f, 3f), rocketTransform.position.z);
		Points.Add(p0);

		trajectoryPoints = Points;
		currentWayPointIdx = 0;
		CurrentWaypoint = trajectoryPoints[0];
		canMove = true;
	}

	void OnBecameVisible()
	{
		if(showTapTutor)
		{
			// A regular rocket shows the hand after 1 second and a boss rocket after 2 seconds of
			// being on screen.
			Invoke("ShowTapTutorial", 1f);
		}
		else if(showBossTapTutor)
		{
			Invoke("ShowTapTutorial", 2f);
		}
	}

	/// <summary>
	/// A rocket that leaves the view waits for its hand until it is back on screen; a hand that it
	/// takes out of view goes, and gives back the time that it was slowing.
	/// </summary>
	void OnBecameInvisible()
	{
		CancelInvoke("ShowTapTutorial");
		if (tutorialHand != null)
		{
			Singletons.Get<SpecialEffectsHelper>().RestoreTimeScale(2f);
			QuickPool.ObjectsPool.Despawn(tutorialHand);
			tutorialHand = null;
		}
	}
	
	/// <summary>
	/// A rocket that has gone back to the pool drops its pending hand, and gives back the time that its
	/// shown hand was slowing, either of which would stop time with no rocket left to tap; and its
	/// tutorial, which its launcher asked of this launch only. The fight's helper is gone when its scene
	/// closes.
	/// </summary>
	protected void OnDisable()
	{
		CancelInvoke("ShowTapTutorial");
		if ((showTapTutor || showBossTapTutor) && tutorialHand != null && Singletons.Get<SpecialEffectsHelper>() != null)
		{
			Singletons.Get<SpecialEffectsHelper>().RestoreTimeScale(2f);
		}
		tutorialHand = null;
		showTapTutor = showBossTapTutor = false;
	}

	protected void ShowTapTutorial()
	{
		tutorialHand = QuickPool.ObjectsPool.Spawn("BossRocketTapHandTutorial", rocketTransform.position, Quaternion.identity);
		try {
			tutorialHand.GetComponent<Transform>().parent = rocketTransform;
		}catch (Exception ex) {}

		// Time is slowed while the hand is shown; the tap handler restores it with the same factor
		// of 2.
		Singletons.Get<SpecialEffectsHelper>().SlowTimeScale(2f);
	}
	
	protected void OnTriggerEnter2D(Collider2D otherCollider)
	{
		if (otherCollider.gameObject.CompareTag("Player"))
		{
			if(smokeReturnToPoolScript != null)
			{
				smokeReturnToPoolScript.InitEffect();
			}
			
			QuickPool.ObjectsPool.Despawn(gameObject);
		}
	}

	protected void Update()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if ( Input.touchCount > 0
					&& Input.GetTouch(0).phase == TouchPhase.Began )
			{
				// Only the first touch that has just begun counts, so a held finger does not
				// trigger it again.
				checkTouch(Input.GetTouch(0).position);
			}
		}
		else if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			if(Input.GetMouseButtonDown(0))
			{
				checkTouch(Input.mousePosition);
			}
		}
	}

	protected void checkTouch(Vector3 pos)
	{
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		Collider2D hit = Physics2D.OverlapPoint(touchPos, TouchLayerMask);
		// OverlapPoint returns one collider, so another collider on TouchLayerMask at that point
		// can hide this rocket from the tap.
		if(hit != null && hit.Equals(mCollider))
		{
			canMove = false;
			try
			{
				if(smokeReturnToPoolScript != null)
				{
					smokeReturnToPoolScript.InitEffect();
				}
				
				if(showTapTutor || showBossTapTutor)
				{
					if(tutorialHand != null)
					{
						Singletons.Get<SpecialEffectsHelper>().RestoreTimeScale(2f);
					}
					CancelInvoke("ShowTapTutorial");
					// During the tutorial the rocket stays alive one more second so the hand can
					// play its hide animation before both are despawned.
					Invoke("DespawnSelfAfterTutor", 1f);
					
					SecPlayerPrefs.SecurePlayerPrefs.SetInt(showBossTapTutor ? "boss_rocket_tap_is_learned" : "rocket_tap_is_learned", 1);
					
					// Both flags are cleared, so later taps take the plain despawn path.
					showTapTutor = showBossTapTutor = false;
					
					if(tutorialHand != null)
					{
						// The hand is unparented first so it is not despawned together with the
						// rocket before its animation ends.
						tutorialHand.transform.parent = null;
						tutorialHand.GetComponent<Animator>().SetBool("hide", true);
					}
				}
				else
				{
					QuickPool.ObjectsPool.Despawn(gameObject);
				}
				
				SpecialEffectsHelper.RocketHitExplosion(rocketTransform.position);
				Vibration.Vibrate(30);
			}
			catch(NullReferenceException) {}
		}
	}
	
	void DespawnSelfAfterTutor()
	{
		if(tutorialHand != null)
		{
			QuickPool.ObjectsPool.Despawn(tutorialHand);
		}
		QuickPool.ObjectsPool.Despawn(gameObject);
	}
}
