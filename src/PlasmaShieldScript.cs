/*
 * Turns a plasma shield on for a limited time. ActivateShield plays a sound, enables the collider
 * and both smoke emissions, and schedules DisableShield to turn them off again. Start must run
 * first, since it fetches the collider, the emission modules and the sound manager.
 */
using SecPlayerPrefs;
using SPStudios.Tools;
using UnityEngine;

//Класс отвечает за концепт плазменного щита в игре
public class PlasmaShieldScript : MonoBehaviour
{
	#region variables
	private bool isShieldOn = false;
	private Collider2D ShieldCollider;

    public ParticleSystem smoke1;
    public ParticleSystem smoke2;

    /// <summary>
    /// Emission modules are cached in Start; setting enabled on them switches emission of the
    /// owning particle systems.
    /// </summary>
    private ParticleSystem.EmissionModule smoke1Emission;
    private ParticleSystem.EmissionModule smoke2Emission;

    public float shieldActivationTime = 1f;

    public float EnergyConsume = 10;
    #endregion

    public bool IsShieldOn
    {
        get
        {
            return isShieldOn;
        }
        set
        {
            isShieldOn = value;
        }
    }

    void Start()
    {
        ShieldCollider = GetComponent<Collider2D>();

        smoke1Emission = smoke1.emission;
        smoke2Emission = smoke2.emission;

        sfxMngr = Singletons.Get<SfxManager>();
    }

    public void LoadShieldColor()
    {

    }

    private void DisableShield()
    {
        isShieldOn = false;
        ShieldCollider.enabled = false;

        smoke1Emission.enabled = false;
        smoke2Emission.enabled = false;
    }

    [SerializeField]
    private int activationAudioIdx;
    private SfxManager sfxMngr;
    public void ActivateShield(float activationTime = -1)
    {
        // Calls while the shield is on are ignored, so they do not extend its duration.
        if (IsShieldOn) return;

        sfxMngr.PlayShipShotAudio(activationAudioIdx);
        ShieldCollider.enabled = true;

        isShieldOn = true;

        // Any negative argument, including the default -1, falls back to shieldActivationTime.
        if (activationTime < 0)
        {
            Invoke("DisableShield", shieldActivationTime);
        }
        else
        {
            Invoke("DisableShield", activationTime);
        }

        smoke1Emission.enabled = true;
        smoke2Emission.enabled = true;
    }
}
