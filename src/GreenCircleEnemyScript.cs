/*
 * Runs the pooled life of one enemy. ResetEnemy readies it on spawn. Die marks it dead and starts
 * a timed teardown: after 0.5 s PrepareForDespawn restores health, tag and animator flags and
 * parks the body at y = -15, and 0.5 s later DespawnSelf returns the object to QuickPool. The
 * object therefore goes back to the pool about one second after death, already in its spawn-ready
 * state.
 */
using UnityEngine;

public class GreenCircleEnemyScript : EnemyScript
{
    public float Damage;

    void Init() {
        mAnimator = GetComponent<Animator>();
        hpScript = GetComponent<HealthScript>();
        moveScript = GetComponent<MoveEnemyScript>();
        bodyTransform = GetComponentInChildren<RocketTargerMarker>().transform;
    }

    public void ResetEnemy(int index = 0) {
        if(!isInit)
        {
            Init();
        }

        dead = false;
        aimed = false;
        wrongAimed = false;

        moveScript.ResetSpeed();
        mAnimator.SetTrigger("spawned");

        StopCoroutine("SimulateProjectile");
    }

    public override void Die() {
        // The dead flag makes repeat calls do nothing, so the despawn chain is scheduled only once
        // per life.
        if(dead)
            return;

        moveScript.Stop(false);

        dead = true;
        hpScript.enabled = false;
        // The tag stays changed only for the half second of the death animation, since
        // PrepareForDespawn sets it back to GreenCircleEnemy.
        tag = "DeadEnemy";
        mAnimator.SetBool("dead", true);
        mAnimator.SetBool("hp_bar_hidden", true);

        if (aimMarker != null)
        {
            aimMarker.FadeOut();
        }

        DisableWrongAimMarker();
        SetHpTargetPulse(false);

        Invoke("PrepareForDespawn", 0.5f);
    }

    void PrepareForDespawn() {

        if (hpScript != null)
        {
            hpScript.enabled = true;
            hpScript.ResetHPObject();
        }

        transform.position = new Vector3(0f, -15f, 0f);
        tag = "GreenCircleEnemy";
        mAnimator.SetBool("dead", false);
        mAnimator.SetBool("hp_bar_hidden", false);
        mAnimator.SetBool("turn_to_ship", false);
        CancelInvoke("Unfreeze");

        StopCoroutine("SimulateProjectile");
        Invoke("DespawnSelf", 0.5f);
    }

    void DespawnSelf() {
        QuickPool.ObjectsPool.Despawn(gameObject);
    }

    public override void TurnToShip()
    {
        mAnimator.SetBool("turn_to_ship", true);
    }
}
