/*
 * Toggles an Animator bool that shows or hides a description.
 */
using UnityEngine;

// has a description and can toggle visibility
public class ItemWithDescription : MonoBehaviour {
	bool descriptionVisible;
	protected Animator mAnimator;

	protected virtual void Awake () {
		mAnimator = GetComponent<Animator>();
	}

	public void ToggleDiscriptionVisibility () {
		descriptionVisible = !descriptionVisible;
		mAnimator.SetBool("description_visible", descriptionVisible);
	}

	/// <summary>
	/// Only the flag resets here; the Animator bool keeps its value until the next toggle sets it
	/// to true.
	/// </summary>
	void OnDisable () {
		descriptionVisible = false;
	}
}
