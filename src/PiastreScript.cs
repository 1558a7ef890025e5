using UnityEngine;
using SecPlayerPrefs;

public class PiastreScript : MonoBehaviour
{
	private float MoveToInterfaceTime = 0.5f;

	private Animator mAnimator;
	private BoxCollider2D mCollider;
	private Vector2 interfaceCoinPosition;
	private Vector2 startPos;
	private Rigidbody2D mRigidbody2D;
	private float moveToInterfaceTimer;

    [SerializeField]
    private LayerMask touchMask;

    private bool takenByBoss = false;


	public static Camera mCamera;
 
	private static Collider2D hit;
	private static Vector3 tmpVector;
    private Transform mTransform;

	private void Awake()
	{
		mAnimator = GetComponent<Animator>();
		mCollider = GetComponentInChildren<BoxCollider2D>();
		mRigidbody2D = GetComponent<Rigidbody2D>();
		mTransform = transform;
	}

	private void Update()
	{
		if (moveToInterfaceTimer > 0)
		{
			moveToInterfaceTimer -= Time.deltaTime;

			if (moveToInterfaceTimer <= 0.1f)
				SetInvisible();

			tmpVector = (Vector2.Lerp(startPos, interfaceCoinPosition, 1 - moveToInterfaceTimer * 2));

			mTransform.position = tmpVector;
		}
		else
		{
            if (takenByBoss)
                 return;
            

			#if UNITY_ANDROID || UNITY_EDITOR || UNITY_IPHONE
			if (Input.touchCount > 0)
			{
				for (int i = 0; i < Input.touchCount; i++)
				{
					Touch touch = Input.GetTouch(i);

					checkTouch(touch.position);
				}
			}

			#elif UNITY_WP8
			if (Input.GetMouseButtonDown(0))
			{
				checkTouch(Input.mousePosition);
			}
			#endif
		}
	}

	// сброс до дефолтного значения при первом спавне
	public void Reset(bool isFromBoss = false, bool isTeslaEnemy = false)
	{
        takenByBoss = false;

        moveToInterfaceTimer = 0;
		mCollider.enabled = true;

		mAnimator.SetBool("invisible", false);
		mAnimator.SetBool("almost_disappear", false);
		mRigidbody2D.isKinematic = false;

		float x = Random.Range(8f, 12f);
		if (Random.Range(0, 100) % 2 == 0)
		{
			x *= -1;
		}

		float y = Random.Range(25f, 38f);

		if (isFromBoss)
		{
			x *= Random.Range(1.0f, 2.5f);
			y *= Random.Range(1.0f, 2.5f);
		}

		tmpVector.x = x;
		tmpVector.y = y;
		tmpVector.z = 0;

		mRigidbody2D.AddForce(tmpVector);
	}

    public void SetAsTakenByBoss(Transform bossPosition)
    {
        takenByBoss = true;
        moveToInterfaceTimer = 0;
        mCollider.enabled = true;

        mAnimator.SetBool("invisible", false);
        mAnimator.SetBool("almost_disappear", false);
        mRigidbody2D.isKinematic = false;

        float x = Random.Range(8f, 12f);
        if (Random.Range(0, 100) % 2 == 0)
        {
            x *= -1;
        }

        float y = Random.Range(25f, 38f);

        
        x *= Random.Range(1.0f, 2.5f);
        y *= Random.Range(1.0f, 2.5f);
        

        tmpVector.x = x;
        tmpVector.y = y;
        tmpVector.z = 0;

        mRigidbody2D.AddForce(tmpVector);


        tmpVector = new Vector2(0, 1);
        interfaceCoinPosition = bossPosition.position + tmpVector;

        Invoke("MoveToBoss", 1);
    }

    private void MoveToBoss()
    {
        mTransform.parent = null;
        mCollider.enabled = false;
        mRigidbody2D.isKinematic = true;
        startPos = mTransform.position;
        moveToInterfaceTimer = MoveToInterfaceTime;

    }

	//Делает монету невидимой
	public void SetInvisible()
	{
		mCollider.enabled = false;
		Invoke("DespawnSelf", 0.1f);

		mAnimator.SetBool("invisible", true);
	}

	// Монетка невидима, запустить таймер
	void OnBecameInvisible()
	{
		Invoke("DespawnSelf", 5);
	}

	// Монетка видима, остановить таймер
	void OnBecameVisible()
	{
		CancelInvoke("DespawnSelf");
	}

	private void DespawnSelf()
	{
		QuickPool.ObjectsPool.Despawn(gameObject);
	}

	//проверить касание
	private void checkTouch(Vector3 pos)
	{
		tmpVector = mCamera.ScreenToWorldPoint(pos);
		hit = Physics2D.OverlapPoint(tmpVector, touchMask);
		
		if (!object.ReferenceEquals(hit, null) && mCollider.Equals(hit))
		{
			mCollider.enabled = false;
			mRigidbody2D.isKinematic = true;
			mTransform.parent=null;

			//get start coords
			SpecialEffectsHelper.playerScript.PiastrePickUp();
			interfaceCoinPosition = SpecialEffectsHelper.playerScript.GetEndPositionForPiastrePickup();
			startPos = mTransform.position;
			moveToInterfaceTimer = MoveToInterfaceTime;
		}
	}
}
