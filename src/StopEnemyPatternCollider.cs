/*
 * Calls AppearOnOrigSizeScreen on the EnemyScript of any Enemy-tagged collider leaving this
 * trigger.
 */
using UnityEngine;

public class StopEnemyPatternCollider : MonoBehaviour 
{
	void OnTriggerExit2D(Collider2D otherCollider)
	{
		if(otherCollider.CompareTag("Enemy"))
		{
		    otherCollider.GetComponentInParent<EnemyScript>().AppearOnOrigSizeScreen();
		}
	}
}
