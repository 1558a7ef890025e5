/*
 * Plays the game's sound effects through AudioSource references assigned in the Unity inspector,
 * with one public method per effect so callers only need this instance. Single-sound methods call
 * Stop and Play on a fixed source, and several draw a random source from an array so repeated
 * effects vary. PlayDeathFromShotAudio routes an enemy name by its prefix to a matching
 * death-sound pool and, for some prefixes, advances mission progress. State shared across calls
 * lives on the sources themselves: SetPitchToAllAudio leaves a pitch on the gameplay sources, and
 * the rocket and lightning-gun methods overwrite pitch and volume on each play.
 * HandelAudioSettings, run from Start, reads the saved sound mode and mutes or unmutes the global
 * listener.
 */
using UnityEngine;
using System;
using SecPlayerPrefs;
using SPStudios.Tools;

/// <summary>
/// Every field is an AudioSource or an array of them set in the scene, and methods use their
/// sources directly unless they test them first, as the cannon, sniper, harpoon and lightning-gun
/// methods do, so each source a caller reaches must be assigned.
/// </summary>
public class SfxManager : MonoSingleton<SfxManager>
{
    [SerializeField]
    AudioSource LittleShipShotAudio;

    [SerializeField]
    AudioSource OctopusShotAudio;

    [SerializeField]
    AudioSource CrowShotAudio;

    [SerializeField]
    AudioSource EnemyTorpedoShotAudio;

    [SerializeField]
    AudioSource EnemyAirshipShotAudio;

    [SerializeField]
    AudioSource EnemyMachineGunShotAudio;

    [SerializeField]
    AudioSource GullShotAudio;

    [SerializeField]
    AudioSource LobsterShotAudio;

    [SerializeField]
    AudioSource SteamerShotAudio;
    [SerializeField]
    AudioSource bossBarrelAttack;

    /// <summary>
    /// This and the following DeathFromShot arrays are pools of variants; the matching private
    /// die-from-shot helper picks one at random per death, and an empty pool plays nothing.
    /// </summary>
    [SerializeField]
    AudioSource[] LittleShipDeathFromShotAudio;

    [SerializeField]
    AudioSource[] SharkDeathFromShotAudio;

    [SerializeField]
    AudioSource[] OctopusDeathFromShotAudio;

    [SerializeField]
    AudioSource[] DynamicDeathFromShotAudio;

    [SerializeField]
    AudioSource[] CrowDeathFromShotAudio;

    [SerializeField]
    AudioSource[] AirshipDeathFromShotAudio;

    [SerializeField]
    AudioSource[] GullDeathFromShotAudio;

    [SerializeField]
    AudioSource[] LobsterDeathFromShotAudio;

    /// <summary>
    /// Played for enemy names starting with "BarrelThrower".
    /// </summary>
    [SerializeField]
    AudioSource[] SteamerDeathFromShotAudio;

    /// <summary>
    /// Played for enemy names starting with "Bomb".
    /// </summary>
    [SerializeField]
    AudioSource[] MineDeathFromShotAudio;

    [SerializeField]
    AudioSource[] MarlinDeathFromShotAudio;

    [SerializeField]
    AudioSource[] CthulhuDeathFromShotAudio;

    [SerializeField]
    AudioSource BossDeathAudio;

    /// <summary>
    /// Indexed directly by the weapon index given to PlayShipShotAudio, so it needs an entry for
    /// every index a caller passes; index 1 takes the path that never restarts a playing shot.
    /// </summary>
    [SerializeField]
    AudioSource[] ShipShotAudioSources;

    [SerializeField]
    AudioSource PiratesDeathAudio;

    [SerializeField]
    AudioSource PiratesRessurectAudio;

    /// <summary>
    /// Picked at random on each hit by PlayShipBulletHit; it must hold at least one source because
    /// that method has no length guard.
    /// </summary>
    [SerializeField]
    AudioSource[] ShipBulletHitAudio;

    /// <summary>
    /// Picked at random on each hit by PlayBossBulletHit; it must hold at least one source.
    /// </summary>
    [SerializeField]
    AudioSource[] BossBulletHitAudio;
    /// <summary>
    /// Indexed by the idx passed to PlayBossAppear, so its length bounds the indices callers may
    /// use.
    /// </summary>
    [SerializeField] AudioSource[] BossAppearAudio;

    [SerializeField]
    AudioSource waterSplashAudio;

    [SerializeField]
    AudioSource waterSplashAudio2;

    [SerializeField]
    AudioSource rocketHitAudio;

    [SerializeField]
    AudioSource torpedoHitAudio;

    [SerializeField]
    AudioSource barrelHitAudio;

    [SerializeField]
    AudioSource cannonHitAudio;

    [SerializeField]
    AudioSource sniperHitAudio;

    [SerializeField]
    AudioSource harpoonHitAudio;

    // Lightning gun sources

    [SerializeField]
    AudioSource lightningGunOpen;

    /// <summary>
    /// Started together with lightningGunOpen by LightningGunLoop and stopped only by
    /// LightningGunClose.
    /// </summary>
    [SerializeField]
    AudioSource lightningGunLoop;

    [SerializeField]
    AudioSource lightningGunClose;

    /// <summary>
    /// Indexed by the caller's index in PlayThunderstrikeHitAudio rather than picked at random.
    /// </summary>
    [SerializeField]
    AudioSource[] ThunderStrikeAudioSources;

