/*
 * Manages a pooled enemy projectile's lifetime. InitShot shows the sprite, starts the particles
 * and schedules a despawn after lifeTime seconds. OnHit hides the sprite and stops emission but
 * waits 0.6 s so trails can finish, while a visible non-boss shot that leaves the screen is
 * despawned at once.
 */
using UnityEngine;

public class EnemyShotScript : MonoBehaviour
{
    public short modifier;
    public short Type;
    public bool IsBossRocket;
    public bool IsBossTesla;
	public float damage = 1f;    
	public float lifeTime = 10f;
	private MoveProjectileScript moveScript;
    [SerializeField]
    private ParticleSystem particle;
    private SpriteRenderer sprite;
    
    public MoveProjectileScript MoveScript
    {
        get{ return moveScript; }
    }
    
    private void Awake()
    {
        moveScript = GetComponent<MoveProjectileScript>();
        sprite = GetComponent<SpriteRenderer>();
    }

    public void InitShot()
	{
	    sprite.enabled = true;
        if(particle != null)
        {
            particle.Play(true);
        }
        // Cancelling first keeps a reused shot from inheriting its previous despawn timer.
        CancelInvoke("autoDespawn");
	    Invoke("autoDespawn", lifeTime);
	}
    
    private void autoDespawn()
    {
        QuickPool.ObjectsPool.Despawn(gameObject);
    }
    
    private void OnBecameInvisible()
    {
        // Boss rockets survive going off screen and expire only by lifetime or hit. A shot whose
        // sprite OnHit has hidden keeps its delayed despawn.
        if(!IsBossRocket && sprite.enabled)
        {
            if(particle != null)
            {
                particle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
            CancelInvoke("autoDespawn");
            autoDespawn();
        }
    }
    
    public void OnHit()
    {
        if(particle != null)
        {
            particle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
        sprite.enabled = false;
        // Replaces the lifetime timer with the short 0.6 s one.
        CancelInvoke("autoDespawn");
        Invoke("autoDespawn", 0.6f);
    }
}
