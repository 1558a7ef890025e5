/*
 * Fits the attached RectTransform to the screen's safe area once in Awake, turning the safe area's
 * pixel corners into 0 to 1 anchor fractions.
 */
using UnityEngine;

public class ApplySafeZone : MonoBehaviour {
    private void Awake() {
        RectTransform rect = GetComponent<RectTransform>();
        Vector2 minAnchor = Screen.safeArea.position;
        Vector2 maxAnchor = Screen.safeArea.position + Screen.safeArea.size;

        minAnchor.x /= Screen.width;
        minAnchor.y /= Screen.height;
        maxAnchor.x /= Screen.width;
        maxAnchor.y /= Screen.height;

        rect.anchorMin = minAnchor;
        rect.anchorMax = maxAnchor;
    }
}
