/*
 * Shows the player's lives as a row of bottles, each intact or broken, and can play a crack
 * animation on the bottle just lost. A regeneration timer label is shown while lives are not full.
 * After a crack, Update counts down a delay and then plays the crack sound.
 */
using UnityEngine;
using UnityEngine.UI;
using SPStudios.Tools;

public class UILifeBottelsScript : MonoBehaviour {

	/// <summary>
	/// Bottle i is drawn solid or broken. brokenBottles must be at least as long as solidBottles,
	/// because the loop indexes both with the same i.
	/// </summary>
	[SerializeField]
	private Image[] solidBottles;

	[SerializeField]
	private Image[] brokenBottles;

	[SerializeField]
	private Text regenTimerLabel;

	[SerializeField]
	private bool withAnimation;

	/// <summary>
	/// Seconds left before the crack sound plays. It is set by ResetView, and Update counts it down
	/// to zero or below.
	/// </summary>
	private float timerForPlaySound;

	public void ResetView(int lifeCount, bool crackLastBottle = false) {
		// Full lives, 5, hide the timer. Any other count shows it.
		if (!ReferenceEquals(regenTimerLabel, null)) {
			regenTimerLabel.gameObject.SetActive(lifeCount != 5);
		}

		for (var i = 0; i < solidBottles.Length; ++i) {
			// Worked example, lifeCount 3 with 5 bottles: indices 0 to 2 are solid and 3 to 4 are
			// broken.
			solidBottles[i].gameObject.SetActive(i <= lifeCount - 1);
			brokenBottles[i].gameObject.SetActive(i > lifeCount - 1);
			if (i > lifeCount - 1 && withAnimation) {
				brokenBottles[i].GetComponent<Image>().color = Color.white;
			}

			// Index lifeCount is the bottle just lost. Both images are shown so the animation can
			// blend between them. With lifeCount 5 and 5 bottles, no index matches, so nothing
			// cracks.
			if (crackLastBottle && withAnimation && i == lifeCount) {
				solidBottles[i].gameObject.SetActive(true);
				brokenBottles[i].gameObject.SetActive(true);
				Animator animator = solidBottles[i].GetComponentInParent<Animator>();
				if (!ReferenceEquals(animator, null)) {
					animator.SetTrigger("LifeLost");
					timerForPlaySound = 0.65f;
				}
			}
		}
	}

	public void UpdateTimer(string text) {
		if (!ReferenceEquals(regenTimerLabel, null)) {
			regenTimerLabel.text = text;
		}
	}

	private void Update() {
		if (timerForPlaySound > 0f) {
			// Unscaled time lets the sound fire even while Time.timeScale is 0.
			timerForPlaySound -= Time.unscaledDeltaTime;
			if (timerForPlaySound <= 0f) {
				Singletons.Get<SfxManager>().PlayBottleCrackSound();
			}
		}
	}
}
