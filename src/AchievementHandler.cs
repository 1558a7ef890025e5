/*
 * Keeps lifetime achievement counters in one AchievementProgress object that is loaded on first
 * use and then changed only in memory. Each On… hook either adds to a count or raises a stored
 * maximum. Nothing reaches SecurePlayerPrefs until SaveAchivementProgress writes the whole object
 * back as JSON.
 */
using System;
using SecPlayerPrefs;
using UnityEngine;

/// <summary>
/// Achievement progress counters. The hooks count in memory; SaveAchivementProgress writes them
/// as JSON under "achievements_progress" (called before scene changes and on pause).
/// </summary>
public static class AchievementHandler
{
	[Serializable]
	public class AchievementProgress
	{
		public int boostersBought;
		public int maxCombo;
		public int enemiesKilled;
		public int underwaterEnemiesKilled;
		public int waterEnemiesKilled;
		public int airEnemiesKilled;
		public int lvlsCompleted;
		public int maxLvlCompleted;
		public int photosShared;
		public int questsCompleted;
		public int shots;
		public int teslaCompleted;
		public int teslaKills;
	}

	private const string ProgressKey = "achievements_progress";

	// Exposed weapon types of enemies (EnemyScript): 2000 underwater, 2001 water, 2002 air.
	private const short UnderwaterType = 2000;
	private const short WaterType = 2001;
	private const short AirType = 2002;

	private static AchievementProgress progress;

	/// <summary>
	/// The counters, loaded from prefs on first use.
	/// </summary>
	private static AchievementProgress Progress
	{
		get
		{
			// The counters are loaded only once per run. If the key is absent, or FromJson gives
			// null, they start at zero. Later changes to the prefs are not read again.
			if (progress == null)
			{
				if (SecurePlayerPrefs.HasKey(ProgressKey))
				{
					progress = JsonUtility.FromJson<AchievementProgress>(SecurePlayerPrefs.GetString(ProgressKey));
				}
				if (progress == null)
				{
					progress = new AchievementProgress();
				}
			}
			return progress;
		}
	}

	public static void OnBoostersBought(int quantity)
	{
		// The quantity is not checked, so a negative quantity lowers the total.
		Progress.boostersBought += quantity;
	}

	public static void OnComboAchived(int combo)
	{
		// Only the best combo is kept. With maxCombo at 12, a combo of 9 changes nothing and a
		// combo of 15 sets it to 15.
		if (combo > Progress.maxCombo)
		{
			Progress.maxCombo = combo;
		}
	}

	public static void OnEnemyKilled(short weaponType)
	{
		Progress.enemiesKilled++;
		// Every kill adds to enemiesKilled. A weapon type other than the three constants adds to
		// the total only.
		if (weaponType == UnderwaterType)
		{
			Progress.underwaterEnemiesKilled++;
		}
		else if (weaponType == WaterType)
		{
			Progress.waterEnemiesKilled++;
		}
		else if (weaponType == AirType)
		{
			Progress.airEnemiesKilled++;
		}
	}

	public static void OnLvlComplete(int level)
	{
		Progress.lvlsCompleted++;
		// lvlsCompleted counts every completion, repeated levels included. maxLvlCompleted keeps
		// the highest level number ever passed in.
		if (level > Progress.maxLvlCompleted)
		{
			Progress.maxLvlCompleted = level;
		}
	}

	public static void OnPhotoShared()
	{
		Progress.photosShared++;
	}

	public static void OnQuestComplete()
	{
		Progress.questsCompleted++;
	}

	public static void OnShot()
	{
		Progress.shots++;
	}

	public static void OnTeslaComplete()
	{
		Progress.teslaCompleted++;
	}

	public static void OnTeslaKill()
	{
		Progress.teslaKills++;
	}

	public static void SaveAchivementProgress()
	{
		// The whole object is written in one go, so progress since the last call is lost if this
		// is not called.
		SecurePlayerPrefs.SetString(ProgressKey, JsonUtility.ToJson(Progress));
	}
}
