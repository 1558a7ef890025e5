/*
 * Ties gameplay to this menu's visibility: showing enables HUD controls and touch and unpauses the
 * player, and hiding reverses each step.
 */
using UnityEngine;

public class GameplayScreenMenu : BaseUIMenu {
	public static PlayerScript player; 
	[SerializeField] private GameHUDScript gameHud;

	void Awake(){
		visible = true;
	}

	public override void Show(bool goingBack = false){
		if(visible){
			return;
		}
		base.Show (goingBack);
		gameHud.ActivateControls ();
		player.EnableTouch ();
		player.Unpause ();
	}
	
	public override void Hide(){
		if(!visible){
			return;
		}
		base.Hide ();
		gameHud.DeactivateControls ();		
		player.DisableTouch ();
		player.Pause ();
	}
}
