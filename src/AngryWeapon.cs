/*
 * Runs a drag-to-aim weapon from the first screen touch. A touch that lands on the weapon's own
 * collider starts a drag. Moving the finger stretches the tail, turns the rotating element and the
 * arms toward the finger, and draws a predicted arc in the sight line. Lifting the finger calls
 * Attack when the pull is at least 50 pixels and ends no more than 120 pixels right of the anchor.
 * The drag state (screen anchor, pull vector, distances, touch flag) is shared by CheckStartTouch,
 * Drag, and CheckEndTouch or CancelDrag, in that order for each touch. Nothing past base.Update
 * runs until the PlayerScript setter sets init.
 */
using UnityEngine;
using DG.Tweening;
using SPStudios.Tools;
using Facebook.Unity;

public class AngryWeapon : BaseWeaponScript {
    [SerializeField]
    protected SpriteRenderer tailSprite, headSpriteRenderer;
    [SerializeField, Header("0 - normal 1 - confused 2 - angry 3 - mad")]
    protected Sprite[] faceStates;

    [SerializeField]
    protected float minRotationAngle,
                    maxRotationAngle;

    [SerializeField]
    protected Transform leftArm, rightArm;

    [SerializeField]
    protected GameObject aquarium;

    protected float leftArmAngleDiff,
                    rightArmAngleDiff,
                    leftArmStartLocalAngle,
                    rightArmStartLocalAngle;

    protected Quaternion tmpQuaternion;

    protected Transform tailTransform,
                        mTransform;

    public Transform rotateElement;

    protected bool active;

    protected Vector3 startPos,
                        vectorsDiff,
                        tmpVector;

    public LineRenderer sightLine;

    protected PlayerScript playerScript;
    [SerializeField]
    protected Vector3 gravity;

    [SerializeField]
    private LayerMask touchMask;

    [SerializeField]
    protected string glowAnimatorKey;

    [SerializeField]
    protected float rubberResilience = 4000,
                    maxTesnion = 80,
                    rubberResilienceVs = 4000,
                    maxTesnionVs = 80;

    /// <summary>
    /// Largest rightward finger offset, in screen pixels from the anchor, that still shows the
    /// sight line and allows a shot.
    /// </summary>
    protected float minTensionForShot = 120;

    protected int segmentCount = 8;

    [SerializeField]
    protected float segmentScale = 1;

    protected bool touchStarted;

    /// <summary>
    /// Static and shared by every instance; all screen-to-world conversions go through it, so it
    /// has to be assigned before a touch is handled.
    /// </summary>
    public static Camera mCamera;

    protected Vector3[] sightSegments;
    protected static Ray2D tempRay;

    protected bool haveTail,
                    isVibrationEnabled = true;

    protected float maxRotationSpeed = 15f,
                    time,
                    xDist,
                    dist,
                    angle,
                    startAngle,
                    mResilience,
                    mMaxTension;

    /// <summary>
    /// Caps the tail sprite's width and is also the divisor for the face choice in HandleTail, so
    /// only a tail at exactly this length picks face index 3.
    /// </summary>
    protected static float maxTailLength = 1f;

    protected bool canReturn = true,
                    init,
                    maxStretchPlayed;

    private static Touch touch;

    protected int i;

    protected Vector2 tailStartSize;

    /// <summary>
    /// Always enables the animator, but sets init and copies the normal resilience and tension only
    /// when a sight line is assigned; without one, Update never reads touches.
    /// </summary>
    public PlayerScript PlayerScript {
        set {
            playerScript = value;
            mAnimator.enabled = true;
            if (sightLine != null) {
                init = true;
                mResilience = rubberResilience;
                mMaxTension = maxTesnion;
            }
        }
    }

    /// <summary>
    /// Caches the transforms and the start state that later steps restore: the tail's size for the
    /// release tween, and the arms' local z angles for the return in Update.
    /// </summary>
    protected virtual void Awake() {
        mAnimator = GetComponentInParent<Animator>();

        mTransform = transform;
        sightSegments = new Vector3[segmentCount];
        tempRay = new Ray2D();
        tmpVector = Vector3.zero;

        // Vibration stays on unless a saved preference turns it off.
        if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("vibration_enabled")) {
            isVibrationEnabled = SecPlayerPrefs.SecurePlayerPrefs.GetBool("vibration_enabled");
        }

