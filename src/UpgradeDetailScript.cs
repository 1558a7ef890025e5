/*
 * Holds one serialized tier number, EneabledAtTier, for an object.
 */
using UnityEngine;

public class UpgradeDetailScript : MonoBehaviour {

	public int EneabledAtTier;
}
