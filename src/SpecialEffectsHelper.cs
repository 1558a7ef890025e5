/*
 * Central scene singleton for combat feedback: static helpers spawn pooled particle effects by
 * pool name and play matching sounds, while instance methods drive the camera for bullet time,
 * death and level end, show tutorial hands, and ramp the global time scale. Awake and
 * SetPlayerScript fill static fields such as the sfx manager, player script, ground container,
 * ship setups and cached cameras. The static effect helpers and other classes then read those
 * fields, so Awake must run before any static effect call. Every time scale change goes through
 * SlowMotion, which also rescales the physics step, music and sound pitch. RestoreTimeScale and
 * SlowTimeScale ramp the time scale, with only one ramp coroutine running at a time.
 */
using System.Collections;
using System.Collections.Generic;
using SPStudios.Tools;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using SecPlayerPrefs;
using System;

public class SpecialEffectsHelper : MonoSingleton<SpecialEffectsHelper>
{
    #region Photo effects
    public GameObject badaboomEffect;
    public GameObject hitEffect;
    public GameObject hitEffectRocket;
    public GameObject hitEffectMachiengun;
    public GameObject torpedoEffect;
    [SerializeField] private GameObject cannonEffect;
    #endregion  


    /// <summary>
    /// Shared with the static helpers and other scripts; set by SetPlayerScript, and the bullet
    /// time and tutorial methods read its HUD and cap slot through it.
    /// </summary>
    public static PlayerScript playerScript;
    public CameraShake CameraShaker;

    public GameObject[] ThunderStrikeParticles;

    /// <summary>
    /// Index into ThunderStrikeParticles of the last strike used; ThunderHit advances it before
    /// use.
    /// </summary>
    private int currentThunderIdx;

    /// <summary>
    /// True from EnableBulletTimeCamera until one of the disable paths runs; the disable and
    /// retarget methods check it first.
    /// </summary>
    private bool isBulletTimeActive;

    private CameraFollow cameraFollowScript;

    private ConnectTutorialHand handScript;
    private TeslaTutorialHint teslaHandScript;

    /// <summary>
    /// Set once bullet time has been ended or a timed end is scheduled, so the one-second
    /// missed-enemy check scheduled by EnableBulletTimeCamera does nothing.
    /// </summary>
    private bool disableBulletTimeInvoked;
    public static int currentTutorial = -1;

    [SerializeField] private ParallaxScroll parallaxScroll;
    [SerializeField] private EscHandler escHandler;
    [SerializeField] private GameHUDScript gameHud;

    [SerializeField] private Image rageProgress;

    public static GeneratorScript generator;

    [SerializeField] private LineRenderer sightLine;

    /// <summary>
    /// When true, the camera sizes below are multiplied by 1.3, e.g. 2.5 becomes 3.25.
    /// </summary>
    public static bool is43Screen;

    public static float cameraOriginalSize;
    public static float cameraAspect;

    public EscHandler EscHandler { get { return escHandler; } }
    public GameHUDScript GameHud { get { return gameHud; } }

    [SerializeField] private Transform Ground;
    public static Transform groundContainer;

    private string enemyPreviewName;

    public static SfxManager sfxManager;

    //time freezing stuff
    private float timeScaleRestoreTimer;
    /// <summary>
    /// Ramp state shared by SlowTime and RestoreTime; -1 parks the idle timer so its loop exits,
    /// and the changing rate divides the ramp's length in unscaled seconds.
    /// </summary>
    private float slowTimeScaleTimer;
    private float timeScaleChangingRate;
    private bool slowTimeNotFullStop;

    // Waiting time in Unity3D without Time.deltaTime
    private WaitForSecondsRealtime waitTime;

    public static BackendCommunicationHandler.ShipSetupData playerShip;
    public static BackendCommunicationHandler.ShipSetupData opponentShip;

    /// <summary>
    /// Scratch reference reused by every static spawn helper; each call overwrites it, so it holds
    /// only the last spawned effect.
    /// </summary>
    private static GameObject particleObj;

