/*
 * Runs a player's automatic combat. Once StartFight runs, Update counts down one shared shot
 * cooldown, scaled by two slow-motion multipliers, and fires the weapons in items one at a time,
 * in turn, at the marker found under the enemy. StartFight also tags each weapon with a kind id in
 * itemsId, sets the cooldown from the slowest reload and starts an endless random horizontal swim.
 * Every frame, the per-kind rotation handlers aim weapons of the kind that fires next and ease the
 * rest back toward zero. SetEnemy must be called before StartFight, because Update and the aiming
 * code read fireTarget.
 */
using System.Collections.Generic;
using SPStudios.Tools;
using DG.Tweening;
using System.Linq;

public class PlayerAutoAttackScript : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Kind ids stored in itemsId; HandleWeaponRotation picks a rotation handler by these values.
    /// </summary>
    private static int CannonId = 0;
    private static int SniperId = 1;
    private static int TorpedoId = 2;
    private static int HarpoonId = 3;

    private UnityEngine.GameObject enemy;
    private PlayerScript player;

    /// <summary>
    /// Multiplier on the cooldown countdown: 2.0 while positive slow-mo runs, otherwise 1.0; with
    /// both effects active the net rate is 2.0 × 0.5 = 1.0.
    /// </summary>
    private float positiveSlowmoEffect = 1.0f;

    private float negativeSlowmoEffect = 1.0f;

    private float positiveSlowMoTimer;
    private float negativeSlowMoTimer;

    private bool fightStarted;

    public bool autoAttackWithBoosters;
    private int mana;
    
    private System.Collections.Generic.List<string> activeBoosters;
    private List<CapAbilityData.AbuilityTier> boosterTiers;
    private int currentBoosterIdx;

    private float boosterAttackCooldown = 10.0f;
    private float boosterAttackTimer;

    /// <summary>
    /// Horizontal range for the random swim, set in StartFight from the current x and the camera
    /// width.
    /// </summary>
    private float swimMinX;
    private float swimMaxX;

    private UnityEngine.Transform mTransform;
    /// <summary>
    /// items and itemsId are read with the same index; itemsId is rebuilt only in StartFight.
    /// </summary>
    public List<AngryWeapon> items;
    public List<int> itemsId;
    private UnityEngine.Vector3 tmpVector;
    private float angle;
    private UnityEngine.Quaternion tmpQuaternion;
    public void SetEnemy(UnityEngine.GameObject obj)
    {
        enemy = obj;
        // Aiming and attacks use this marker under the enemy, not the enemy's root object.
        fireTarget = enemy.GetComponentInChildren<RocketTargerMarker>().gameObject;
    }

    public UnityEngine.GameObject GetEnemy()
    {
        return enemy;
    }
    private UnityEngine.GameObject fireTarget;
    private int currentWeaponIdx;
    
    private float cdBetweenShots;
    private float cdShotsTimer;
    public void StartFight()
    {
        fightStarted = true;


        if (autoAttackWithBoosters)
        {
            // With boosters the range extends left of the start: x = 10 and camera width 20 give
            // min 10 − 10 + 6 = 6 and max 10. Otherwise x = 10 gives min 9.5 and max 9.5 + 10 − 4
            // = 15.5.
            swimMaxX = mTransform.position.x;
            swimMinX = swimMaxX - Singletons.Get<SpecialEffectsHelper>().GetCameraFollowScript().GetMpCameraWidth()/2 + 6.0f;
        }
        else
        {
            swimMinX = mTransform.position.x - 0.5f;
            swimMaxX = swimMinX + Singletons.Get<SpecialEffectsHelper>().GetCameraFollowScript().GetMpCameraWidth()/2  - 4.0f;
        }
        
        // The cooldown is at least 5 seconds and at least the longest reload: reloads of 3 and 7
        // give 7.
        cdBetweenShots = 5;
        itemsId.Clear();
        for (int i = 0; i < items.Count; i++)
        {
            cdBetweenShots = UnityEngine.Mathf.Max(cdBetweenShots, items[i].reloadTime);
            // GetType is an exact runtime-type match, so a subclass of these weapon types gets no
            // id.
            if (items[i].GetType() == typeof (CannonScript))
            {
                itemsId.Add(CannonId);
                continue;
            }
            if (items[i].GetType() == typeof (RifleScript))
            {
                itemsId.Add(SniperId);
                continue;
            }
            if (items[i].GetType() == typeof (TorpedoLauncherScript))
            {
                itemsId.Add(TorpedoId);
                continue;
            }   
            if (items[i].GetType() == typeof (HarpoonScript))
            {
                itemsId.Add(HarpoonId);
                continue;
            }
         }
        // Early zones fire more slowly: a cooldown of 7 becomes 14 in zone 0 and 10.5 in zone 1.
        if (LevelsLibrary.zoneIdx == 0)
        {
            cdBetweenShots *= 2.0f;
        }
        else if (LevelsLibrary.zoneIdx == 1)
        {
            cdBetweenShots *= 1.5f;
        }

        // The first shot waits a full cooldown.
        cdShotsTimer = cdBetweenShots;
        currentWeaponIdx = 0;
        StartRandomSwimming();
    }
    private void StartRandomSwimming()
    {
        // Builds ten random stops, each a 5–10 s move to a random x followed by a 0.2–1 s hold. It
        // then goes back to the position captured while building, and loops forever. y and z stay
        // at their values from build time.
        var sequence = DOTween.Sequence();
        sequence.SetLoops(-1);
        for (int i = 0; i < 10; i++)
        {
            var position = mTransform.position;
            position.x = UnityEngine.Random.Range(swimMinX, swimMaxX);
            var moveTime1 = UnityEngine.Random.Range(5.0f, 10.0f);
            var doHoldTime = UnityEngine.Random.Range(0.2f, 1.0f);
            var tweenMove1 = DOTween.To(() => mTransform.position, x => mTransform.position = x, position, moveTime1).SetEase(Ease.InOutQuad);
            // Tweens to the point just reached, so it works as a pause.
            var tweenHold1 = DOTween.To(() => mTransform.position, x => mTransform.position = x, position, doHoldTime).SetEase(Ease.InOutQuad);
            sequence.Append(tweenMove1);
            sequence.Append(tweenHold1);
        }
        var moveTime2 = UnityEngine.Random.Range(5.0f, 10.0f);
        var tweenMove2 = DOTween.To(() => mTransform.position, x => mTransform.position = x, mTransform.position, moveTime2).SetEase(Ease.InOutQuad);
        sequence.Append(tweenMove2);

        sequence.Play();
    }
    public void StopFight()
    {
        fightStarted = false;
    }

    /// <summary>
    /// A second call overwrites the remaining time instead of adding to it.
    /// </summary>
    public void StartSlowMoPositive(float time)
    {
        positiveSlowmoEffect = 2.0f;
        positiveSlowMoTimer = time;
    }
    public void StartSlowMoNegative(float time)
    {
        negativeSlowmoEffect = 0.5f;
        negativeSlowMoTimer = time;
    }
    void Awake()
    {
        player = GetComponent<PlayerScript>();
        items = new List<AngryWeapon>();
        itemsId = new List<int>();
        mTransform = transform;
    }
    void Update()
    {
        if (!fightStarted)
            return;
 
        
        // While teslaActive is true, the countdown and firing are paused, but aiming below still
        // runs.
        if (!teslaActive)
        {
            // Unscaled time keeps the firing pace independent of Time.timeScale. With positive
            // slow-mo active, a 5 s cooldown passes in 2.5 real seconds.
            cdShotsTimer -= UnityEngine.Time.unscaledDeltaTime * positiveSlowmoEffect * negativeSlowmoEffect;
            if (cdShotsTimer <= 0)
            {
                // items must be non-empty once fighting. Weapons fire in list order and wrap back
                // to the first.
                items[currentWeaponIdx].Attack(fireTarget);
                currentWeaponIdx++;
                if (currentWeaponIdx >= items.Count)
                    currentWeaponIdx = 0;
                cdShotsTimer = cdBetweenShots;
            }
        }
     
        // When a timer runs out, its multiplier returns to the neutral 1.0.
        if (positiveSlowMoTimer > 0)
        {
            positiveSlowMoTimer -= UnityEngine.Time.unscaledDeltaTime;
            if (positiveSlowMoTimer <= 0)
            {
                positiveSlowmoEffect = 1.0f;
            }        
        }
        if (negativeSlowMoTimer > 0)
        {
            negativeSlowMoTimer -= UnityEngine.Time.unscaledDeltaTime;
            if (negativeSlowMoTimer <= 0)
            {
                negativeSlowmoEffect = 1.0f;
            }        
        }
     
        HandleWeaponRotation();   
    }
    

    private bool teslaActive = false;
    private void ResetTeslaActivatedFlag()
    {
        teslaActive = false;
    }
    /// <summary>
    /// Uses the same index i for itemsId and items, and passes each weapon's reload state to the
    /// handler for its kind.
    /// </summary>
    private void HandleWeaponRotation()
    {
        for (int i = 0; i < itemsId.Count; i++)
        {
            if (itemsId[i] == CannonId)
            {
                HandleCannonRotation(items[i].reloadTime, items[i].reloadingTimer, items[i].timerForNextShot, items[i].rotateElement);
                continue;
            }
            if (itemsId[i] == SniperId)
            {
                HandleRifleRotation(items[i].reloadTime, items[i].reloadingTimer, items[i].timerForNextShot, items[i].rotateElement);
                continue;
            }
            if (itemsId[i] == TorpedoId)
            {
                HandleTorpedoRotation(items[i].reloadTime, items[i].reloadingTimer, items[i].timerForNextShot, items[i].rotateElement);
                continue;
            }
            if (itemsId[i] == HarpoonId)
            {
                HandleHarpoonRotation(items[i].reloadTime, items[i].reloadingTimer, items[i].timerForNextShot, items[i].rotateElement);
                continue;
            }
        }
    }

    private void HandleRifleRotation(float cdTime, float cdTimer, float cdBetweenShotsTimer, UnityEngine.Transform rotation)
    {
        // Aims while the reload has 0.5 s or less left or timerForNextShot is non-negative, but
        // only when the weapon due to fire next is also a rifle. Otherwise it eases back to 0°
        // once the reload is more than 0.15 s under way and the angle is more than 0.5° from zero.
        if ((cdTimer <= 0.5f || cdBetweenShotsTimer >= 0) && itemsId[currentWeaponIdx] == SniperId)
        {
            SmoothRotate(rotation, fireTarget.transform.position, 15.0f, 30, -30, 0, rotation.lossyScale.y > 0);   
        }
        else
        {
            if (UnityEngine.Mathf.Abs(rotation.eulerAngles.z) > 0.5f && cdTimer < cdTime - 0.15f)
                SmoothRotate(rotation, 0f, 15.0f);
        }
    }
    private void HandleCannonRotation(float cdTime, float cdTimer, float cdBetweenShotsTimer, UnityEngine.Transform rotation)
    {
        if ((cdTimer <= 0.7f || cdBetweenShotsTimer >= 0) && itemsId[currentWeaponIdx] == CannonId)
        {
            // The cannon turns more slowly than the rifle, adds a 20° offset, and flips its angle
            // when the scale is negative rather than positive.
            SmoothRotate(rotation, fireTarget.transform.position, 7.0f, 50, -5, 20, rotation.lossyScale.y < 0);
        }
        else
        {
            if (UnityEngine.Mathf.Abs(rotation.eulerAngles.z) > 0.5f && cdTimer < cdTime - 0.15f)
                SmoothRotate(rotation, 0f, 7.0f);
        }
    }
    private void HandleHarpoonRotation(float cdTime, float cdTimer, float cdBetweenShotsTimer, UnityEngine.Transform rotation)
    {
        if ((cdTimer <= 0.7f || cdBetweenShotsTimer >= 0) && itemsId[currentWeaponIdx] == HarpoonId)
        {
            SmoothRotate(rotation, fireTarget.transform.position, 7.0f, 50, -15, 0, rotation.lossyScale.y > 0);
        }
        else
        {
            if (UnityEngine.Mathf.Abs(rotation.eulerAngles.z) > 0.5f && cdTimer < cdTime - 0.15f)
                SmoothRotate(rotation, 0f, 7.0f);
        }
    }
    private void HandleTorpedoRotation(float cdTime, float cdTimer, float cdBetweenShotsTimer, UnityEngine.Transform rotation)
    {
        if ((cdTimer <= 0.7f || cdBetweenShotsTimer >= 0) && itemsId[currentWeaponIdx] == TorpedoId)
        {
            // Same pattern as the cannon, with no offset and the flip taken on a positive scale.
            SmoothRotate(rotation, fireTarget.transform.position, 7.0f, 7f, -20, 0, rotation.lossyScale.y > 0);
        }
        else
        {
            if (UnityEngine.Mathf.Abs(rotation.eulerAngles.z) > 0.5f && cdTimer < cdTime - 0.15f)
                SmoothRotate(rotation, 0f, 7.0f);
        }
    }
    /// <summary>
    /// Points the x-axis toward lookAt, or away from it when autoAttackWithBoosters is set. A
    /// target up and to the right at (1, 1) gives 45°; the cannon's offset makes it 65°, or −65°
    /// when inverted. Slerp moves deltaTime × speed of the remaining gap each frame, for example
    /// about 0.25 at 60 fps with speed 15, so the turn slows as it nears the target. This uses
    /// scaled time, unlike the firing countdown. minAngle and maxAngle are not read.
    /// </summary>
    protected void SmoothRotate(UnityEngine.Transform objTransform, UnityEngine.Vector3 lookAt, float speed, float maxAngle, float minAngle, float adjustmentAngle = 0, bool inverseAngle = false)
    {
        if (!autoAttackWithBoosters)
        {
            tmpVector = lookAt - objTransform.position;
        }
        else
        {
            tmpVector = objTransform.position - lookAt;
        }
        angle = UnityEngine.Mathf.Atan2(tmpVector.y, tmpVector.x) * UnityEngine.Mathf.Rad2Deg + adjustmentAngle;
        if (inverseAngle)
            angle = -angle;
        tmpQuaternion = UnityEngine.Quaternion.AngleAxis(angle, UnityEngine.Vector3.forward);
        objTransform.localRotation = UnityEngine.Quaternion.Slerp(objTransform.localRotation, tmpQuaternion, UnityEngine.Time.deltaTime * speed);
    }

    /// <summary>
    /// Same easing as the overload above, but toward a fixed z angle instead of a point.
    /// </summary>
    protected void SmoothRotate(UnityEngine.Transform objTransform, float targetAngle, float speed)
    {
        tmpQuaternion = UnityEngine.Quaternion.AngleAxis(targetAngle, UnityEngine.Vector3.forward);
        objTransform.localRotation = UnityEngine.Quaternion.Slerp(objTransform.localRotation, tmpQuaternion, UnityEngine.Time.deltaTime * speed);
    }
}