    [SerializeField]
    AudioSource enemyDieFromCrash;

    [SerializeField]
    AudioSource enemyDieFromTesla;

    [SerializeField]
    AudioSource shipyardInOutAudio;

    [SerializeField]
    AudioSource weaponSelectAudio;

    [SerializeField]
    AudioSource aimAudio;

    [SerializeField]
    AudioSource wrongAimAudio;

    [SerializeField]
    AudioSource winAudio;

    [SerializeField]
    AudioSource buttonClickAudio;

    [SerializeField]
    AudioSource windowOpenAudio;

    [SerializeField]
    AudioSource windowCloseAudio;

    [SerializeField]
    AudioSource rewardAudio;

    [SerializeField]
    AudioSource lvlUpAudio;

    [SerializeField]
    AudioSource chestOpenAudio;

    [SerializeField]
    AudioSource purchasedPiastre;

    [SerializeField]
    AudioSource purchasedRuby;

    [SerializeField]
    AudioSource purchasedReal;

    [SerializeField]
    AudioSource harborItemSelectedAudio;

    [SerializeField]
    AudioSource bottleCrackAudio;

    /// <summary>
    /// Random pool for coin pickups; PlayPiastrePickupSound checks its length, so an empty array is
    /// silent.
    /// </summary>
    [SerializeField]
    AudioSource[] piastrePickupAudio;

    [SerializeField]
    AudioSource shieldOnAudio;

    [SerializeField]
    AudioSource shieldOffAudio;

    /// <summary>
    /// Public, unlike the other sources; PlayRandomShout picks one at random and needs at least one
    /// entry.
    /// </summary>
    public AudioSource[] piratShouts;
    [SerializeField]
    AudioSource[] waterSplashes;

    [SerializeField]
    AudioSource[] winShouts;

    [SerializeField]
    AudioSource piratShipStart;

    [SerializeField] AudioSource itemInstallSound;
    [SerializeField] AudioSource sellItemSound;
    [SerializeField] AudioSource upgradeItemSound;
    /// <summary>
    /// Started and stopped explicitly through SetCounterSoundPlaying instead of being fired once.
    /// </summary>
    [SerializeField] AudioSource counterSound;

    [SerializeField] AudioSource rulleteTickSound;
    [SerializeField] AudioSource announceCatsAppearSound;
    [SerializeField] AudioSource announceNamesAppearSound;
    [SerializeField] AudioSource vsSound;
    [SerializeField] AudioSource announceEndSound;
    [SerializeField] AudioSource maxStretchSound;
    [SerializeField] AudioSource mapItemUnlockedSound;
    [SerializeField] AudioSource starBreakSound;
    [SerializeField] AudioSource starAppearSound;
    [SerializeField] AudioSource starAddToCounterSound;
    [SerializeField] AudioSource lootBoxPresentationSound;
    [SerializeField] AudioSource lootBoxOpenSound;
    [SerializeField] AudioSource itemDismantleSound;
    [SerializeField] AudioSource breedSound;
    [SerializeField] AudioSource doubleRewardFinishClick;

    /// <summary>
    /// Applies the saved sound mode once when the component starts; a later change to the saved
    /// value needs another call to HandelAudioSettings.
    /// </summary>
    private void Start()
    {
        HandelAudioSettings();
    }

    /// <summary>
    /// Reads the saved mode under "current_sfx_music_mode" and maps it to the global AudioListener
    /// volume: a value of 2 gives 0, silencing every sound in the scene, and any other value, or no
    /// saved value, gives 1. It assigns the volume rather than toggling it, so calling it
    /// repeatedly is harmless.
    /// </summary>
    public void HandelAudioSettings()
    {
        var currentSoundMusicValue = 0;
        // Checked first so that with no saved mode the default 0 stands and the game plays at full
        // volume.
        if (SecurePlayerPrefs.HasKey("current_sfx_music_mode"))
        {
            currentSoundMusicValue = SecurePlayerPrefs.GetInt("current_sfx_music_mode");
        }

        if (currentSoundMusicValue == 2)
        {
            AudioListener.volume = 0;
        }
        else
        {
            AudioListener.volume = 1;
        }
    }

    /// <summary>
    /// Play is called whether or not the source is busy, so a second call while the shot is still
    /// sounding starts it over; the enemy shot methods below follow the same shape.
    /// </summary>
    public void PlayLittleShipShot()
    {
        if (!LittleShipShotAudio.isPlaying)
        {
            LittleShipShotAudio.Stop();
        }
        LittleShipShotAudio.Play();
    }

    public void PlayOctopusShot()
    {
        if (!OctopusShotAudio.isPlaying)
        {
            OctopusShotAudio.Stop();

        }
        OctopusShotAudio.Play();
    }

    /// <summary>
    /// A crow shot that is still sounding is stopped before it is played again, so rapid shots cut
    /// each other off instead of layering.
    /// </summary>
    public void PlayCrowShot()
    {
        if (CrowShotAudio.isPlaying)
        {
            CrowShotAudio.Stop();
        }
        CrowShotAudio.Play();
    }

    public void PlayTorpedoShot()
    {
        if (!EnemyTorpedoShotAudio.isPlaying)
        {
            EnemyTorpedoShotAudio.Stop();

        }
        EnemyTorpedoShotAudio.Play();
    }