    /// <summary>
    /// Hands the scene's parallax, escape handler, HUD, rage bar and sight line, plus the static
    /// generator as it is at call time, to the player before calling SetUp, so SetUp sees them
    /// assigned.
    /// </summary>
    public void SetPlayerScript(PlayerScript player)
    {
        playerScript = player;
        playerScript.parallax = parallaxScroll;
        playerScript.escHandler = escHandler;
        playerScript.GameHud = gameHud;
        playerScript.generator = generator;
        playerScript.RageProgress = rageProgress;
        playerScript.sightLine = sightLine;

        GameplayScreenMenu.player = playerScript;

        playerScript.SetUp();
        // Weapons read the ship's top and bottom points statically, so these follow whichever
        // player was set last.
        WeaponScript.shipTopPoint = player.topPoint;
        WeaponScript.shipBottomPoint = player.bottomPoint;
    }

    void Awake()
    {
        currentThunderIdx = 0;
        // The main camera is looked up once here and cached in several classes' static fields.
        cameraFollowScript = Camera.main.GetComponent<CameraFollow>();
        PiastreScript.mCamera = Camera.main;
        AngryWeapon.mCamera = Camera.main;
        TeslaGunScript.mCamera = Camera.main;

        sfxManager = Singletons.Get<SfxManager>();

        groundContainer = Ground;

        // Waits in unscaled time, so the ramp coroutines keep stepping even while Time.timeScale
        // is zero; the wait length is the frame time measured at Awake.
        waitTime = new WaitForSecondsRealtime(Time.unscaledDeltaTime);

        // Both ship setups are JSON strings in SecurePlayerPrefs; a player ship whose name
        // contains "submarine" makes enemies aim down.
        playerShip = JsonUtility.FromJson<BackendCommunicationHandler.ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup"));
        opponentShip = JsonUtility.FromJson<BackendCommunicationHandler.ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup_mpopp"));
        if(playerShip.ShipName.Contains("submarine"))
        {
            EnemyScript.aimDown = true;
        }
        ComboLableGameWorld.ComboWord = LanguageManager.Instance.GetTextValue("Gameplay_Combo");
    }

    /// <summary>
    /// Applies one scale to game time, physics and audio together. The physics step and maximum
    /// frame delta shrink in proportion, e.g. scale 0.5 gives a 0.01 s fixed step and about a
    /// 0.0167 s maximum delta. Music pitch, when a music controller exists, and the sfx manager's
    /// audio pitch take the same value, so sound slows with the game.
    /// </summary>
    public static void SlowMotion(float scale)
    {
        Time.timeScale = scale;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        Time.maximumDeltaTime = 0.03333f * Time.timeScale;  // Sets to 1/30th of a second (30 frame per second)

        if (!object.ReferenceEquals(MusicControllerScript.instance, null))
        {
            MusicControllerScript.instance.levelMusic.pitch = scale;
        }
        sfxManager.SetPitchToAllAudio(scale);
    }

    /// <summary>
    /// The spawn helpers share one pattern: take an effect from QuickPool by name, stop if the pool
    /// returns nothing, then call InitEffect on its ReturnParticleSysToPool component.
    /// </summary>
    public static void RocketHitExplosion(Vector3 position)
    {
        particleObj = null;

        particleObj = QuickPool.ObjectsPool.Spawn("RocketGroundHitEffect", position, Quaternion.identity);

        if (object.ReferenceEquals(particleObj, null))
        {
            return;
        }

        particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();

        // Because of the early return above, this sound plays only when the effect spawned.
        sfxManager.PlayRocketHitAudio();
    }

    public static void CannonEffect(Vector3 position, bool isEnemy)
    {
        particleObj = null;

        particleObj = QuickPool.ObjectsPool.Spawn("CannonShotEffect", position, Quaternion.identity);

        if (object.ReferenceEquals(particleObj, null))
        {
            return;
        }

        // Enemy shots are turned 180 degrees about Y so the effect faces the other way.
        if (isEnemy)
        {
            particleObj.transform.eulerAngles = new Vector3(0, 180, 0);
        }

        particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
    }

