/*
 * Shows the frame rate in this object's Text, recomputed about once a second as frames counted
 * divided by real seconds elapsed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FPSScript : MonoBehaviour
{
	private int FramesPerSec;

	private string fps;

	private Text label;

	private float frequency = 1f;

	private void Awake()
	{
		label = GetComponent<Text>();
		StartCoroutine(FPS());
	}

	private IEnumerator FPS()
	{
		while (true)
		{
			int last = Time.frameCount;
			float lastTime = Time.realtimeSinceStartup;
			yield return new WaitForSeconds(frequency);
			float elapsed = Time.realtimeSinceStartup - lastTime;
			int frames = Time.frameCount - last;
			// For example, 58 frames over 1.02 real seconds shows 57.
			label.text = Mathf.RoundToInt((float)frames / elapsed).ToString();
		}
	}
}
