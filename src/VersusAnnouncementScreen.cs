/*
 * Fills in both players' nicknames and levels from SpecialEffectsHelper, triggers the show
 * animation and deactivates the object after visibilityTime seconds. The private methods each play
 * one SfxManager sound.
 */
using UnityEngine;
using UnityEngine.UI;
using SPStudios.Tools;

public class VersusAnnouncementScreen : MonoBehaviour {

	[SerializeField]
	private float visibilityTime;

	[SerializeField]
	private Text playerNick;

	[SerializeField]
	private Text enemyNick;

	[SerializeField]
	private Text playerLvl;

	[SerializeField]
	private Text enemyLvl;

	public float VisibilityTime {
		get {
			return visibilityTime;
		}
	}

	public void Show() {
		GetComponent<Animator>().SetTrigger("show");
		playerNick.text = SpecialEffectsHelper.playerShip.NickName;
		playerLvl.text = SpecialEffectsHelper.playerShip.Lvl + "";
		enemyNick.text = SpecialEffectsHelper.opponentShip.NickName;
		enemyLvl.text = SpecialEffectsHelper.opponentShip.Lvl + "";
		// Invoke runs on scaled time, so a timeScale of 0 delays the hide.
		Invoke("DisableSelf", visibilityTime);
	}

	private void DisableSelf() {
		gameObject.SetActive(false);
	}

	private void PlayAnnounceCatsAppearSound() {
		Singletons.Get<SfxManager>().PlayAnnounceCatsAppearSound();
	}

	private void PlayAnnounceNamesAppearSound() {
		Singletons.Get<SfxManager>().PlayAnnounceNamesAppearSound();
	}

	private void PlayVsSound() {
		Singletons.Get<SfxManager>().PlayVsSound();
	}

	private void PlayAnnounceEndSound() {
		Singletons.Get<SfxManager>().PlayAnnounceEndSound();
	}
}