    /// <summary>
    /// The hit sound plays first, so it is heard even when the pool gives no effect. A
    /// self-destruct takes precedence over isEnemy and spawns at the exact position, while an enemy
    /// torpedo's explosion is moved one unit left.
    /// </summary>
    public static void TorpedoHitExplosion(Vector3 position, bool isEnemy = false, bool selfDestroy = false)
    {
        sfxManager.PlayTorpedoHitAudio();

        particleObj = null;

        if (selfDestroy)
        {
            particleObj = QuickPool.ObjectsPool.Spawn("TorpedoExposion", position, Quaternion.identity);
        }
        else if (isEnemy)
        {
            particleObj = QuickPool.ObjectsPool.Spawn("TorpedoExposion", position - Vector3.right, Quaternion.identity);
        }
        else
        {
            particleObj = QuickPool.ObjectsPool.Spawn("TorpedoExposion", position, Quaternion.identity);
        }

        if (object.ReferenceEquals(particleObj, null))
        {
            return;
        }

        particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
    }

    public static void CannonHitExplosion(Vector3 position)
    {
        particleObj = null;

        particleObj = QuickPool.ObjectsPool.Spawn("CannonHit", position, Quaternion.identity);

        // Unlike the torpedo, the sound here depends on a successful spawn.
        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
            sfxManager.PlayCannonHitAudio();
        }
    }

    public static void SniperHitExplosion(Vector3 position)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("SniperHit", position, Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
            sfxManager.PlaySniperHitAudio();
        }
    }

    public static void HarpoonHitExplosion(Vector3 position)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("HarpoonHit", position, Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
            sfxManager.PlayHarpoonHitAudio();
        }
    }

    /// <summary>
    /// Cycles through a fixed set of scene particle objects instead of the pool. The index advances
    /// before use, so from the initial 0 the first strike uses slot 1; with three slots the order
    /// is 1, 2, 0, 1. The slot is switched off, moved and switched on again, so it re-enables at
    /// the new spot even if it was still active.
    /// </summary>
    public void ThunderHit(Vector3 position)
    {
        currentThunderIdx++;
        if (currentThunderIdx == ThunderStrikeParticles.Length)
            currentThunderIdx = 0;

        ThunderStrikeParticles[currentThunderIdx].SetActive(false);
        ThunderStrikeParticles[currentThunderIdx].transform.position = position;
        ThunderStrikeParticles[currentThunderIdx].SetActive(true);
        sfxManager.PlayThunderstrikeHitAudio(currentThunderIdx);
    }

    public static void HitExplosion(Vector3 position)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("HitEffect", position, Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
        }
    }

    public static void HitExplosionBig(Vector3 position)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("RocketHitEffect", position, Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
        }

        // This sound plays whether or not the pooled effect spawned.
        sfxManager.PlayRocketHitAudio();

    }

    public static void BulletHitEffect(Vector3 position)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("BulletHitEffect", position, Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
        }
    }

    public static void BossBarrelHitEffect(Vector3 position)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("BarrelBoom", position, Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
        }

        // The splash sound plays even if the barrel effect failed to spawn.
        sfxManager.PlayRandomWaterSplash();
    }

    /// <summary>
    /// With a parent, the effect takes the parent's rotation and is reparented under it so it
    /// follows it; without one it spawns unrotated and its parent is set to null.
    /// </summary>
    public static void EnemyShotEffect(Vector3 position, Transform parent = null)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("EnemyShotEffect", position, parent != null ? parent.rotation : Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
            particleObj.transform.parent = parent;
        }
    }

    public static void BarellExplosion(Vector3 position)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("BarellExplosion", position, Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
        }
    }

    /// <summary>
    /// parent is dereferenced for position and rotation, so it must not be null; the effect is not
    /// parented to it.
    /// </summary>
    public static void RifleShot(Transform parent)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("SniperShotEffect", parent.position, parent.rotation);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
        }
    }

    public static void CrashHit(Vector3 position)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("CrashEffect", position, Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
        }
    }

    public static void TouchCircle(Vector3 position)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("TouchCircle", position, Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
        }
    }

    /// <summary>
    /// Starts bullet time: the HUD is hidden and its controls disabled, the camera tracks the
    /// object and scales to cameraSize, and the time scale is halved. Unless this is a boss
    /// fatality, a missed-enemy check runs after one second. Invoke counts scaled time, so at half
    /// speed that is about two real seconds.
    /// </summary>
    public void EnableBulletTimeCamera(Transform trackingObject, float cameraSize = 1.0f, bool isBossFatality = false)
    {

        if (is43Screen)
        {
            cameraSize *= 1.3f;
        }

        playerScript.GameHud.DeactivateControls();
        playerScript.GameHud.Hide();
        cameraFollowScript.EnableBulletTime(trackingObject);
        cameraFollowScript.ScaleCamera(cameraSize, 1.0f);
        SlowMotion(0.5f);

        isBulletTimeActive = true;
        // Clearing the flag re-arms the missed-enemy check for this bullet time.
        disableBulletTimeInvoked = false;

        if(!isBossFatality)
        {
            Invoke("DisableBulletTimeIfMissedEnemy", 1.0f);
        }
    }

    /// <summary>
    /// Ends bullet time once; the flag check turns a second call into a no-op. Setting
    /// disableBulletTimeInvoked makes the pending missed-enemy check do nothing. Unless a boss
    /// fatality follows, the level-end camera is enabled one second later.
    /// </summary>
    public void DisableBulletTimeCamera(bool beforeBossFatality = false, float cameraSize = 2.5f)
    {
        if(isBulletTimeActive)
        {
            if (is43Screen)
            {
                cameraSize *= 1.3f;
            }

            disableBulletTimeInvoked = true;
            isBulletTimeActive = false;
            cameraFollowScript.DisableBulletTime(beforeBossFatality);
            cameraFollowScript.ScaleCamera(cameraSize, 1.0f);
            if (!beforeBossFatality)
            {
                Invoke("EnableLvlEndCamera", 1.0f);
            }
        }
    }

    /// <summary>
    /// Runs from Invoke after EnableBulletTimeCamera. If bullet time is still on and no other path
    /// ended it, the shot counts as a miss: the camera zooms out to 3.2 (4.16 on 4:3), and the HUD
    /// controls and display come back.
    /// </summary>
    public void DisableBulletTimeIfMissedEnemy()
    {
        if(isBulletTimeActive && !disableBulletTimeInvoked)
        {
            float cameraSize = 3.2f;
            if (is43Screen)
            {
                cameraSize *= 1.3f;
            }

            cameraFollowScript.DisableBulletTime(true);
            cameraFollowScript.ScaleCamera(cameraSize, 1.0f);
            playerScript.GameHud.ActivateControls();
            playerScript.GameHud.Show(false);
            isBulletTimeActive = false;
        }
    }

    public void EnableLvlEndCamera()
    {
        cameraFollowScript.EnableLevelEndCamera();
    }

    /// <summary>
    /// When the camera is already zoomed out more than 0.1 past its original size, ScaleCamera gets
    /// 1.7 as its second argument instead of 1.0.
    /// </summary>
    public void EnableDeathCamera()
    {
        float cameraSize = 2.5f;
        if (is43Screen)
        {
            cameraSize *= 1.3f;
        }

        if(Camera.main.orthographicSize > cameraFollowScript.originalSize + 0.1f)
        {
            cameraFollowScript.ScaleCamera(cameraSize, 1.7f);
        }
        else
        {
            cameraFollowScript.ScaleCamera(cameraSize, 1.0f);
        }
        cameraFollowScript.EnableDeathCamera();
    }

    public void DisableDeathCamera()
    {
        cameraFollowScript.ReturnToStartScale(0.5f);
        cameraFollowScript.DisableDeathCamera();
    }

    /// <summary>
    /// Retargets the camera mid bullet time and ends it 0.6 s later with size 2.5; the flag keeps
    /// the missed-enemy check from also firing.
    /// </summary>
    public void ChangeBulletTimeTrackingObj(Transform trackingObject)
    {
        if(isBulletTimeActive)
        {
            cameraFollowScript.EnableBulletTime(trackingObject);
            Invoke("DisableBilletTimeCameraAfterTrackingChange", 0.6f);
            disableBulletTimeInvoked = true;
        }
    }

    void DisableBilletTimeCameraAfterTrackingChange()
    {
        DisableBulletTimeCamera(false, 2.5f);
    }

    /// <summary>
    /// tutorialIdx is read by its last digit. Digits other than 7 start slowing time, and 9 stops
    /// the slowdown at 0.15 instead of zero; digits 6 to 9 hand off to the HUD consumable tutorial.
    /// Digits 0 to 5 slow time to a full stop and spawn a connect hand. E.g. 1009 slows to 0.15 and
    /// shows consumable tutorial 1009, while 1007 shows it without slowing.
    /// </summary>
    public void ShowTutorial(int tutorialIdx, Vector3 enemyPos)
    {
        if (tutorialIdx % 10 != 7)
        {
            SlowTimeScale(1.0f, tutorialIdx % 10 == 9);
        }

        if (tutorialIdx % 10 >= 6)
        {
            gameHud.ShowConsumableTutorial((short)tutorialIdx);
            return;
        }

        SlowTimeScale(1.0f);
        Vector3 connectHandSpawn = Vector3.zero;
        Vector3 connectHandTarget = Vector3.zero;

        // Values of 1000 or more are reduced modulo 1000, so 1000 runs the same cap-slot case as
        // 0.
        if (tutorialIdx >= 1000)
        {
            tutorialIdx %= 1000;
        }
        // Only index 0 sets positions: the hand starts at the cap slot and moves toward a point
        // two units left and one down. Other indices spawn it at the origin with the origin as its
        // target.
        if (tutorialIdx == 0)
        {
            connectHandSpawn = playerScript.CapSlot.transform.position;
            connectHandTarget = connectHandSpawn + new Vector3(-2, -1, 0);
            playerScript.EnableCannon();
        }

        GameObject connectTutorialHand = QuickPool.ObjectsPool.Spawn("ConnectTutorialHand", connectHandSpawn,
            Quaternion.identity);
        if (connectTutorialHand != null)
        {
            handScript = connectTutorialHand.GetComponent<ConnectTutorialHand>();
            handScript.SetHandAnimation(connectHandTarget);
        }
    }

    public void SetMultiConnectTutorial(int tutorialIdx, List<EnemyScript> enemies)
    {
    }

    public void HideConnectTutorialHand()
    {
        if (!object.ReferenceEquals(handScript, null))
        {
            handScript.TutorialFinished();
        }

    }

    /// <summary>
    /// The hand is parented to the enemy and placed one unit above it at double scale, so it moves
    /// with the enemy.
    /// </summary>
    public void ShowTeslaTutorialHand(Transform enemyTransform)
    {
        GameObject tutorialHand = QuickPool.ObjectsPool.Spawn("TeslaTutorialHand", Vector3.zero, Quaternion.identity);
        if (!object.ReferenceEquals(tutorialHand, null))
        {
            tutorialHand.transform.parent = enemyTransform;
            tutorialHand.transform.localPosition = new Vector2(0, 1.0f);
            tutorialHand.transform.localScale = new Vector2(2.0f, 2.0f);
            teslaHandScript = tutorialHand.GetComponent<TeslaTutorialHint>();
            if (!object.ReferenceEquals(teslaHandScript, null))
            {
                teslaHandScript.ShowHandAnimation(new Vector3(4, -1, 0));
            }
        }
    }

    /// <summary>
    /// Hiding the hand also ramps the time scale back to 1 at the default rate.
    /// </summary>
    public void HideTeslaTutorialHand()
    {
        if (!object.ReferenceEquals(teslaHandScript, null))
        {
            teslaHandScript.HideHandAnimation();
        }
        RestoreTimeScale();
    }

    public static void PlayWaterSplashEffect(Vector3 position)
    {
        particleObj = null;
        particleObj = QuickPool.ObjectsPool.Spawn("WaterSplash", position, Quaternion.identity);

        if (particleObj != null)
        {
            particleObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
        }

        // The splash sound plays even when no splash effect spawned.
        sfxManager.PlayRandomWaterSplash();
    }

    /// <summary>
    /// Shows the preview half a second later. The name is kept in a field, so a second call within
    /// that delay makes both scheduled shows use the newer name.
    /// </summary>
    public void ShowEnemyPreview(string enemyName)
    {
        enemyPreviewName = enemyName;
        Invoke("RealShowEnemyPreview", 0.5f);
    }

    void RealShowEnemyPreview()
    {
        escHandler.enemyPreview.Show(enemyPreviewName, false);
    }

    /// <summary>
    /// Returns true only when a start dialog existed and was shown.
    /// </summary>
    public bool ShowStartLvlDialogIfExists()
    {
        if (escHandler.dialogsMenu.HaveStartDialog())
        {
            escHandler.dialogsMenu.ShowStartDialog();
            return true;
        }
        return false;
    }

    public ParallaxScroll GetParralaxScript()
    {
        return parallaxScroll;
    }

    public CameraFollow GetCameraFollowScript()
    {
        return cameraFollowScript;
    }

    /// <summary>
    /// Ramps the time scale from near 0 up to 1 over about 1/restoreRate unscaled seconds. Both
    /// coroutines are stopped by name before starting, so only one ramp drives the time scale. The
    /// slow timer is set to -1 so a leftover SlowTime loop would exit.
    /// </summary>
    public void RestoreTimeScale(float restoreRate = 1.0f)
    {
        timeScaleRestoreTimer = 1;
        timeScaleChangingRate = restoreRate;
        slowTimeScaleTimer = -1;
        StopCoroutine("RestoreTime");
        StopCoroutine("SlowTime");
        StartCoroutine("RestoreTime");
    }

    /// <summary>
    /// Ramps the time scale down from its current value toward 0 over currentScale/slowingRate
    /// unscaled seconds, e.g. about one second from 1.0 at rate 1; with notFullStop the ramp halts
    /// at 0.15.
    /// </summary>
    public void SlowTimeScale(float slowingRate = 1.0f, bool notFullStop = false)
    {
        slowTimeNotFullStop = notFullStop;
        timeScaleChangingRate = slowingRate;
        slowTimeScaleTimer = Time.timeScale;
        timeScaleRestoreTimer = -1;
        StopCoroutine("RestoreTime");
        StopCoroutine("SlowTime");
        StartCoroutine("SlowTime");
    }

    /// <summary>
    /// Halts the slowing ramp and leaves the time scale at whatever value it had reached.
    /// </summary>
    public void StopTimeSlowing()
    {
        slowTimeScaleTimer = -1;
        StopCoroutine("SlowTime");
    }

    /// <summary>
    /// The timer counts down from 1 and the scale is 1 - timer, so at 60 fps with rate 1 each step
    /// adds about 0.0167; clamping at 0 makes the last step land exactly on scale 1.
    /// </summary>
    protected IEnumerator RestoreTime()
    {
        while (timeScaleRestoreTimer > 0)
        {
            timeScaleRestoreTimer -= Time.unscaledDeltaTime * timeScaleChangingRate;
            if (timeScaleRestoreTimer < 0)
            {
                timeScaleRestoreTimer = 0;
            }

            SlowMotion(1 - timeScaleRestoreTimer);
            yield return waitTime;
        }
    }

    /// <summary>
    /// Here the timer is the scale itself. In not-full-stop mode, once the timer falls to 0.15 or
    /// below, the scale is fixed at 0.15 and the loop ends, leaving time running slowly. Otherwise
    /// the timer is clamped at 0, which freezes the game.
    /// </summary>
    protected IEnumerator SlowTime()
    {
        while (slowTimeScaleTimer > 0)
        {
            slowTimeScaleTimer -= Time.unscaledDeltaTime * timeScaleChangingRate;
            if (slowTimeNotFullStop)
            {
                if (slowTimeScaleTimer <= 0.15f)
                {
                    SlowMotion(0.15f);
                    slowTimeNotFullStop = false;
                    break;
                }
            }

            if (slowTimeScaleTimer < 0)
            {
                slowTimeScaleTimer = 0;
            }

            SlowMotion(slowTimeScaleTimer);
            yield return waitTime;
        }
    }
}
