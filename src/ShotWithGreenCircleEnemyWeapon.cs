/*
 * Implements an enemy weapon whose attack spawns a pooled green-circle enemy at this weapon's x,
 * sets its damage and places it at a random height taken from the spawned object's first
 * spawn-height range.
 */
using UnityEngine;
using QuickPool;
using SPStudios.Tools;

public class ShotWithGreenCircleEnemyWeapon : WeaponScript
{
    GeneratorScript generator;
    bool isSet;
    
    public override void Attack(bool isEnemy)
    {
        if (!isSet)
        {
            generator = SpecialEffectsHelper.generator;
        }

        if (CanAttack == false)
            return;

        base.Attack(isEnemy);

        GameObject shotObj = ObjectsPool.Spawn(shotPrefab, transform.position, transform.rotation);
        // base.Attack has already run when this returns early.
        if (ReferenceEquals(shotObj, null)) // if there are no more bullets to spawn
            return;

        GreenCircleEnemyScript shot = shotObj.GetComponent<GreenCircleEnemyScript>();

        shot.ResetEnemy(0);
        // SpawnHeights[0] gives the lower (x) and upper (y) limits of the random height.
        shot.transform.position = new Vector2(transform.position.x, UnityEngine.Random.Range(shot.SpawnHeights[0].x, shot.SpawnHeights[0].y));
        shot.Damage = damag;
    }
}
