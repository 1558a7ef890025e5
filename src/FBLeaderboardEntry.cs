/*
 * Holds the picture and text fields that FacebookLeaderboard fills for one row.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBLeaderboardEntry : MonoBehaviour
{
    public Image playerPicture;

    public Text playerScore;

    public Text playerName;

    public Text playerPlace;
}
