using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes a number with digit pictures: digitImages are filled left to right with the sprites of
/// the number's digits, and the images left over are switched off.
/// </summary>
public class Text3DImg : MonoBehaviour {

	/// <summary>
	/// The pictures of 0 to 9, in that order.
	/// </summary>
	[SerializeField]
	private Sprite[] digitSprites;

	[SerializeField]
	private Image[] digitImages;

	public void SetDigit(int digit) {
		string digits = System.Math.Abs(digit).ToString();
		// A number longer than the images keeps its lowest digits.
		if (digits.Length > digitImages.Length) {
			digits = digits.Substring(digits.Length - digitImages.Length);
		}
		for (int i = 0; i < digitImages.Length; i++) {
			if (i < digits.Length) {
				int d = digits[i] - '0';
				if (d < digitSprites.Length) {
					digitImages[i].sprite = digitSprites[d];
				}
				digitImages[i].gameObject.SetActive(true);
			} else {
				digitImages[i].gameObject.SetActive(false);
			}
		}
	}
}