    public void PlayAirshipShot()
    {
        if (!EnemyAirshipShotAudio.isPlaying)
        {
            EnemyAirshipShotAudio.Stop();

        }
        EnemyAirshipShotAudio.Play();
    }

    public void PlayGullShot()
    {
        if (!GullShotAudio.isPlaying)
        {
            GullShotAudio.Stop();

        }
        GullShotAudio.Play();
    }

    public void PlayLobsterShot()
    {
        if (!LobsterShotAudio.isPlaying)
        {
            LobsterShotAudio.Stop();

        }
        LobsterShotAudio.Play();
    }

    public void PlaySteamerShot()
    {
        if (!SteamerShotAudio.isPlaying)
        {
            SteamerShotAudio.Stop();

        }
        SteamerShotAudio.Play();
    }

    public void PlayMachineGunShot()
    {
        if (!EnemyMachineGunShotAudio.isPlaying)
        {
            EnemyMachineGunShotAudio.Stop();

        }
        EnemyMachineGunShotAudio.Play();
    }

    /// <summary>
    /// Chooses the death sound by the prefix of the enemy's name, testing prefixes in the order
    /// written and taking the first match; a name matching none plays nothing and counts nothing.
    /// For example "Octopus_02" plays a random octopus variant and adds 1 to mission 5. A null name
    /// throws on the first StartsWith call.
    /// </summary>
    public void PlayDeathFromShotAudio(string enemyName)
    {
        // StartsWith without a comparison argument is case-sensitive, so "littleShip" or "octopus"
        // match no branch.
        if (enemyName.StartsWith("LittleShip"))
        {
            PlayLittleShipDieFromShot();
            // Only the LittleShip, Octopus, DynamicEnemy, Crow, Airship and Shark branches report
            // progress, each with its own fixed mission id and an increment of 1.
            MissionsControllerScript.IncrementMissionProgressIfActive(3, 1);
        }

        else if (enemyName.StartsWith("Octopus"))
        {
            PlayOctopusDieFromShot();
            MissionsControllerScript.IncrementMissionProgressIfActive(5, 1);
        }

        else if (enemyName.StartsWith("DynamicEnemy"))
        {
            PlayDynamicDieFromShot();
            MissionsControllerScript.IncrementMissionProgressIfActive(7, 1);
        }

        else if (enemyName.StartsWith("Crow"))
        {
            PlayCrowDieFromShot();
            MissionsControllerScript.IncrementMissionProgressIfActive(2, 1);
        }

        else if (enemyName.StartsWith("Airship"))
        {
            PlayAirshipDieFromShot();
            MissionsControllerScript.IncrementMissionProgressIfActive(4, 1);
        }

        else if (enemyName.StartsWith("Shark"))
        {
            PlaySharkDieFromShot();
            MissionsControllerScript.IncrementMissionProgressIfActive(6, 1);
        }

        else if (enemyName.StartsWith("Bomb"))
        {
            // Bomb names draw from the mine pool, as no bomb-named pool exists.
            PlayBombDieFromShot();
        }

        else if (enemyName.StartsWith("Cthulhu"))
        {
            PlayCthulhuDieFromShot();
        }

        else if (enemyName.StartsWith("Gull"))
        {
            PlayGullDieFromShot();
        }

        else if (enemyName.StartsWith("Lobster"))
        {
            PlayLobsterDieFromShot();
        }

        else if (enemyName.StartsWith("Marlin"))
        {
            PlayMarlinDieFromShot();
        }

        else if (enemyName.StartsWith("BarrelThrower"))
        {
            // BarrelThrower names draw from the steamer pool.
            PlayBarrelThrowerDieFromShot();
        }
    }

    /// <summary>
    /// Used for deaths by crash, which are not routed by enemy name and report no mission progress.
    /// </summary>
    public void PlayDeathFromCrashAudio()
    {
        if (!enemyDieFromCrash.isPlaying)
        {
            enemyDieFromCrash.Stop();
        }
        enemyDieFromCrash.Play();
    }

    /// <summary>
    /// Used for deaths by tesla, again without name routing or mission progress.
    /// </summary>
    public void PlayDeathFromTeslaAudio()
    {
        if (!enemyDieFromTesla.isPlaying)
        {
            enemyDieFromTesla.Stop();
        }
        enemyDieFromTesla.Play();
    }

    /// <summary>
    /// Restarts the shot for every weapon except index 1, which plays only when its source is idle.
    /// For example, two quick calls with index 0 cut the first shot off and start it again, while
    /// two quick calls with index 1 leave the first playing and ignore the second. An index outside
    /// ShipShotAudioSources throws IndexOutOfRangeException.
    /// </summary>
    public void PlayShipShotAudio(int weaponIdx)
    {
        if (weaponIdx == 1) // not overlapping
        {
            if (!ShipShotAudioSources[weaponIdx].isPlaying)
            {
                ShipShotAudioSources[weaponIdx].Play();
            }
            return;
        }

        if (ShipShotAudioSources[weaponIdx].isPlaying)
        {
            ShipShotAudioSources[weaponIdx].Stop();
        }

        ShipShotAudioSources[weaponIdx].Play();
    }