        haveTail = tailSprite != null;

        if (haveTail) {
            tailTransform = tailSprite.transform;
            tailStartSize = tailSprite.size;
        }

        if (leftArm != null) {
            leftArmStartLocalAngle = leftArm.localEulerAngles.z;
        }

        if (rightArm != null) {
            rightArmStartLocalAngle = rightArm.localEulerAngles.z;
        }
    }

    protected override void Update() {
        base.Update();
        
        if (!init) {
            return;
        }

        // While no drag is held, the element and arms ease back each frame; the arms move only
        // while the element is still more than 0.1 degrees from startAngle.
        if (canReturn && !touchStarted) {
            if (Mathf.Abs(startAngle - rotateElement.localEulerAngles.z) > 0.1f) {
                SmoothRotate(rotateElement, startAngle, maxRotationSpeed * 0.5f, false);

                if (leftArm != null) {
                    SmoothRotate(leftArm, leftArmStartLocalAngle, maxRotationSpeed * 0.5f, true);
                }
                if (rightArm != null) {
                    SmoothRotate(rightArm, rightArmStartLocalAngle, maxRotationSpeed * 0.5f, true);
                }
            }
        }

        // The return above still runs while the weapon is disabled or reloading; only touch input
        // is blocked.
        if (disabled || reloadingTimer > 0 || timerForNextShot > 0) {
            return;
        }

        // Only the first touch is read, and a stationary phase changes nothing.
        if (Input.touchCount > 0) {
            touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began) {
                CheckStartTouch(touch.position);
            } else if (touch.phase == TouchPhase.Moved) {
                Drag(touch.position);
            } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                CheckEndTouch(touch.position);
            }
        }
    }

    /// <summary>
    /// Starts a drag only if the point under the finger, filtered by touchMask, hits exactly
    /// touchCollider by reference; otherwise touchStarted is false and later phases do nothing.
    /// </summary>
    protected virtual void CheckStartTouch(Vector3 pos) {
        hitCollider = null;
        hitCollider = Physics2D.OverlapPoint(mCamera.ScreenToWorldPoint(pos), touchMask);
        touchStarted = ReferenceEquals(hitCollider, touchCollider);

        if (!touchStarted) {
            return;
        }

        mAnimator.SetBool("reload_end_breaked", true);

        if (headSpriteRenderer != null) {
            // Index 1 stays on for 0.85 seconds of unscaled time, because HandleTail changes the
            // face only once confusedTimeOut is no longer positive.
            headSpriteRenderer.sprite = faceStates[1];
            confusedTimeOut = 0.85f;
            StartCoroutine("StartConfusedTimeout");
        }

        xDist = 0f;
        dist = 0f;
        vectorsDiff = Vector3.zero;
        // The anchor is the tail's screen position (the weapon's own without a tail); all drag
        // distances below are in screen pixels relative to it.
        startPos = mCamera.WorldToScreenPoint((haveTail ? tailTransform : mTransform).position);
        // Drag and CheckEndTouch clamp the pull along rays from this origin.
        tempRay.origin = startPos;
        sightLine.enabled = true;
        CorrectTouchEffect();
    }

    protected virtual void CorrectTouchEffect() { }

    /// <summary>
    /// Measures the pull from the anchor, updates the tail, limits the pull to mMaxTension, and
    /// aims and redraws the arc while the pull qualifies.
    /// </summary>
    protected virtual void Drag(Vector3 pos) {
        if (!touchStarted) {
            return;
        }

        xDist = pos.x - startPos.x;
        dist = Vector3.Distance(startPos, pos);
        // Example: a finger 30 pixels left of and 40 below the anchor gives xDist -30 and dist 50,
        // so the line shows; at 130 pixels right of the anchor it hides.
        sightLine.enabled = xDist < minTensionForShot && dist >= 50f;
        vectorsDiff = startPos - pos;
        // The tail follows the raw finger position, before the tension clamp below.
        HandleTail(pos);

        if (dist > mMaxTension) {
            // GetPoint with a negative distance keeps the point on the finger's side. Example:
            // anchor (500,500), finger (400,500), mMaxTension 80 gives direction (1,0), point
            // (420,500), and vectorsDiff (80,0).
            tempRay.direction = vectorsDiff.normalized;
            pos = tempRay.GetPoint(-mMaxTension);
            vectorsDiff = startPos - pos;

            // The stretch sound and vibration fire once per drag; the flag is cleared when the
            // touch ends or the drag is cancelled.
            if (!maxStretchPlayed) {
                maxStretchPlayed = true;
                Singletons.Get<SfxManager>().PlayMaxStretchSound();
                if (isVibrationEnabled) {
                    Vibration.Vibrate(20);
                }
            }
        }

        // Rotation aims at the clamped point, and simulatePath reads the clamped vectorsDiff.
        if (xDist < minTensionForShot && dist >= 50f) {
            SmoothRotate(rotateElement, pos, maxRotationSpeed * 3);
            simulatePath();
        }
    }

    private void ResetMaxStretchPlayed() {
        maxStretchPlayed = false;
    }

    /// <summary>
    /// Returns true only when a shot was fired; every active drag is ended here either way.
    /// </summary>
    protected virtual bool CheckEndTouch(Vector3 pos) {
        if (!touchStarted) {
            return false;
        }

        if (headSpriteRenderer != null) {
            confusedTimeOut = -1f;
            StopCoroutine("StartConfusedTimeout");
            headSpriteRenderer.sprite = faceStates[0];
        }

        if (haveTail) {
            DOTween.To(() => tailSprite.size, x => tailSprite.size = x, tailStartSize, 0.5f)
                .SetEase(Ease.OutElastic)
                .Play(); // squash tail
        }

        // State is cleared before the shot test, so a release that fails the test ends the drag
        // without firing.
        touchStarted = false;
        maxStretchPlayed = false;
        sightLine.positionCount = 0;
        sightLine.enabled = false;

        // The test uses xDist and dist from the last Drag, not the release position; a touch that
        // never moved has dist 0 and does not fire.
        if (xDist > minTensionForShot || dist < 50f) {
            return false;
        }

        vectorsDiff = startPos - pos;

        // Here the point is taken on the far side of the anchor. Example: anchor (500,500),
        // release (400,500), mMaxTension 80 gives pos (580,500) and vectorsDiff (80,0), the same
        // as Drag's clamp.
        if (Vector3.Distance(startPos, pos) > mMaxTension) {
            tempRay.direction = vectorsDiff.normalized;
            pos = tempRay.GetPoint(mMaxTension);
            vectorsDiff = pos - startPos;
        }

        // At this point vectorsDiff holds the pull from the finger toward the anchor, at most
        // mMaxTension long.
        Attack();

        // The cannon tutorial (index 0) ends with the shot its hand shows.
        if (SpecialEffectsHelper.currentTutorial == 0) {
            // Setting the index to -1 keeps this block from running on later shots.
            SpecialEffectsHelper.currentTutorial = -1;
            SecPlayerPrefs.SecurePlayerPrefs.SetBool("cannon_is_learned", true);
            Singletons.Get<SpecialEffectsHelper>().HideConnectTutorialHand();
            Singletons.Get<SpecialEffectsHelper>().RestoreTimeScale(1f);
            SpecialEffectsHelper.generator.CompleteTutorial();
        }
        return true;
    }

    /// <summary>
    /// Ends an active drag the same way a failed release does: tail tween, neutral face, hidden
    /// line, and no Attack.
    /// </summary>
    public void CancelDrag() {
        if (!touchStarted) {
            return;
        }

        if (haveTail) {
            DOTween.To(() => tailSprite.size, x => tailSprite.size = x, tailStartSize, 0.5f).SetEase(Ease.OutElastic).Play(); // squash tail
        }

        if (headSpriteRenderer != null) {
            confusedTimeOut = -1f;
            StopCoroutine("StartConfusedTimeout");
            headSpriteRenderer.sprite = faceStates[0];
        }
        
        touchStarted = false;
        maxStretchPlayed = false;
        sightLine.positionCount = 0;
        sightLine.enabled = false;
    }

    /// <summary>
    /// Turns objTransform toward a screen point by half the world-space angle, clamped to the
    /// rotation range, and turns the arms by the opposite angle plus their offsets.
    /// </summary>
    protected void SmoothRotate(Transform objTransform, Vector3 lookAt, float speed) {
        tmpVector = objTransform.position - mCamera.ScreenToWorldPoint(lookAt);
        // Example: a finger point straight below the object gives atan2 90 degrees, so the angle
        // is 45 before clamping.
        angle = Mathf.Atan2(tmpVector.y, tmpVector.x) * Mathf.Rad2Deg * 0.5f;

        if (angle > maxRotationAngle) {
            angle = maxRotationAngle;
        }

        if (angle < minRotationAngle) {
            angle = minRotationAngle;
        }

        tmpQuaternion = Quaternion.AngleAxis(angle, Vector3.forward);
        // Unscaled time keeps the easing moving while Time.timeScale is slowed or zero; once
        // deltaTime times speed reaches 1, Slerp snaps straight to the target.
        objTransform.rotation = Quaternion.Slerp(objTransform.rotation, tmpQuaternion, Time.unscaledDeltaTime * speed);
       
        if (leftArm != null) {
            tmpQuaternion = Quaternion.AngleAxis(-angle + leftArmAngleDiff, Vector3.forward);
            leftArm.rotation = Quaternion.Slerp(leftArm.rotation, tmpQuaternion, Time.unscaledDeltaTime * speed);
        }
        if (rightArm != null) {
            tmpQuaternion = Quaternion.AngleAxis(-angle + rightArmAngleDiff, Vector3.forward);
            rightArm.rotation = Quaternion.Slerp(rightArm.rotation, tmpQuaternion, Time.unscaledDeltaTime * speed);
        }
    }

    /// <summary>
    /// Update passes local rotation for the arms, matching the local angles saved in Awake, and
    /// world rotation for the rotating element.
    /// </summary>
    protected void SmoothRotate(Transform objTransform, float targetAngle, float speed, bool returnToStart = false) {
        tmpQuaternion = Quaternion.AngleAxis(targetAngle, Vector3.forward);

        if (returnToStart) {
            objTransform.localRotation = Quaternion.Slerp(objTransform.localRotation, tmpQuaternion, Time.unscaledDeltaTime * speed);
        } else {
            objTransform.rotation = Quaternion.Slerp(objTransform.rotation, tmpQuaternion, Time.unscaledDeltaTime * speed);
        }
    }

    /// <summary>
    /// Sets the tail's width from the world distance to the finger, divided by the tail's world x
    /// scale and capped at maxTailLength, and picks a face from that width.
    /// </summary>
    protected virtual void HandleTail(Vector3 pos) {
        if (!haveTail) {
            return;
        }

        pos = mCamera.ScreenToWorldPoint(pos);
        pos.z = 0;
        tmpVector = tailSprite.size;
        // Example: a finger 1.5 world units away with a tail x scale of 2 gives 0.75.
        tmpVector.x = Mathf.Min(Vector3.Distance(tailSprite.transform.position, pos) / tailTransform.lossyScale.x, maxTailLength);

        if (headSpriteRenderer != null && confusedTimeOut <= 0) {
            // Lerp clamps its factor and the cast truncates, so a ratio below 0.5 gives index 1, a
            // ratio from 0.5 up to just under 1 gives index 2, and exactly 1 gives index 3.
            headSpriteRenderer.sprite = faceStates[(int) Mathf.Lerp(1, 3, tmpVector.x / maxTailLength)];
        }

        tailSprite.size = tmpVector;
        tmpVector = tailTransform.position - pos;
        tmpVector.z = Mathf.Atan2(tmpVector.y, tmpVector.x) * Mathf.Rad2Deg * 0.5f;

        if (tmpVector.z > maxRotationAngle) {
            tmpVector.z = maxRotationAngle;
        }

        if (tmpVector.z < minRotationAngle) {
            tmpVector.z = minRotationAngle;
        }

        tailTransform.eulerAngles = tmpVector;
    }

    /// <summary>
    /// Builds the arc as 8 points from the weapon's position, launched along its right axis with a
    /// speed that grows exponentially with the squared pull.
    /// </summary>
    protected virtual void simulatePath() {
        sightSegments[0] = transform.position;
        // Example: a pull of 80 with resilience 4000 gives a ratio of 1.6, exp(1.6) of about 4.95,
        // and a speed of about 7.92; segmentScale clamps to 0.5.
        tmpVector = mTransform.right * vectorsDiff.magnitude * Mathf.Exp(vectorsDiff.sqrMagnitude / mResilience) * 0.02f;
        segmentScale = Mathf.Lerp(0.01f, 0.5f, vectorsDiff.sqrMagnitude / mResilience);

        for (i = 1; i < segmentCount; i++) {
            // Each step lasts segmentScale divided by the current speed, so every segment is about
            // segmentScale long, bent by gravity added to the velocity before the move.
            time = tmpVector.sqrMagnitude >= 0 ? segmentScale / tmpVector.magnitude : 0f;
            tmpVector += gravity * time;
            sightSegments[i] = sightSegments[i - 1] + tmpVector * time;
        }

        sightLine.positionCount = segmentCount;

        for (i = 0; i < segmentCount; i++) {
            sightLine.SetPosition(i, sightSegments[i]);
        }
    }

    /// <summary>
    /// Vibrates with the sound only when the saved preference allows it.
    /// </summary>
    protected void PlayWeaponSelectAudio() {
        Singletons.Get<SfxManager>().PlayWeaponSelectAudio();

        if (isVibrationEnabled) {
            Vibration.Vibrate(20);
        }
    }

    /// <summary>
    /// Besides cancelling, this also zeroes vectorsDiff and xDist, which CancelDrag leaves at their
    /// last values.
    /// </summary>
    public virtual void DisableIfTouchStarted() {
        if (!touchStarted) {
            return;
        }

        CancelDrag();
        vectorsDiff = Vector3.zero;
        xDist = 0;
        sightLine.enabled = false;
        touchStarted = false;
    }

    /// <summary>
    /// Static, so every instance shares the last collider hit.
    /// </summary>
    private static Collider2D hitCollider;
    /// <summary>
    /// Positive while the face timeout runs; set to -1 when the drag ends, so HandleTail may set
    /// faces again.
    /// </summary>
    private float confusedTimeOut;

    /// <summary>
    /// Counts down on unscaled time; if it expires during a drag, it picks a face right away
    /// instead of waiting for the next Drag.
    /// </summary>
    protected System.Collections.IEnumerator StartConfusedTimeout() {
        while (confusedTimeOut > 0) {
            confusedTimeOut -= Time.unscaledDeltaTime;

            if (confusedTimeOut <= 0 && touchStarted) {
                // Example: xDist -40 with mMaxTension 80 gives 0.5, so index 2; a rightward xDist
                // clamps to index 1.
                headSpriteRenderer.sprite = faceStates[(int) Mathf.Lerp(1, 3, -xDist / mMaxTension)];
            }

            yield return null;
        }
    }

    /// <summary>
    /// Overrides the values copied by the PlayerScript setter; setting PlayerScript again restores
    /// the normal ones.
    /// </summary>
    public void SwithSettingsToVersus() {
        mResilience = rubberResilienceVs;
        mMaxTension = maxTesnionVs;
    }

    public void HandleAquariumActivation() {
        if (aquarium != null) {
            // The aquarium is shown only when the tail (the weapon without a tail) is mirrored
            // vertically (negative world y scale).
            aquarium.SetActive((haveTail ? tailTransform : mTransform).lossyScale.y < 0f);
        }
    }

    public void PlayAppearAnimation() {
        mAnimator.SetTrigger("appear");
    }

    public void PlayDeathAnimation() {
        mAnimator.SetTrigger("death");
    }
}
