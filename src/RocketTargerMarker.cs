using UnityEngine;

/// <summary>
/// Marks the child transform that rockets, aim markers, the bullet-time camera and the versus
/// auto-attack aim at; an enemy, a boss and a ship each need one.
/// </summary>
public class RocketTargerMarker : MonoBehaviour
{
}