    /// <summary>
    /// Range with int bounds excludes 100, giving 0 to 99, of which 50 are even and 50 odd, so each
    /// splash source is chosen half the time. Neither source is stopped first, so a busy source
    /// restarts.
    /// </summary>
    public void PlayWaterSplashEffect()
    {
        //randomly picks between the two water splash effects
        if (UnityEngine.Random.Range(0, 100) % 2 == 0)
        {
            waterSplashAudio.Play();
        }
        else
        {
            waterSplashAudio2.Play();
        }
    }

    public void PlayRocketHitAudio()
    {
        if (rocketHitAudio.isPlaying)
        {
            rocketHitAudio.Stop();
        }

        // Each hit varies around full volume and around the time scale, the pitch that slow motion
        // gives every sound, so the variations do not add up from hit to hit.
        rocketHitAudio.volume = UnityEngine.Random.Range(0.9f, 1f);
        // With a time scale of 0.5 the pitch lands between 0.3 and 0.7, and at normal speed 1
        // between 0.8 and 1.2. Because it is set on each play, any pitch from SetPitchToAllAudio
        // lasts only until the next rocket hit.
        rocketHitAudio.pitch = Time.timeScale + UnityEngine.Random.Range(-0.2f, 0.2f);
        rocketHitAudio.Play();
    }

    public void PlayTorpedoHitAudio()
    {
        if (torpedoHitAudio.isPlaying)
        {
            torpedoHitAudio.Stop();
        }
        torpedoHitAudio.Play();
    }

    public void PlayCannonHitAudio()
    {
        // Returns without sound when the field holds no reference, so scenes without this source
        // can still call the method; the sniper and harpoon methods below use the same early
        // return.
        if (object.ReferenceEquals(cannonHitAudio, null)) return;

        if (cannonHitAudio.isPlaying)
        {
            cannonHitAudio.Stop();
        }

        cannonHitAudio.Play();
    }

    public void PlaySniperHitAudio()
    {
        if (object.ReferenceEquals(sniperHitAudio, null)) return;

        if (sniperHitAudio.isPlaying)
        {
            sniperHitAudio.Stop();
        }

        sniperHitAudio.Play();
    }

    public void PlayHarpoonHitAudio()
    {
        if (object.ReferenceEquals(harpoonHitAudio, null)) return;

        if (harpoonHitAudio.isPlaying)
        {
            harpoonHitAudio.Stop();
        }

        harpoonHitAudio.Play();
    }

    public void PlayBarrelHitAudio()
    {
        if (barrelHitAudio.isPlaying)
        {
            barrelHitAudio.Stop();
        }
        barrelHitAudio.Play();
    }

    /// <summary>
    /// Starts the opening burst and the loop in the same call, the opening with random pitch and
    /// volume from 0.8 to 1 and the loop with the narrower 0.95 to 1. Nothing plays unless both
    /// sources are assigned, and the loop keeps sounding until LightningGunClose stops it or its
    /// clip ends.
    /// </summary>
    public void LightningGunLoop()
    {
        if (lightningGunOpen != null && lightningGunLoop != null)
        {
            lightningGunOpen.pitch = UnityEngine.Random.Range(0.8f, 1f);
            lightningGunOpen.volume = UnityEngine.Random.Range(0.8f, 1f);

            lightningGunOpen.Play();

            lightningGunLoop.pitch = UnityEngine.Random.Range(0.95f, 1f);
            lightningGunLoop.volume = UnityEngine.Random.Range(0.95f, 1f);
            lightningGunLoop.Play();
        }
    }

    /// <summary>
    /// Stops the loop first so the closing sound is heard on its own, then plays it with random
    /// pitch and volume from 0.8 to 1; nothing happens when the closing source is unassigned.
    /// </summary>
    public void LightningGunClose()
    {
        if (lightningGunClose != null)
        {
            if (lightningGunLoop.isPlaying)
            {
                lightningGunLoop.Stop();
            }

            lightningGunClose.pitch = UnityEngine.Random.Range(0.8f, 1f);
            lightningGunClose.volume = UnityEngine.Random.Range(0.8f, 1f);

            lightningGunClose.Play();
        }
    }

    /// <summary>
    /// The caller chooses which thunder variant sounds, and the index must lie within
    /// ThunderStrikeAudioSources; a strike still sounding on that source is cut off and restarted.
    /// </summary>
    public void PlayThunderstrikeHitAudio(int index)
    {
        if (ThunderStrikeAudioSources[index].isPlaying)
        {
            ThunderStrikeAudioSources[index].Stop();
        }
        ThunderStrikeAudioSources[index].Play();
    }


    /// <summary>
    /// Weapon select, shipyard, aim and wrong-aim sounds each restart from the beginning on a
    /// repeated call and are outside SetPitchToAllAudio, so they keep their own pitch.
    /// </summary>
    public void PlayWeaponSelectAudio()
    {
        if (weaponSelectAudio.isPlaying)
        {
            weaponSelectAudio.Stop();
        }
        weaponSelectAudio.Play();
    }


    public void PlayShipyardInOutAudio()
    {
        if (shipyardInOutAudio.isPlaying)
        {
            shipyardInOutAudio.Stop();
        }
        shipyardInOutAudio.Play();
    }

    public void PlayAimAudio()
    {
        if (aimAudio.isPlaying)
        {
            aimAudio.Stop();
        }
        aimAudio.Play();
    }

    public void PlayWrongAimAudio()
    {
        if (wrongAimAudio.isPlaying)
        {
            wrongAimAudio.Stop();
        }
        wrongAimAudio.Play();
    }

