using UnityEngine;

/// <summary>
/// Shakes its object: each time the component is enabled again after the scene has started, the
/// position jitters by up to magnitude (fading out) for duration seconds of unscaled time, then the
/// component turns itself off. The jitter is added to wherever the object is, so a camera that is
/// moving keeps moving.
/// </summary>
public class CameraShake : MonoBehaviour
{
	[SerializeField]
	private float duration = 0.3f;
	[SerializeField]
	private float magnitude = 0.15f;

	private bool started;
	private float timeLeft;
	private Vector3 offset;

	private void Start()
	{
		started = true;
	}

	private void OnEnable()
	{
		timeLeft = started ? duration : 0f;
	}

	private void LateUpdate()
	{
		transform.position -= offset;
		offset = Vector3.zero;
		if (timeLeft <= 0f)
		{
			if (started)
			{
				enabled = false;
			}
			return;
		}
		timeLeft -= Time.unscaledDeltaTime;
		float strength = duration > 0f ? magnitude * Mathf.Max(timeLeft, 0f) / duration : 0f;
		offset = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
		transform.position += offset;
	}
}
