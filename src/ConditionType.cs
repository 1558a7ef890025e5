/// <summary>
/// Mission condition ids: each is the position of its mission element in Resources/Missions and
/// is passed to MissionsControllerScript.IncrementMissionProgressIfActive.
/// </summary>
public static class ConditionType
{
	/// <summary>
	/// A fight result shared from the level complete screen; its target is the one mission
	/// target not scaled with the level.
	/// </summary>
	public const int FightShare = 20;
}