    /// <summary>
    /// Pushes one pitch onto the gameplay sources and every element of their arrays, so a single
    /// call changes how all later shots, deaths and hits sound until another call. Sources left
    /// out, such as the UI, purchase, announcement, counter, and cannon, sniper and harpoon hit
    /// sounds, keep their own pitch. A null element in any listed array stops the loop with an
    /// exception, leaving the remaining sources unchanged.
    /// </summary>
    public void SetPitchToAllAudio(float pitch)
    {
        LittleShipShotAudio.pitch = pitch;
        OctopusShotAudio.pitch = pitch;
        CrowShotAudio.pitch = pitch;
        EnemyTorpedoShotAudio.pitch = pitch;
        EnemyAirshipShotAudio.pitch = pitch;
        EnemyMachineGunShotAudio.pitch = pitch;
        GullShotAudio.pitch = pitch;
        LobsterShotAudio.pitch = pitch;
        SteamerShotAudio.pitch = pitch;
        bossBarrelAttack.pitch = pitch;

        PiratesDeathAudio.pitch = pitch;
        PiratesRessurectAudio.pitch = pitch;

        enemyDieFromCrash.pitch = pitch;
        BossDeathAudio.pitch = pitch;

        // One counter is reused for every loop below; each loop resets it to 0.
        int i = 0;
        for (i = 0; i < LittleShipDeathFromShotAudio.Length; i++)
        {
            LittleShipDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < SharkDeathFromShotAudio.Length; i++)
        {
            SharkDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < OctopusDeathFromShotAudio.Length; i++)
        {
            OctopusDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < DynamicDeathFromShotAudio.Length; i++)
        {
            DynamicDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < CrowDeathFromShotAudio.Length; i++)
        {
            CrowDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < AirshipDeathFromShotAudio.Length; i++)
        {
            AirshipDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < GullDeathFromShotAudio.Length; i++)
        {
            GullDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < MarlinDeathFromShotAudio.Length; i++)
        {
            MarlinDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < LobsterDeathFromShotAudio.Length; i++)
        {
            LobsterDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < CthulhuDeathFromShotAudio.Length; i++)
        {
            CthulhuDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < SteamerDeathFromShotAudio.Length; i++)
        {
            SteamerDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < MineDeathFromShotAudio.Length; i++)
        {
            MineDeathFromShotAudio[i].pitch = pitch;
        }
        for (i = 0; i < ShipShotAudioSources.Length; i++)
        {
            ShipShotAudioSources[i].pitch = pitch;
        }
        for (i = 0; i < ShipBulletHitAudio.Length; i++)
        {
            ShipBulletHitAudio[i].pitch = pitch;
        }
        for (i = 0; i < BossBulletHitAudio.Length; i++)
        {
            BossBulletHitAudio[i].pitch = pitch;
        }
        for (i = 0; i < BossAppearAudio.Length; i++)
        {
            BossAppearAudio[i].pitch = pitch;
        }
        waterSplashAudio.pitch = pitch;
        waterSplashAudio2.pitch = pitch;
        rocketHitAudio.pitch = pitch;
        torpedoHitAudio.pitch = pitch;
        barrelHitAudio.pitch = pitch;
        // LightningGunLoop, LightningGunClose and PlayRocketHitAudio overwrite pitch on their
        // sources at each play, so for those sources this value lasts only until then.
        lightningGunOpen.pitch = pitch;
        lightningGunLoop.pitch = pitch;
        lightningGunClose.pitch = pitch;
        shieldOnAudio.pitch = pitch;
        shieldOffAudio.pitch = pitch;
        piratShipStart.pitch = pitch;
        for (i = 0; i < piastrePickupAudio.Length; i++)
        {
            piastrePickupAudio[i].pitch = pitch;
        }
        for (i = 0; i < ThunderStrikeAudioSources.Length; i++)
        {
            ThunderStrikeAudioSources[i].pitch = pitch;
        }
        enemyDieFromTesla.pitch = pitch;
        for (i = 0; i < piratShouts.Length; i++)
        {
            piratShouts[i].pitch = pitch;
        }
        for (i = 0; i < winShouts.Length; i++)
        {
            winShouts[i].pitch = pitch;
        }
        for (i = 0; i < waterSplashes.Length; i++)
        {
            waterSplashes[i].pitch = pitch;
        }
    }

    /// <summary>
    /// Reuses the lightning gun's opening source for an enemy tesla effect, playing it at whatever
    /// pitch and volume were last assigned, which may be the random values left by
    /// LightningGunLoop.
    /// </summary>
    public void PlayEnemyTeslaSound()
    {
        if (!lightningGunOpen.isPlaying)
        {
            lightningGunOpen.Stop();
        }
        lightningGunOpen.Play();
    }

    /// <summary>
    /// Each click also triggers a device vibration after the sound starts.
    /// </summary>
    public void PlayButtonClick()
    {
        if (!buttonClickAudio.isPlaying)
        {
            buttonClickAudio.Stop();
        }
        buttonClickAudio.Play();
        Vibration.Vibrate(15);
    }

    /// <summary>
    /// Install, sell and upgrade sounds each use a single source and start over when called again
    /// while playing.
    /// </summary>
    public void PlayItemInstallSound()
    {
        if (!itemInstallSound.isPlaying)
        {
            itemInstallSound.Stop();
        }
        itemInstallSound.Play();
    }

