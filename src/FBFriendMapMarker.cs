/*
 * Exposes one sprite renderer, ProfilePic, for a map marker.
 */
using UnityEngine;

public class FBFriendMapMarker : MonoBehaviour
{
    public SpriteRenderer ProfilePic;
}
