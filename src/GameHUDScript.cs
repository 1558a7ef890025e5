/*
 * Drives the in-game HUD. On wake it lays out the consumable buttons that have a stored upgrade
 * tier. After that it shows, hides, enables or disables them together with the mana display and
 * the pause button. Whether a consumable can be pressed follows the tutorial rule shared by
 * ActivateControls and ManaChanged. It also runs the tutorial hand and blackout, the combo label,
 * the multiplayer opponent announcement and an on-screen log that clears itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SecPlayerPrefs;
using DG.Tweening;

public class GameHUDScript : BaseUIMenu {

	private int ultraAttackCount;
	private int slowMotionCount;
	private int shieldCount;
	private int teslaCount;
	
	[SerializeField] private Button PauseButton;

	[SerializeField] private GameObject manaObj;
	[SerializeField] private Text comboText;
    [SerializeField] private Text manaText;

	[SerializeField] private Animator comboAnimator;	
	[SerializeField] private Animator gameplayBlackoutAnimator;
	[SerializeField] private Animator tutorialHand;
	[SerializeField] private Animator mpOppAnaunceAnimator;

	[SerializeField] private UIConsumable[] consumables;
	[SerializeField] private Text mpOpponentNick;
	[SerializeField] private Text mpOpponentLvl;
	[SerializeField] private RectTransform abilityDeck;
	private List<GameObject> mpOppAbilities;
	private bool hasConsumable = false;
	
	

	[SerializeField] private Text screenLog;
	private int test;

	void Awake(){
		CapAbilityData.LoadAbilitiesData();
		
		// Buttons with a stored tier are packed left to right, 175 units apart, starting from the
		// first element's position: if that is x=0, the first three owned buttons land at 0, 175
		// and 350. Buttons without a stored key keep their scene state.
		Vector3 pos = consumables[0].GetComponent<RectTransform>().localPosition;		
		for (int i = 0; i < consumables.Length; i++) {
			if(!SecurePlayerPrefs.HasKey(consumables[i].consumableName+"_current_tier")){
				continue;
			}
			consumables[i].gameObject.SetActive(true);
			consumables[i].GetComponent<RectTransform>().localPosition = pos;
			
			consumables[i].GameHud = this;
			consumables[i].SetUpgradeValues(SecurePlayerPrefs.GetInt(consumables[i].consumableName+"_current_tier"));

			pos.x += 175;
			// ShowButtons later uses this flag to decide whether the mana display appears.
			hasConsumable = true;
			
		}
		visible = true;
	}

	public void ShowMpOpponentAnouncement(){
		mpOpponentNick.text = SpecialEffectsHelper.opponentShip.NickName;
		mpOpponentLvl.text = SpecialEffectsHelper.opponentShip.Lvl+"";
		mpOppAnaunceAnimator.SetBool("visible", true);
	}
	public void HideMpOpponentAnouncement(){
		mpOppAnaunceAnimator.SetBool("visible", false);
		// The announcement object is deactivated, and its pooled ability icons are despawned, only
		// half a second after the animator is told to hide.
		Invoke("DisableMpOpponentAnouncement",0.5f);
	}
	private void DisableMpOpponentAnouncement(){
		if(mpOppAbilities != null){
			for (int i = 0; i < mpOppAbilities.Count; i++) {
				QuickPool.ObjectsPool.Despawn(mpOppAbilities[i]);
			}
			mpOppAbilities.Clear();
		}
		mpOppAnaunceAnimator.gameObject.SetActive(false);
	}

	public void HideButtons(){
		for (int i = 0; i < consumables.Length; i++) {
            if (consumables[i].isActiveAndEnabled) {
				consumables[i].SetVisibility(false);
			}
		}
		manaObj.SetActive(false);
		PauseButton.interactable = false;
	}
	public void ShowButtons(){
        ManaChanged();
		for (int i = 0; i < consumables.Length; i++) {
			if (consumables[i].isActiveAndEnabled) {
				consumables[i].SetVisibility(true);
			}
		}
		manaObj.SetActive(hasConsumable);
		PauseButton.interactable = true;
	}
	public void DeactivateControls(){
		for (int i = 0; i < consumables.Length; i++) {
            if (consumables[i].isActiveAndEnabled) {
				consumables[i].SetInteractable(false);
			}
		}
		PauseButton.interactable = false;
	}
	public void ActivateControls(){
		for (int i = 0; i < consumables.Length; i++) {
			if(consumables[i].isActiveAndEnabled) {
				// A negative currentTutorial enables every active button. Otherwise only the
				// button whose ID equals currentTutorial modulo 1000 is enabled, so 1003 leaves
				// just ID 3 usable.
				consumables[i].SetInteractable(SpecialEffectsHelper.currentTutorial<0 || (SpecialEffectsHelper.currentTutorial % 1000) == consumables[i].ID);
			}
		}
		PauseButton.interactable = true;
	}

	public void ShowConsumableTutorial(short id){
		gameplayBlackoutAnimator.SetBool("visible", true);

		tutorialHand.gameObject.SetActive(true);
		tutorialHand.SetBool("show_hint", true);
		// Every consumable, active or not, is made non-interactable except the one with the given
		// ID. The hand sits 165 units to the right of that button, and stays where it was if no ID
		// matches.
		for (int i = 0; i < consumables.Length; i++) {
			if(consumables[i].ID == id){
				tutorialHand.GetComponent<RectTransform>().localPosition = consumables[i].GetComponent<RectTransform>().localPosition + new Vector3(165,0,0);
			}
			consumables[i].SetInteractable(consumables[i].ID == id);
		}
		
	}

	public void UpdateComboText(int currentCombo){
		comboText.text = ComboLableGameWorld.ComboWord+": X"+currentCombo;
		// The combo banner needs a combo of at least 2 and a visible HUD, so a hidden HUD never
		// shows it.
		comboAnimator.SetBool ("show_combo", currentCombo > 1 && visible);
	}

	public override void Hide ()
	{
		if(!visible) {
			return;
		}
		// visible is cleared first, so repeated calls return early and UpdateComboText stops
		// showing the combo.
		visible = false;
		comboAnimator.SetBool ("show_combo", false);

		if(this.hasAnimator){
			mAnimator.SetBool ("visible", false);
		}
		if(showHideWithSound){
			BaseUIMenu.sfxManager.PlayWindowClose();
		}
	}

	public void CompleteTutorial(){
		tutorialHand.SetBool ("show_hint", false);
		gameplayBlackoutAnimator.SetBool("visible", false);
		ActivateControls();
	}

	public void HideTutorialHand(){
		tutorialHand.SetBool ("show_hint", false);
	}

	public void ManaChanged(){
		manaText.text = SpecialEffectsHelper.playerShip.Mana.ToString();
		for (int i = 0; i < consumables.Length; i++) {
            if (consumables[i].isActiveAndEnabled) {
				// Controls deactivated (the pause button with them) stay so, and a tutorial keeps only
				// its own button usable, as in ActivateControls.
				consumables[i].SetInteractable(PauseButton.interactable && (SpecialEffectsHelper.currentTutorial<0 || (SpecialEffectsHelper.currentTutorial % 1000) == consumables[i].ID));
			}
		}
	}

    public void ScreenLog(string msg)
    {
        screenLog.text = screenLog.text + msg + "\n";
        // Each message schedules its own removal of the oldest line after 5 seconds, so lines
        // leave in the order they arrived: messages at 0 s and 2 s go at 5 s and 7 s.
        Invoke("RemoveLogStr", 5f);
    }

    private void RemoveLogStr()
    {
        string logText = screenLog.text;
        int index = logText.IndexOf("\n");
        // Only text up to and including the first newline is cut. If the text starts with a
        // newline (index 0), nothing is removed.
        if(index > 0)
        {
            logText = logText.Substring(index + 1);
            screenLog.text = logText;
        }
    }
}
