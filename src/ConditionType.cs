/// <summary>
/// Mission condition ids: each is the position of its mission element in Resources/Missions and
/// is passed to MissionsControllerScript.IncrementMissionProgressIfActive.
/// </summary>
public static class ConditionType
{
	/// <summary>Piastre coins picked up in fights.</summary>
	public const int PiastresPickedUp = 0;
	public const int CrowsKilled = 2;
	public const int LittleShipsKilled = 3;
	public const int AirshipsKilled = 4;
	public const int OctopusesKilled = 5;
	public const int SharksKilled = 6;
	public const int DynamicEnemiesKilled = 7;
	/// <summary>Fights won, the scripted level-zero fight included.</summary>
	public const int FightsWon = 8;
	public const int TeslaKills = 12;
	/// <summary>Score points earned, combo included.</summary>
	public const int ScoreEarned = 19;
	/// <summary>
	/// A fight result shared from the level complete screen; its target is the one mission
	/// target not scaled with the level.
	/// </summary>
	public const int FightShare = 20;
}
