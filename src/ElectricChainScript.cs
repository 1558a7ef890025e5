/*
 * Each frame, stretches and rotates this object in the XY plane so it spans from a parent
 * transform toward a target, then returns it to QuickPool after lifeTime seconds. Update does
 * nothing until InitChain supplies both transforms.
 */
using UnityEngine;

public class ElectricChainScript : MonoBehaviour
{
	private Transform mTransform;

	private Transform parentTransform;

	private Transform targetTransform;

	private Vector3 tempVector;

	public float lifeTime;

	private bool isInit = false;

	private float angle;

	private void Start()
	{
		this.mTransform = base.transform;
	}

	public void InitChain(Transform parent, Transform target)
	{
		this.parentTransform = parent;
		this.targetTransform = target;
		this.tempVector = new Vector3(1f, 1f, 1f);
		this.isInit = true;
		// Cancelling first gives a reused instance a fresh timer, so a pending despawn cannot cut
		// it short.
		base.CancelInvoke("autoDespawn");
		base.Invoke("autoDespawn", this.lifeTime);
	}

	private void Update()
	{
		if (this.isInit)
		{
			// The world distance is divided by the parent's world x-scale, so distance 4 with
			// parent scale 2 gives 2.
			this.tempVector.x = Vector2.Distance(this.parentTransform.position, this.targetTransform.position) / this.parentTransform.lossyScale.x;
			this.tempVector.y = 1f;
			this.tempVector.z = 1f;
			this.mTransform.localScale = this.tempVector;
			this.tempVector = this.targetTransform.position - this.parentTransform.position;
			// Z angle in degrees from parent to target. A target straight above gives 90.
			this.angle = Mathf.Atan2(this.tempVector.y, this.tempVector.x) * Mathf.Rad2Deg;
			this.tempVector.x = 0f;
			this.tempVector.y = 0f;
			this.tempVector.z = this.angle;
			this.mTransform.eulerAngles = this.tempVector;
		}
	}

	private void autoDespawn()
	{
		// Cleared so Update stops moving the object once it is back in the pool.
		this.isInit = false;
		QuickPool.ObjectsPool.Despawn(base.gameObject);
	}
}
