/*
 * Returns its game object to the pool after time seconds once InitEffect is called;
 * PlayerShotScript uses it for the detached break-through trail.
 */
using UnityEngine;

public class ReturnParticleSysToPool : MonoBehaviour {
	public float time;

	public void InitEffect()
	{
		Invoke ("ReturnSelfToPool", time);
	}

	private void ReturnSelfToPool()
	{
		QuickPool.ObjectsPool.Despawn (gameObject);
	}
}