    public void PlayItemSellSound()
    {
        if (!sellItemSound.isPlaying)
        {
            sellItemSound.Stop();
        }
        sellItemSound.Play();
    }

    public void PlayItemUpgradeSound()
    {
        if (!upgradeItemSound.isPlaying)
        {
            upgradeItemSound.Stop();
        }
        upgradeItemSound.Play();
    }

    /// <summary>
    /// Window open and close use separate sources, so closing one window right after opening
    /// another lets both sounds be heard.
    /// </summary>
    public void PlayWindowOpen()
    {
        if (!windowOpenAudio.isPlaying)
        {
            windowOpenAudio.Stop();
        }
        windowOpenAudio.Play();
    }

    public void PlayWindowClose()
    {
        if (!windowCloseAudio.isPlaying)
        {
            windowCloseAudio.Stop();
        }
        windowCloseAudio.Play();
    }

    /// <summary>
    /// Picks one variant at random from the little-ship pool; the length check keeps an empty pool
    /// from indexing element 0, and the other private die-from-shot helpers below follow the same
    /// shape.
    /// </summary>
    void PlayLittleShipDieFromShot()
    {
        if (LittleShipDeathFromShotAudio.Length > 0)
        {
            // Range with int bounds excludes the upper bound, so with three variants i is 0, 1 or
            // 2, each equally likely.
            int i = UnityEngine.Random.Range(0, LittleShipDeathFromShotAudio.Length);
            if (!LittleShipDeathFromShotAudio[i].isPlaying)
            {
                LittleShipDeathFromShotAudio[i].Stop();
            }
            LittleShipDeathFromShotAudio[i].Play();
        }
    }

