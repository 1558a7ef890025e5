using UnityEngine;

/// <summary>
/// One ability in the captain's ability deck. The map scene hands every element the captain
/// abilities menu once (MapSceneManager.ShowStuffAfterGameplay).
/// </summary>
public class AbilityDeckElement : MonoBehaviour
{
	public static CapAbilitiesMenuScript capAbility;
}
