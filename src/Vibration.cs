/*
 * Gets the Android vibrator system service through the Java bridge, once, when the class is first
 * used, and calls its vibrate method.
 */
using UnityEngine;

public static class Vibration {
	public static AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	public static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	/// <summary>
	/// Each field is built from the previous one, in declaration order: player class, then current
	/// activity, then service.
	/// </summary>
	public static AndroidJavaObject vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");

	public static void Vibrate(long milliseconds) {
		// Passes the duration as a Java long to vibrate(long).
		vibrator.Call("vibrate", milliseconds);
	}
}
