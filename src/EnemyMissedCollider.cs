/*
 * Kills any object tagged Enemy or GreenCircleEnemy entering this trigger, through its parent
 * EnemyScript.
 */
using UnityEngine;

public class EnemyMissedCollider : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D otherCollider)
    {
        if(otherCollider.CompareTag("Enemy") || otherCollider.CompareTag("GreenCircleEnemy"))
        {
            otherCollider.GetComponentInParent<EnemyScript>().Die();
        }
    }
}
