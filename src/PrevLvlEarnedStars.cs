/*
 * Inspector-set holder for star objects and an array of star fly times.
 */
using UnityEngine;

public class PrevLvlEarnedStars : MonoBehaviour {
	public GameObject[] Stars;
	public float[] StarFlyTime;
}
