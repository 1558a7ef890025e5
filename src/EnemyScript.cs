/*
 * Drives a pooled enemy through spawn, combat, stun, death and return to the pool. ResetEnemy
 * prepares a reused instance: it runs Init once to cache components, picks the lane from
 * SpawnHeights, sets weapon damage and starts movement, plus repeating rocket and teleport invokes
 * for DynamicEnemy. Unity's visibility callbacks gate attacks: OnBecameVisible starts TryAttack
 * and OnBecameInvisible cancels the attack and teleport invokes. Die disables colliders and plays
 * the death chosen by killedByWeapon. RemoveFromScene runs 2.2 s later, and DeactivateSelf 0.5 s
 * after that hands the object back to the pattern and the pool. Timers are name-based Invoke
 * calls, so each cancel list must name every pending method.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class EnemyScript : MonoBehaviour
{
    protected Animator mAnimator;
    public Vector2[] SpawnHeights; //x = min, y = max
    [SerializeField]
    private float[] SpawnLinesYCoords;
    
    /// <summary>
    /// Lane index into SpawnHeights; it drives ExposedWeaponType and the "aimingAnimation" animator
    /// integer.
    /// </summary>
    private short currentHeightIdx;
    /// <summary>
    /// For DynamicEnemy this is rewritten on every reset and teleport to UNDERWATER_TYPE,
    /// WATER_TYPE or AIR_TYPE for lane 0, 1 or higher, and Die passes it to
    /// AchievementHandler.OnEnemyKilled.
    /// </summary>
    public short ExposedWeaponType;
    public bool DynamicEnemy;    
    private bool killedByShot;
    /// <summary>
    /// Zero means no weapon was recorded, and Die then plays the crash death, the same as for
    /// SHIELD.
    /// </summary>
    private short killedByWeapon;
    /// <summary>
    /// Set only by the visibility callbacks and cleared in RemoveFromScene; TryAttack and
    /// AttackRocketLauncher do nothing while it is false.
    /// </summary>
    private bool isOnCamera;
    public bool IsOnCamera {
        get{ return isOnCamera; }
    }
    
    public short score = 1;
    public WeaponScript weapon;    
    protected HealthScript hpScript;
    protected MoveEnemyScript moveScript;
    /// <summary>
    /// Cached in Init so GetCurrentSpeed can skip the null test.
    /// </summary>
    private bool hasMoveScript;
    protected bool dead;
    protected bool freeze;
    protected bool isInit;
    /// <summary>
    /// Seconds elapsed in the current throw; ThrowBack zeroes it before SimulateProjectile reads
    /// it.
    /// </summary>
    private float throw_elapse_time;
    
    public bool KilledByShot {
        get{ return killedByShot;}
        set{ killedByShot = value; }
    }

    public short KilledByWeapon {
        set{ killedByWeapon = value; }
    }
    
    public bool Dead {
        get {return dead;}
        set {dead = value;}
    }
    
    protected Transform bodyTransform;
    private Transform mTransform;    
    /// <summary>
    /// One scratch vector shared by every enemy instance; each user sets the components it needs
    /// just before use, so no value should be expected to survive between calls.
    /// </summary>
    private static Vector3 tmpVector;
    private Vector3 originalScale;
    private WeaponRocketLauncherScript mRocketLauncher;
    /// <summary>
    /// Rockets left in the current volley; while this is above zero AttackRocketLauncher starts no
    /// new volley.
    /// </summary>
    private short rocketShootInVolley;
    private EnemyPatternScript mPattern;
    protected AimMarkerScript aimMarker;
    private AimMarkerScript wrongAimMarker;
    protected bool aimed;
    protected bool wrongAimed;
    public float HP;
    public float Dmg;
    public bool isBunchOfRockets;
    private Collider2D[] colliders;
    [SerializeField]
    private GameObject ElectricDeathSpecialEffect;
    /// <summary>
    /// Speed handed to the move script on the next ResetEnemy. RemoveFromScene sets it to 0.5, so a
    /// reused enemy moves at 0.5 unless SetSpeed runs before ResetEnemy.
    /// </summary>
    private float newSpeed = 1f;
    public bool ShoudStopPatternWhenAppearOnScreen;
    /// <summary>
    /// Codes compared against killedByWeapon or written to ExposedWeaponType.
    /// </summary>
    protected static short TESLA_WEAPON = 508;
    protected static short SHIELD = 509;
    protected static short AIR_TYPE = 2002;
    protected static short WATER_TYPE = 2001;
    protected static short UNDERWATER_TYPE = 2000;
    protected bool hasWeapon;
    public GameObject MovementModifier;
    [SerializeField]
    private Collider2D fallInWaterCollider;
    private bool rushStarted;
    public static bool harpoonLearned;
    /// <summary>
    /// None of these statics is assigned in this class, and they are shared by all enemies:
    /// rocketTapLearned picks the first rocket delay in ResetEnemy, doNotThrowRange is the x limit
    /// for throwing back a stunned enemy, and aimDown feeds the "aim_down" animator bool.
    /// </summary>
    public static bool rocketTapLearned;
    public static short Level;
    public static float doNotThrowRange;
    public bool AnouncementEnemy;
    public static bool aimDown;

    protected void Init()
    {
        // Guarded so a pooled instance caches its components only once; ResetEnemy calls this
        // first because it needs colliders.
        if(!isInit)
        {
            mTransform = transform;
            mAnimator = GetComponent<Animator>();
            hpScript = GetComponent<HealthScript>();
            moveScript = GetComponent<MoveEnemyScript>();
            hasMoveScript = moveScript != null;
            tmpVector = Vector2.zero;
            originalScale = transform.localScale;
            // The body is the child holding RocketTargerMarker. Stun stars, aim markers, the
            // throw-back check and kill positions all use it, so every enemy prefab needs that
            // child.
            bodyTransform = GetComponentInChildren<RocketTargerMarker>().transform;
            if(DynamicEnemy)
            {
                // Only dynamic enemies fetch a launcher, and they use it through the rocket
                // invokes that ResetEnemy schedules for them.
                mRocketLauncher = GetComponentInChildren<WeaponRocketLauncherScript>();
            }
            hasWeapon = weapon != null;
            // Collected once here; Die disables all of them and ResetEnemy re-enables them.
            colliders = GetComponentsInChildren<Collider2D>();
            isInit = true;
        }
    }
    
    private void TryAttack() {
        // Runs every weapon.shootingRate seconds after OnBecameVisible. It skips a tick while the
        // enemy is off camera, stunned, dead or weaponless, or while the weapon can't attack, so
        // the repeat keeps running through a stun.
        if(isOnCamera && !freeze && !dead && hasWeapon && weapon.CanAttack)
        {
            mAnimator.SetTrigger("shooting");
            weapon.Attack(true);
        }
    }

    private void AttackRocketLauncher()
    {        
        if(!isOnCamera || dead || freeze) return;
        // In volley mode the counter starts at 3 and ShootRocket chains itself down to 0 (3 → fire
        // → 2 → fire → 1 → fire → 0), so each volley fires three rockets. A repeat that arrives
        // mid-volley returns here.
        if(mRocketLauncher.bunchOfRockets)
        {
            if(rocketShootInVolley > 0) return;
            rocketShootInVolley = 3;
        }     
        ShootRocket();
    }
    
    private void ShootRocket()
    {        
        // Every rocket targets the player's game object.
        mRocketLauncher.Attack(true, SpecialEffectsHelper.playerScript.gameObject, false);
        if(mRocketLauncher.bunchOfRockets)
        {
            rocketShootInVolley--;
            if(rocketShootInVolley > 0)
            {
                // In tutorial 7 the volley uses a fixed 0.1 s spacing instead of the launcher's
                // random gap between minTimeBetweenRockets and maxTimeBetweenRockets.
                if(SpecialEffectsHelper.currentTutorial == 7)
                {
                    Invoke("ShootRocket", 0.1f);
                }
                else
                {
                    Invoke("ShootRocket", UnityEngine.Random.Range(mRocketLauncher.minTimeBetweenRockets, mRocketLauncher.maxTimeBetweenRockets));
                }                
            }
        }
    }

    public virtual void Freeze(float time)
    {
        // The stars spawn 0.5 units above the body and are parented to it so they follow the
        // enemy.
        tmpVector.x = 0f;
        tmpVector.y = 0.5f;
        GameObject starsFX = QuickPool.ObjectsPool.Spawn("StunStars", bodyTransform.position + tmpVector, Quaternion.identity);
        starsFX.transform.parent = bodyTransform;

        // The same vector is reused as the stars' (1, 1) scale once the offset has been applied.
        tmpVector.x = tmpVector.y = 1f;
        
        // A dead enemy only shows the stars for 0.7 s and schedules no Unfreeze.
        if(!dead)
        {
            freeze = true;
            // An idle_speed of 0 halts the idle animation for the stun; Unfreeze restores it to 1
            // only if the enemy was moving.
            mAnimator.SetFloat("idle_speed", 0f);            
            StopMovement(true, false);
            if(!object.ReferenceEquals(moveScript, null))
            {
                if(moveScript.GetSpeed() > 0.01f)
                {
                    // Only a moving enemy whose body is left of doNotThrowRange gets thrown back.
                    if(bodyTransform.position.x < doNotThrowRange) // target is on camera
                    {
                       ThrowBack();
                    }
                }
            }
            // Cancelling first means a second stun restarts the timer instead of ending at the
            // earlier deadline.
            CancelInvoke("Unfreeze");
            Invoke("Unfreeze", time);
        }
        else
        {
            time = 0.7f;
        }
        
        starsFX.transform.localScale = tmpVector;
        starsFX.GetComponent<StunStarsScript>().InitStunStars(time);
    }
    
    protected void Unfreeze()
    {
        // The freeze flag always clears, but movement and the idle animation resume only when the
        // move script's speed exceeds 0.01, so a stationary enemy stays put.
        freeze = false;
        if(!object.ReferenceEquals(moveScript, null))
        {
            if(moveScript.GetSpeed() > 0.01f)
            {
                mAnimator.SetFloat("idle_speed", 1f);
                StartMovement();
            }
        }
    }
    
    public virtual void Die()
    {
        // Blocks a second death and never kills an announcement enemy.
        if(dead || AnouncementEnemy) return;
        
        // Every pending timer is cancelled so no attack, teleport or unfreeze runs on the corpse;
        // any new Invoke name belongs in this list and in RemoveFromScene.
        CancelInvoke("TryAttack");
        CancelInvoke("AttackRocketLauncher");
        CancelInvoke("ShootRocket");
        CancelInvoke("Teleport");
        CancelInvoke("RealTeleport");
        CancelInvoke("Unfreeze");
        
        // Unfreeze runs while dead is still false and may resume movement. The StopMovement call
        // below stops it again, and because dead is true by then it also calls OnEnemyDespawn.
        if(freeze) Unfreeze();
        
        for(int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }
        // Enabled after the loop so the water collider stays on even if it is one of the child
        // colliders just disabled.
        if(fallInWaterCollider != null) fallInWaterCollider.enabled = true;
        hpScript.enabled = false;
        dead = true;
        tag = "DeadEnemy";
        StopMovement(true, false);
        DisableAimMarker();
        DisableWrongAimMarker();
        SetHpTargetPulse(false);
        // Unset (0) or SHIELD gives the crash death; TESLA_WEAPON gives the electric death with
        // its mission progress, sound and effect; any other code gives the weapon death.
        if(killedByWeapon == 0 || killedByWeapon == SHIELD)
        {
            mAnimator.SetBool("killed_by_crash", true);
        }
        else if(killedByWeapon == TESLA_WEAPON)
        {
            mAnimator.SetBool("killed_by_electricity", true);
            MissionsControllerScript.IncrementMissionProgressIfActive(12, 1);
            SpecialEffectsHelper.sfxManager.PlayDeathFromTeslaAudio();
            if(!object.ReferenceEquals(ElectricDeathSpecialEffect, null)) ElectricDeathSpecialEffect.SetActive(true);
        }
        else
        {
            mAnimator.SetBool("killed_by_weapon", true);
        }
        
        // Only shot kills award score, achievements and a coin; other deaths just play the crash
        // sound. The last argument to OnEnemyKilling is false for tesla and shield kills.
        if(killedByShot)
        {
            SpecialEffectsHelper.sfxManager.PlayDeathFromShotAudio(gameObject.name);
            SpecialEffectsHelper.playerScript.OnEnemyKilling(score, bodyTransform.position, killedByWeapon != TESLA_WEAPON && killedByWeapon != SHIELD);
            AchievementHandler.OnEnemyKilled(ExposedWeaponType);
            if(killedByWeapon == TESLA_WEAPON)
            {
                AchievementHandler.OnTeslaKill();
                // A tesla kill during tutorial 9 ends that tutorial and stores tesla_is_learned.
                // Any NullReferenceException from the helper calls is swallowed so the rest of Die
                // still runs.
                if(SpecialEffectsHelper.currentTutorial == 9)
                {
                    SpecialEffectsHelper.currentTutorial = -1;
                    SecPlayerPrefs.SecurePlayerPrefs.SetInt("tesla_is_learned", 1);
                    try
                    {
                        SPStudios.Tools.Singletons.Get<SpecialEffectsHelper>().HideTeslaTutorialHand();
                        SPStudios.Tools.Singletons.Get<SpecialEffectsHelper>().RestoreTimeScale(1f);
                        SpecialEffectsHelper.generator.CompleteTutorial();
                    }
                    catch(System.NullReferenceException)
                    {
                    }
                }
            }
            GameObject autoPiastr = QuickPool.ObjectsPool.Spawn("PiastreCoin", bodyTransform.position, Quaternion.identity);
            if(autoPiastr != null)
            {
                // Parented to the ground container, so the coin stays behind when the enemy is
                // despawned.
                autoPiastr.transform.parent = SpecialEffectsHelper.groundContainer;
                PiastreScript scrPiastr = autoPiastr.GetComponent<PiastreScript>();
                if(scrPiastr != null)
                {
                    scrPiastr.Reset(false, false);
                }
            }
        }
        else
        {
            SpecialEffectsHelper.sfxManager.PlayDeathFromCrashAudio();
        }
        if(MovementModifier != null)
        {
            // Detached before despawning so the modifier returns to the pool on its own instead of
            // travelling with the enemy.
            MovementModifier.transform.parent = null;
            QuickPool.ObjectsPool.Despawn(MovementModifier);
        }
        // 2.2 s lets the death animation play before the enemy is parked and reset.
        Invoke("RemoveFromScene", 2.2f);
    }
    
    public void RemoveFromScene()
    {
        // Undoes the 1.3 scale-up that a major spawn applies.
        mTransform.localScale = originalScale;
        // Parks the object at (-15, -15, 0), out of view, for the 0.5 s until DeactivateSelf
        // returns it to the pool.
        tmpVector.x = tmpVector.y = -15f;
        tmpVector.z = 0;
        mTransform.position = tmpVector;
        
        newSpeed = 0.5f;
        isOnCamera = false; 
        ShoudStopPatternWhenAppearOnScreen = false;
        rushStarted = false;
        // Zeroed here, so HP and Dmg must be set again before ResetEnemy copies HP into the health
        // script.
        HP = Dmg = 0f;
        isBunchOfRockets = false;
        if(!object.ReferenceEquals(ElectricDeathSpecialEffect, null)) ElectricDeathSpecialEffect.SetActive(false);
        if(mAnimator != null)
        {
            mAnimator.SetBool("killed_by_weapon", false);
            mAnimator.SetBool("killed_by_crash", false);
            mAnimator.SetBool("killed_by_electricity", false);
            mAnimator.SetBool("turn_to_ship", false);
        }
        
        CancelInvoke("ShowTutorial");
        CancelInvoke("Unfreeze");
        CancelInvoke("TryAttack");
        CancelInvoke("AttackRocketLauncher");
        CancelInvoke("ShootRocket");
        CancelInvoke("Teleport");
        CancelInvoke("RealTeleport");
        // Restores the tag that Die changed to "DeadEnemy".
        tag = "Enemy";
        Invoke("DeactivateSelf", 0.5f);
        // Works only because ThrowBack started the coroutine by name.
        StopCoroutine("SimulateProjectile");
    }
    
    public void ResetEnemy(bool major )
    {
        if(!isInit)
        {
            Init();    
        }
        // Looked up on every reset because a pooled enemy can sit under a different parent each
        // time.
        mPattern = GetComponentInParent<EnemyPatternScript>();
        
        for(int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = true;
        }
        
        freeze = false;
        killedByShot = false;
        dead = false;
        AnouncementEnemy = false;
        aimed = false;
        rocketShootInVolley = 0;
        killedByWeapon = 0;
        if(hpScript != null)
        {
            hpScript.hp = HP;                    
            hpScript.enabled = true;
            hpScript.ResetHPObject();
        }
        
        // A random start offset keeps enemies of one pattern from idling in sync.
        mAnimator.SetFloat("idle_start_position", UnityEngine.Random.Range(0f, 1f));
        // With more than one lane, the lane is the first SpawnHeights range holding the local y.
        // For example, ranges (-4,-1), (-1,1), (1,4) with y = 2 give lane 2, and no match gives
        // lane 0. With a single range, currentHeightIdx keeps its previous value.
        if(SpawnHeights.Length > 1)
        {
            currentHeightIdx = 0;
            for(short i = 0; i < SpawnHeights.Length; i++)
            {
                if(mTransform.localPosition.y >= SpawnHeights[i].x && mTransform.localPosition.y <= SpawnHeights[i].y)
                {
                    currentHeightIdx = i;
                    break;
                }
            }
            mAnimator.SetInteger("aimingAnimation", currentHeightIdx);
        }
        
        if(DynamicEnemy)
        {
            if(currentHeightIdx == 0)
            {
                ExposedWeaponType = UNDERWATER_TYPE;
            }
            else if(currentHeightIdx == 1)
            {
                ExposedWeaponType = WATER_TYPE;
            }
            else
            {
                ExposedWeaponType = AIR_TYPE;
            }
            // Spreads Dmg over one burst: Dmg 30, shootingTime 1.5 and shootingRate 0.1 give 15
            // shots of 2 damage each. The cast requires the weapon to be a MachineGunScript.
            weapon.damag = Dmg / (((MachineGunScript)weapon).shootingTime / weapon.shootingRate);
            mRocketLauncher.damage = Dmg;
            mRocketLauncher.bunchOfRockets = isBunchOfRockets;
            // While slowmo_open is stored but slowmo_is_learned is not, the first rocket comes
            // after 0.05 s. Otherwise it comes after 1 s if rocketTapLearned, else 0.5 s, and
            // volleys then repeat every 8 s.
            if(SecPlayerPrefs.SecurePlayerPrefs.HasKey("slowmo_open") 
            && !SecPlayerPrefs.SecurePlayerPrefs.HasKey("slowmo_is_learned"))
            {
                InvokeRepeating("AttackRocketLauncher", 0.05f, 8f);
            }
            else
            {
                InvokeRepeating("AttackRocketLauncher", rocketTapLearned ? 1 : 0.5f, 8f);
            }
            
            // Teleports first at 2 s and then every 4 s, until Die, RemoveFromScene,
            // OnBecameInvisible or TurnToShip cancels it.
            InvokeRepeating("Teleport", 2f, 4f);
        }
        else if(hasWeapon)
        {
            weapon.damag = Dmg;
        }
        
        moveScript.SetSpeed(newSpeed);
        StartMovement();
        
        mAnimator.SetTrigger("appear_on_screen");
        mAnimator.SetBool("aim_down", aimDown);
        // Scales relative to the current scale; RemoveFromScene restores the original, so repeated
        // major resets don't compound.
        if(major) mTransform.localScale = mTransform.localScale * 1.3f;
    }
    
    private void OnBecameVisible()
    {
        // Announcement enemies never count as on camera and never start attacking.
        if(AnouncementEnemy) return;
        isOnCamera = true;
        if(hasWeapon)
        {
            weapon.ResetWeapon();
            // The first attempt runs at once and then every shootingRate seconds; TryAttack does
            // the per-tick checks.
            InvokeRepeating("TryAttack", 0, weapon.shootingRate);
        }
    }
    
    private void OnBecameInvisible()
    {
        isOnCamera = false;
        
        // In this class the rocket and teleport repeats cancelled here are scheduled only in
        // ResetEnemy, so they stay off until the next reset.
        CancelInvoke("TryAttack");
        CancelInvoke("AttackRocketLauncher");
        CancelInvoke("ShootRocket");
        CancelInvoke("Teleport");
        CancelInvoke("RealTeleport");
    }
    
    private void ShowTutorial()
    {
        try
        {
            SPStudios.Tools.Singletons.Get<SpecialEffectsHelper>().ShowTutorial(SpecialEffectsHelper.currentTutorial, mTransform.TransformPoint(Vector3.zero));
        }
        catch(System.NullReferenceException)
        {
        }
    }
    
    public virtual void BlinkOnTakeDamage()
    {
        // Taking damage also fades any active aim marker.
        mAnimator.SetTrigger("damaged");
        DisableAimMarker();
    }
    protected void ThrowBack()
    {
        throw_elapse_time = 0f;
        // Started by name so that StopCoroutine("SimulateProjectile") can stop it.
        StartCoroutine("SimulateProjectile");
    }
    
    protected IEnumerator SimulateProjectile()
    {
        // Worked numbers: sin(90°) = 1, so projectile_Velocity = 1.2 × 9.8 = 11.76, the squared
        // launch speed. Its root is about 3.43, giving Vx = Vy ≈ 2.42 and flightTime ≈ 0.49 s.
        // Vertical speed falls from 2.42 to about −2.42, so the enemy ends at its start height,
        // 1.2 units along local x.
        float target_Distance = 1.2f;
        float firingAngle = 45.0f;
        // Calculate the velocity needed to throw the object to the target at specified angle.
        float projectile_Velocity = target_Distance / (Mathf.Sin(2 * firingAngle * Mathf.Deg2Rad) / 9.8f);
 
        // Extract the X  Y componenent of the velocity
        float Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
        float Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);
 
        // Calculate flight time.
        float flightTime = target_Distance / Vx;
        
        while (throw_elapse_time < flightTime)
        {
            // Each frame adds one step of the arc in local space; the loop ends after flightTime
            // or when RemoveFromScene stops the coroutine.
            mTransform.Translate(Vx * Time.deltaTime, (Vy - (9.8f * throw_elapse_time)) * Time.deltaTime, 0);
            throw_elapse_time += Time.deltaTime;
            yield return null;
        }
    }
    public virtual void TurnToShip()
    {
        // Sets turn_to_ship when the pattern keeps moving on appear and the stored speed exceeds
        // 0.01, or when the move script has a rush modifier; dynamic enemies then stop
        // teleporting.
        if(mPattern != null && (!mPattern.StopWhenAppear && newSpeed > 0.01f) || (!object.ReferenceEquals(moveScript, null) && moveScript.HasRushModifier()))
        {
            mAnimator.SetBool("turn_to_ship", true);
            if(DynamicEnemy)
            {
                CancelInvoke("Teleport");
                CancelInvoke("RealTeleport");
            }            
        }
    }
    public void AppearOnOrigSizeScreen()
    {
        // Both branches fire once per life: the flag is cleared here, and rushStarted is reset
        // only in RemoveFromScene.
        if(ShoudStopPatternWhenAppearOnScreen)
        {
            mPattern.StopXMovement();
            ShoudStopPatternWhenAppearOnScreen = false;
        }
        if(!object.ReferenceEquals(moveScript, null))
        {
            if(!rushStarted)
            {
                moveScript.StopIfHaveRushAfterAppear();
                rushStarted = true;
            }
        }
    }
    private void DeactivateSelf()
    {
        // Last step of the removal chain: the enemy leaves the pattern's list, is unparented and
        // goes back to the pool.
        mPattern.RemoveEnemy(this);
        mTransform.parent = null;
        QuickPool.ObjectsPool.Despawn(gameObject);
    }
    public virtual void Aimed()
    {
        // Repeated aims are ignored while the marker is up. The marker fades 3 s later through
        // DisableAimMarker, and while aimed is true Teleport does nothing.
        if(aimed) return;
        GameObject aimTriangle = QuickPool.ObjectsPool.Spawn("AimTriangle", Vector3.zero, Quaternion.identity);
        if(!object.ReferenceEquals(aimTriangle, null))
        {
            aimMarker = aimTriangle.GetComponent<AimMarkerScript>();
            if(!object.ReferenceEquals(aimMarker, null))
            {
                aimMarker.transform.parent = bodyTransform;
                aimMarker.transform.localPosition = Vector3.zero;
                aimMarker.transform.localScale = Vector3.one;            
                aimed = true;
            }
        }
        Invoke("DisableAimMarker", 3f);
    }
    
    public virtual void DisableAimMarker()
    {
        if(!aimed)
        {
            return;
        }
        aimed = false;
        if(!object.ReferenceEquals(aimMarker, null))
        {
            aimMarker.FadeOut();
        }          
    }
    
    public virtual void WrongAimed()
    {
        // Only the first wrong aim spawns a marker and resets the player's combo; later calls
        // return until DisableWrongAimMarker clears the flag.
        if(wrongAimed) return;
        GameObject wrongAimTriangle = QuickPool.ObjectsPool.Spawn("WrongTriangle", Vector3.zero, Quaternion.identity);
        if(!object.ReferenceEquals(wrongAimTriangle, null))
        {
            wrongAimMarker = wrongAimTriangle.GetComponent<AimMarkerScript>();
            if(!object.ReferenceEquals(wrongAimMarker, null))
            {
                wrongAimMarker.transform.parent = bodyTransform;
                wrongAimMarker.transform.localPosition = Vector3.zero;
                wrongAimMarker.transform.localScale = Vector3.one;            
                wrongAimed = true;
            }
        }
        SpecialEffectsHelper.playerScript.ResetCombo();
    }
    
    public virtual void DisableWrongAimMarker()
    {
        if(wrongAimed && !object.ReferenceEquals(wrongAimMarker, null))
        {
            wrongAimMarker.FadeOut();
            wrongAimed = false;
        }                
    }
    
    public void SetHpTargetPulse(bool pulse)
    {
        mAnimator.SetBool("hp_target_pulse", pulse);
    }
    
    private void Teleport()
    {
        // Skipped while dead or aimed, so a marked target doesn't jump away; the actual move
        // happens in RealTeleport after the animation.
        if(Dead || aimed) return;
        mAnimator.SetTrigger("teleport");
        Invoke("RealTeleport", 1f/3f + 1f/150f); // wait until LightIn/Out animation is ended
    }
    private void RealTeleport()
    {
        short newHeightIdx = 0;
        // Draws lanes until one differs from the current lane. A dynamic enemy with
        // rocket_tap_is_learned not yet stored excludes the top lane, so three lanes draw only 0
        // or 1.
        if(SpawnHeights.Length > 1)
        {
            while(true)
            {
                if(DynamicEnemy && !SecPlayerPrefs.SecurePlayerPrefs.HasKey("rocket_tap_is_learned"))
                {
                    //game started, the player has not learned rocket tap yet
                    newHeightIdx = (short)(UnityEngine.Random.Range(0, SpawnHeights.Length - 1));
                }
                else
                {
                    newHeightIdx = (short)(UnityEngine.Random.Range(0, SpawnHeights.Length));
                }
                if(newHeightIdx != currentHeightIdx)
                {
                    break;
                }
            }
        }
        // Only y changes; x is kept so the teleport doesn't disturb horizontal movement.
        tmpVector.x = mTransform.localPosition.x;
        if(newHeightIdx == 0)
        {
            // Lane 0 picks among line coordinates 0–2, lane 1 takes 2 and lane 2 picks among
            // 3–5, so SpawnLinesYCoords needs six entries.
            tmpVector.y = SpawnLinesYCoords[UnityEngine.Random.Range(0, 3)];
        }
        else if(newHeightIdx == 1)
        {
            tmpVector.y = SpawnLinesYCoords[2];
        }
        else
        {
            tmpVector.y = SpawnLinesYCoords[UnityEngine.Random.Range(3, 6)];
        }
        mTransform.localPosition = tmpVector;
        // Same lane-to-exposure mapping as in ResetEnemy.
        if(newHeightIdx == 0)
        {
            ExposedWeaponType = UNDERWATER_TYPE;
        }
        else if(newHeightIdx == 1)
        {
            ExposedWeaponType = WATER_TYPE;
        }
        else
        {
            ExposedWeaponType = AIR_TYPE;
        }
        
        currentHeightIdx = newHeightIdx;
        mAnimator.SetInteger("aimingAnimation", currentHeightIdx);
    }
    
    public virtual void BossBeated()
    {
    }
    
    /// <summary>
    /// A dead enemy also gets OnEnemyDespawn. On player death the rush is cancelled and any pending
    /// Unfreeze dropped, so the stun lasts until StartMovement(true).
    /// </summary>
    public void StopMovement(bool blockRush = false, bool onPlayerDeath = false)
    {
        if(!object.ReferenceEquals(moveScript, null))
        {            
            moveScript.Stop(blockRush);
            if(dead)
            {
                moveScript.OnEnemyDespawn();
            }
            if(onPlayerDeath)
            {
                moveScript.CancelRush();
                if(freeze)
                {
                    CancelInvoke("Unfreeze");
                }
            }
        }
    }
    
    public void StopXMovement()
    {
        if(!object.ReferenceEquals(moveScript, null))
        {
            moveScript.SetXMovementZero();
        }
    }
    
    public void StartMovement(bool onPlayerRessurect = false)
    {        
        if(!object.ReferenceEquals(moveScript, null))
        {
            moveScript.ResumeMovement();
            if(onPlayerRessurect)
            {
                moveScript.HandlePlayerRessurect();
                // On resurrection a still-frozen enemy is released 2 s later, replacing the
                // Unfreeze that StopMovement dropped on player death.
                if(freeze)
                {
                    Invoke("Unfreeze", 2f);
                }
            }
        }
    }
    
    public Transform GetBodyTransform()
    {
        return bodyTransform;
    }
    
    public void SetSpeed(float speed)
    {
        newSpeed = speed;
    }
    
    public float GetCurrentSpeed()
    {
        // Zero when Init found no move script.
        return hasMoveScript ? moveScript.GetSpeed() : 0f;
    }
}
