/*
 * Drives one ability button. SetUpgradeValues must run first, because it loads the per-tier price
 * and duration from CapAbilityData. Activate picks the player ability from ID, and takes and saves
 * mana only when that ability reports success. It then starts a cooldown coroutine that drains the
 * cooldown image and re-enables the button. A positive tutorial code in
 * SpecialEffectsHelper.currentTutorial blocks every button except the matching one, and pressing
 * that button completes the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using SPStudios.Tools;
using System.Collections;

public class UIConsumable : MonoBehaviour {

  static short ThunderstrikeUnderwaterID = 6;
  static short ThunderstrikeWaterID    = 16;
  static short ThunderstrikeAirID      = 26;
  static short SlowMoID                = 7;
  static short ShieldID                = 8;
  static short TeslaID                 = 9;
  static short BreakthroughShotsID     = 15;
  static short StunShotsID             = 25;
  static short ElectricShotsID         = 35;

  static float consumableCooldown      = 5f;


  [SerializeField]
  private Button mButton;
  [SerializeField]
  private Text usingPrice;
  [SerializeField]
  private Image cooldownImg;

  public string consumableName;
  public short ID;

  private Animator mAnimator;

  private short usePrice;
  private float duration;


  private float cooldownTimer;

  private GameHUDScript gameHud;
  public GameHUDScript GameHud {
    set {
      gameHud = value;
    }
  }

  void Awake() {
    mAnimator = GetComponent<Animator>();
  }

  public void SetUpgradeValues(int tier) {
    usePrice = (short)CapAbilityData.abilitiesData[consumableName][tier].usePrice;
    duration = CapAbilityData.abilitiesData[consumableName][tier].duration;
    usingPrice.text = usePrice.ToString();
    mButton.interactable = SpecialEffectsHelper.playerShip.Mana >= usePrice;
  }


  public void SetVisibility(bool b) {
    mAnimator.SetBool("visible", b);
    SetInteractable(b);
  }
  public void SetInteractable(bool b) {
    // The button is enabled only when b is true, mana covers the price and the cooldown has
    // finished.
    mButton.interactable = b && SpecialEffectsHelper.playerShip.Mana >= usePrice && cooldownTimer <= 0f;
  }

  public void Activate() {
    // While a tutorial runs, only the button whose ID equals the code modulo 1000 responds. For
    // example, code 1006 lets ID 6 through and returns early for ID 7.
    if (SpecialEffectsHelper.currentTutorial > 0 && SpecialEffectsHelper.currentTutorial % 1000 != ID) return;


    if (SpecialEffectsHelper.currentTutorial % 1000 == ID) {
      // Tutorial codes ending in 9, the Tesla ID, are not completed here; they call
      // ShowTeslaTutorial instead.
      if (SpecialEffectsHelper.currentTutorial % 10 != TeslaID){
        int tutorial = SpecialEffectsHelper.currentTutorial;
        // For codes ending in 7, the slow-motion ID, the time scale is not reset to 1.
        if (SpecialEffectsHelper.currentTutorial % 10 != SlowMoID)
          Singletons.Get<SpecialEffectsHelper> ().RestoreTimeScale (1f);

        SpecialEffectsHelper.generator.CompleteTutorial ();
        SpecialEffectsHelper.currentTutorial = -1;

        // Codes above 1000 store the learned flag under a key with the "zero_" prefix.
        if(tutorial > 1000)
          SecPlayerPrefs.SecurePlayerPrefs.SetBool ("zero_" + consumableName + "_is_learned", true);
        else
          SecPlayerPrefs.SecurePlayerPrefs.SetBool (consumableName + "_is_learned", true);
      }else
        SpecialEffectsHelper.playerScript.generator.ShowTeslaTutorial ();
    }

    if (SpecialEffectsHelper.playerShip.Mana < usePrice) return;

    bool activated = false;
    // IDs ending in 6 are the Thunderstrike variants. ID / 10 turns 6, 16 and 26 into 0, 1 and 2,
    // which are passed to Thunderstrike.
    if (ID % 10 == 6) {
      activated = SpecialEffectsHelper.playerScript.Thunderstrike ((short)(ID / 10), duration);
    } 
    else if (ID == SlowMoID) {
      activated = SpecialEffectsHelper.playerScript.SlowMotion (duration);
    } 
    else if (ID == ShieldID) {
      activated = SpecialEffectsHelper.playerScript.ActvateShield (duration);
    } 
    else if (ID == TeslaID) {
      activated = SpecialEffectsHelper.playerScript.SetTeslaGunEnabled (true, duration, false);
    } 
    else if (ID == BreakthroughShotsID) {
      activated = SpecialEffectsHelper.playerScript.ActivateBreakThroughShots (duration);
    } 
    else if (ID == StunShotsID) {
      activated = SpecialEffectsHelper.playerScript.ActivateStunShots (duration);
    } 
    else if (ID == ElectricShotsID) {
      activated = SpecialEffectsHelper.playerScript.ActivateElectricShots (duration);
    } 

    // Mana is charged only when the ability reports that it activated, so a refused activation
    // costs nothing.
    if (activated) {
      SpecialEffectsHelper.playerShip.Mana -= usePrice;
      SecPlayerPrefs.SecurePlayerPrefs.SetInt ("current_mana", SpecialEffectsHelper.playerShip.Mana);
      gameHud.ManaChanged ();
      cooldownTimer = consumableCooldown;
      // Stopping by name first keeps two cooldown loops from both decrementing the same timer.
      StopCoroutine ("StartCooldown");
      StartCoroutine ("StartCooldown");
      mButton.interactable = false;
    }
  }

  protected IEnumerator StartCooldown() {
    while (cooldownTimer > 0f) {
      // Uses unscaled time, so the cooldown lasts five real seconds whatever the time scale.
      cooldownTimer -= Time.unscaledDeltaTime;
      if (cooldownTimer < 0f){
        cooldownTimer = 0;
        mButton.interactable = SpecialEffectsHelper.playerShip.Mana >= usePrice;
      }
      // The fill shrinks from 1 to 0. For example, 2.5 seconds left of 5 gives 0.5.
      cooldownImg.fillAmount = cooldownTimer / consumableCooldown;
      yield return null;
    }
  }
}
