using UnityEngine;

/// <summary>
/// Drag-scrolls the map camera sideways with one finger, with a short glide after release, inside
/// the map's x range. GameMapScript switches it on once the camera has reached the map and off
/// again when the map closes.
/// </summary>
public class TouchCamera : MonoBehaviour {

	[SerializeField]
	private float minX = 0f;

	[SerializeField]
	private float maxX = 20.5f;

	[SerializeField]
	private float inertiaDamping = 5f;

	/// <summary>
	/// Objects that keep their x with the camera, as MapUIScript lines them up when the map opens
	/// (the harbor and the map decorations), so the harbor is under the camera when it slides
	/// back down.
	/// </summary>
	[SerializeField]
	private Transform[] movedWithCamera;

	private Camera mCamera;
	private bool dragging;
	private Vector2 lastTouchPos;
	private float velocity;

	void Awake() {
		mCamera = GetComponent<Camera>();
		// The map opens from the harbor, so scrolling starts off until the camera is on the map.
		enabled = false;
	}

	void Update() {
		if (mCamera == null) {
			mCamera = Camera.main;
		}
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began || !dragging) {
				dragging = true;
				lastTouchPos = touch.position;
				velocity = 0f;
			}
			if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Ended) {
				// World units per screen pixel of an orthographic camera; a drag to the right moves
				// the camera left, so the map follows the finger.
				float worldPerPixel = Screen.height > 0 ? 2f * mCamera.orthographicSize / Screen.height : 0f;
				float dx = -(touch.position.x - lastTouchPos.x) * worldPerPixel;
				lastTouchPos = touch.position;
				MoveBy(dx);
				// A release without movement keeps the speed of the last move for the glide.
				if (Time.deltaTime > 0f && (touch.phase == TouchPhase.Moved || dx != 0f)) {
					velocity = dx / Time.deltaTime;
				}
			}
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				dragging = false;
			}
			return;
		}

		dragging = false;
		if (Mathf.Abs(velocity) > 0.01f) {
			MoveBy(velocity * Time.deltaTime);
			velocity = Mathf.Lerp(velocity, 0f, Mathf.Min(1f, Time.deltaTime * inertiaDamping));
		} else {
			velocity = 0f;
		}
	}

	void OnDisable() {
		dragging = false;
		velocity = 0f;
	}

	private void MoveBy(float dx) {
		Vector3 pos = mCamera.transform.position;
		float newX = Mathf.Clamp(pos.x + dx, minX, maxX);
		dx = newX - pos.x;
		if (dx == 0f) {
			velocity = 0f;
			return;
		}
		pos.x = newX;
		mCamera.transform.position = pos;
		if (movedWithCamera == null) {
			return;
		}
		for (int i = 0; i < movedWithCamera.Length; i++) {
			if (movedWithCamera[i] != null) {
				pos = movedWithCamera[i].position;
				pos.x += dx;
				movedWithCamera[i].position = pos;
			}
		}
	}
}