    void PlaySharkDieFromShot()
    {
        if (SharkDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, SharkDeathFromShotAudio.Length);
            if (!SharkDeathFromShotAudio[i].isPlaying)
            {
                SharkDeathFromShotAudio[i].Stop();
            }
            SharkDeathFromShotAudio[i].Play();
        }
    }

    void PlayOctopusDieFromShot()
    {
        if (OctopusDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, OctopusDeathFromShotAudio.Length);
            if (!OctopusDeathFromShotAudio[i].isPlaying)
            {
                OctopusDeathFromShotAudio[i].Stop();
            }
            OctopusDeathFromShotAudio[i].Play();
        }
    }

    void PlayDynamicDieFromShot()
    {
        if (DynamicDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, DynamicDeathFromShotAudio.Length);
            if (!DynamicDeathFromShotAudio[i].isPlaying)
            {
                DynamicDeathFromShotAudio[i].Stop();
            }
            DynamicDeathFromShotAudio[i].Play();
        }
    }

    void PlayCrowDieFromShot()
    {
        if (CrowDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, CrowDeathFromShotAudio.Length);
            if (!CrowDeathFromShotAudio[i].isPlaying)
            {
                CrowDeathFromShotAudio[i].Stop();
            }
            CrowDeathFromShotAudio[i].Play();
        }
    }

    void PlayAirshipDieFromShot()
    {
        if (AirshipDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, AirshipDeathFromShotAudio.Length);
            if (!AirshipDeathFromShotAudio[i].isPlaying)
            {
                AirshipDeathFromShotAudio[i].Stop();
            }
            AirshipDeathFromShotAudio[i].Play();
        }
    }

    /// <summary>
    /// Reached for "Bomb" names and draws from the mine pool.
    /// </summary>
    void PlayBombDieFromShot()
    {
        if (MineDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, MineDeathFromShotAudio.Length);
            if (!MineDeathFromShotAudio[i].isPlaying)
            {
                MineDeathFromShotAudio[i].Stop();
            }
            MineDeathFromShotAudio[i].Play();
        }
    }

    void PlayGullDieFromShot()
    {
        if (GullDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, GullDeathFromShotAudio.Length);
            if (!GullDeathFromShotAudio[i].isPlaying)
            {
                GullDeathFromShotAudio[i].Stop();
            }
            GullDeathFromShotAudio[i].Play();
        }
    }

    void PlayMarlinDieFromShot()
    {
        if (MarlinDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, MarlinDeathFromShotAudio.Length);
            if (!MarlinDeathFromShotAudio[i].isPlaying)
            {
                MarlinDeathFromShotAudio[i].Stop();
            }
            MarlinDeathFromShotAudio[i].Play();
        }
    }

    void PlayLobsterDieFromShot()
    {
        if (LobsterDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, LobsterDeathFromShotAudio.Length);
            if (!LobsterDeathFromShotAudio[i].isPlaying)
            {
                LobsterDeathFromShotAudio[i].Stop();
            }
            LobsterDeathFromShotAudio[i].Play();
        }
    }

    /// <summary>
    /// Cthulhu deaths add no mission progress in PlayDeathFromShotAudio, only this sound.
    /// </summary>
    void PlayCthulhuDieFromShot()
    {
        if (CthulhuDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, CthulhuDeathFromShotAudio.Length);
            if (!CthulhuDeathFromShotAudio[i].isPlaying)
            {
                CthulhuDeathFromShotAudio[i].Stop();
            }
            CthulhuDeathFromShotAudio[i].Play();
        }
    }

    /// <summary>
    /// Reached for "BarrelThrower" names and draws from the steamer pool.
    /// </summary>
    void PlayBarrelThrowerDieFromShot()
    {
        if (SteamerDeathFromShotAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, SteamerDeathFromShotAudio.Length);
            if (!SteamerDeathFromShotAudio[i].isPlaying)
            {
                SteamerDeathFromShotAudio[i].Stop();
            }
            SteamerDeathFromShotAudio[i].Play();
        }
    }

    /// <summary>
    /// Win, reward, level-up and chest sounds each restart on a repeated call instead of
    /// overlapping on their single source.
    /// </summary>
    public void PlayWinSound()
    {
        if (winAudio.isPlaying)
        {
            winAudio.Stop();
        }
        winAudio.Play();
    }

    public void PlayRewardSound()
    {
        if (rewardAudio.isPlaying)
        {
            rewardAudio.Stop();
        }

        rewardAudio.Play();
    }

    public void PlayLvlUpSound()
    {
        if (lvlUpAudio.isPlaying)
        {
            lvlUpAudio.Stop();
        }

        lvlUpAudio.Play();
    }

    public void PlayOpenChestSound()
    {
        if (chestOpenAudio.isPlaying)
        {
            chestOpenAudio.Stop();
        }

        chestOpenAudio.Play();
    }

    /// <summary>
    /// Each purchase currency has its own source, so purchases of different currencies in quick
    /// succession can sound together.
    /// </summary>
    public void PlayPurchasePiastreSound()
    {
        if (purchasedPiastre.isPlaying)
        {
            purchasedPiastre.Stop();
        }

        purchasedPiastre.Play();
    }

    public void PlayPurchaseRubySound()
    {
        if (purchasedRuby.isPlaying)
        {
            purchasedRuby.Stop();
        }

        purchasedRuby.Play();
    }

    public void PlayPurchaseRealSound()
    {
        if (purchasedReal.isPlaying)
        {
            purchasedReal.Stop();
        }

        purchasedReal.Play();
    }

    public void PlayHarborItemSelectedSound()
    {
        if (harborItemSelectedAudio.isPlaying)
        {
            harborItemSelectedAudio.Stop();
        }

        harborItemSelectedAudio.Play();
    }

    public void PlayBottleCrackSound()
    {
        if (bottleCrackAudio.isPlaying)
        {
            bottleCrackAudio.Stop();
        }

        bottleCrackAudio.Play();
    }

    /// <summary>
    /// Same random choice as the die-from-shot helpers, including the guard that keeps an empty
    /// pool silent.
    /// </summary>
    public void PlayPiastrePickupSound()
    {
        if (piastrePickupAudio.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, piastrePickupAudio.Length);
            if (!piastrePickupAudio[i].isPlaying)
            {
                piastrePickupAudio[i].Stop();
            }
            piastrePickupAudio[i].Play();
        }
    }

    public void PlayShieldOnSound()
    {
        if (shieldOnAudio.isPlaying)
        {
            shieldOnAudio.Stop();
        }

        shieldOnAudio.Play();
    }

    public void PlayShieldOffSound()
    {
        if (shieldOffAudio.isPlaying)
        {
            shieldOffAudio.Stop();
        }

        shieldOffAudio.Play();
    }

    /// <summary>
    /// Expects a non-empty array: with no entries Range(0, 0) returns 0 and indexing element 0
    /// throws.
    /// </summary>
    public void PlayRandomShout()
    {
        int randIndex = UnityEngine.Random.Range(0, piratShouts.Length);

        if (piratShouts[randIndex].isPlaying)
        {
            piratShouts[randIndex].Stop();
        }

        piratShouts[randIndex].Play();
    }

    /// <summary>
    /// Draws from waterSplashes, a pool separate from the two sources PlayWaterSplashEffect chooses
    /// between; the array must be non-empty.
    /// </summary>
    public void PlayRandomWaterSplash()
    {
        int randIndex = UnityEngine.Random.Range(0, waterSplashes.Length);

        if (waterSplashes[randIndex].isPlaying)
        {
            waterSplashes[randIndex].Stop();
        }

        waterSplashes[randIndex].Play();
    }

    public void PlayPiratesDeath()
    {
        if (PiratesDeathAudio.isPlaying)
        {
            PiratesDeathAudio.Stop();
        }

        PiratesDeathAudio.Play();
    }

    public void PlayPiratesRessurect()
    {
        if (PiratesRessurectAudio.isPlaying)
        {
            PiratesRessurectAudio.Stop();
        }

        PiratesRessurectAudio.Play();
    }

    /// <summary>
    /// Picks a random victory shout; the array must hold at least one source.
    /// </summary>
    public void PlayVictoryShout()
    {
        int randIndex = UnityEngine.Random.Range(0, winShouts.Length);

        if (winShouts[randIndex].isPlaying)
        {
            winShouts[randIndex].Stop();
        }

        winShouts[randIndex].Play();
    }

    /// <summary>
    /// Random pick from ShipBulletHitAudio with no length guard, so an empty array throws.
    /// </summary>
    public void PlayShipBulletHit()
    {
        int randIndex = UnityEngine.Random.Range(0, ShipBulletHitAudio.Length);

        if (ShipBulletHitAudio[randIndex].isPlaying)
        {
            ShipBulletHitAudio[randIndex].Stop();
        }

        ShipBulletHitAudio[randIndex].Play();
    }

    public void PlayBossBulletHit()
    {
        int randIndex = UnityEngine.Random.Range(0, BossBulletHitAudio.Length);

        if (BossBulletHitAudio[randIndex].isPlaying)
        {
            BossBulletHitAudio[randIndex].Stop();
        }

        BossBulletHitAudio[randIndex].Play();
    }

    /// <summary>
    /// Plays the appearance sound chosen by the caller, restarting it if it is already sounding.
    /// </summary>
    public void PlayBossAppear(int idx)
    {
        if (BossAppearAudio[idx].isPlaying)
        {
            BossAppearAudio[idx].Stop();
        }

        BossAppearAudio[idx].Play();
    }

    public void PlayBossDeathAudio()
    {
        if (BossDeathAudio.isPlaying)
        {
            BossDeathAudio.Stop();
        }

        BossDeathAudio.Play();
    }

    /// <summary>
    /// The boss barrel attack takes its pitch from SetPitchToAllAudio and restarts if called again
    /// mid-sound.
    /// </summary>
    public void PlayBossBarrelAttack()
    {
        if (bossBarrelAttack.isPlaying)
        {
            bossBarrelAttack.Stop();
        }

        bossBarrelAttack.Play();
    }

    public void PlayPiratShipStart()
    {
        if (piratShipStart.isPlaying)
        {
            piratShipStart.Stop();
        }

        piratShipStart.Play();
    }

    /// <summary>
    /// Unlike the one-shot methods this leaves the source playing until a later call with false; a
    /// call with true while it plays calls Play again and starts it over.
    /// </summary>
    public void SetCounterSoundPlaying(bool playing)
    {
        if (playing)
        {
            counterSound.Play();
        }
        else
        {
            counterSound.Stop();
        }
    }

    /// <summary>
    /// The announce, vs and end methods use separate sources, so each step of the announcement can
    /// sound while the previous one finishes.
    /// </summary>
    public void PlayAnnounceCatsAppearSound()
    {
        if (announceCatsAppearSound.isPlaying)
        {
            announceCatsAppearSound.Stop();
        }

        announceCatsAppearSound.Play();
    }

    public void PlayAnnounceNamesAppearSound()
    {
        if (announceNamesAppearSound.isPlaying)
        {
            announceNamesAppearSound.Stop();
        }

        announceNamesAppearSound.Play();
    }

    public void PlayVsSound()
    {
        if (vsSound.isPlaying)
        {
            vsSound.Stop();
        }

        vsSound.Play();
    }

    public void PlayAnnounceEndSound()
    {
        if (announceEndSound.isPlaying)
        {
            announceEndSound.Stop();
        }

        announceEndSound.Play();
    }

    /// <summary>
    /// Rapid ticks cut each other off on the one source, so each tick starts cleanly rather than
    /// piling up.
    /// </summary>
    public void PlayRulleteClick()
    {
        if (rulleteTickSound.isPlaying)
        {
            rulleteTickSound.Stop();
        }

        rulleteTickSound.Play();
    }

    public void PlayMaxStretchSound()
    {
        if (maxStretchSound.isPlaying)
        {
            maxStretchSound.Stop();
        }

        maxStretchSound.Play();
    }

    public void PlayMapItemUnlockedSound()
    {
        if (mapItemUnlockedSound.isPlaying)
        {
            mapItemUnlockedSound.Stop();
        }

        mapItemUnlockedSound.Play();
    }

    /// <summary>
    /// Star break, appear and add-to-counter sounds each have their own source and can overlap one
    /// another, though each restarts when called again.
    /// </summary>
    public void PlayStarBreakSound()
    {
        if (starBreakSound.isPlaying)
        {
            starBreakSound.Stop();
        }

        starBreakSound.Play();
    }

    public void PlayStarAppearSound()
    {
        if (starAppearSound.isPlaying)
        {
            starAppearSound.Stop();
        }

        starAppearSound.Play();
    }

    public void PlayAddStarToCounterSound()
    {
        if (starAddToCounterSound.isPlaying)
        {
            starAddToCounterSound.Stop();
        }

        starAddToCounterSound.Play();
    }

    /// <summary>
    /// Presentation and opening of a loot box use separate sources, so the opening can start while
    /// the presentation still plays.
    /// </summary>
    public void PlayLootboxPresentationSound()
    {
        if (lootBoxPresentationSound.isPlaying)
        {
            lootBoxPresentationSound.Stop();
        }

        lootBoxPresentationSound.Play();
    }

    public void PlayLootboxOpenSound()
    {
        if (lootBoxOpenSound.isPlaying)
        {
            lootBoxOpenSound.Stop();
        }

        lootBoxOpenSound.Play();
    }

    public void PlayItemDismantleSound()
    {
        if (itemDismantleSound.isPlaying)
        {
            itemDismantleSound.Stop();
        }

        itemDismantleSound.Play();
    }

    public void PlayBreedSound()
    {
        if (breedSound.isPlaying)
        {
            breedSound.Stop();
        }

        breedSound.Play();
    }

    /// <summary>
    /// Restarts the final double-reward click if it is still sounding, the same pattern as the
    /// other UI sounds.
    /// </summary>
    public void PlayDoubleRewardFinish()
    {
        if (doubleRewardFinishClick.isPlaying)
        {
            doubleRewardFinishClick.Stop();
        }

        doubleRewardFinishClick.Play();
    }
}
