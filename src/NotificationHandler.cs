/*
 * Schedules local Android notifications when the app is paused and cancels every pending one on
 * start and on resume. As a result, only reminders set for the current absence stay pending. On
 * pause, if the saved setting allows, it queues a set of return reminders at fixed hour delays, a
 * full-lives reminder when no lives are left, and one upgrade reminder. Achievement progress is
 * saved whether or not notifications are on. Titles and texts come from the localization manager.
 */
using Assets.SimpleAndroidNotifications;
using SecPlayerPrefs;
using SmartLocalization;
using System;
using UnityEngine;

public class NotificationHandler : MonoBehaviour
{
	private void Awake()
	{
		ClearNotifications();
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			// A missing key counts as notifications on.
			bool notificationsOn = true;
			if (SecurePlayerPrefs.HasKey("current_notification_mode"))
			{
				notificationsOn = SecurePlayerPrefs.GetBool("current_notification_mode");
			}
			// Nothing is scheduled while the player has turned notifications off; achievement
			// progress is still saved.
			if (!notificationsOn)
			{
				AchievementHandler.SaveAchivementProgress();
				return;
			}
			// Clearing first stops reminders from an earlier pause from piling up with the new
			// ones.
			ClearNotifications();
			// The delays are 24, 48, 96 and 168 hours, followed by six more at 336 hours.
			AddNotification(24.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_ReturnSoon"));
			AddNotification(48.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_ReturnSoon"));
			AddNotification(96.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_ReturnSoon"));
			AddNotification(168.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_ReturnSoon"));
			AddNotification(336.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_ReturnSoon"));
			AddNotification(336.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_ReturnSoon"));
			AddNotification(336.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_ReturnSoon"));
			AddNotification(336.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_ReturnSoon"));
			AddNotification(336.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_ReturnSoon"));
			AddNotification(336.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_ReturnSoon"));
			AddLifeRegeneratedNotification();
			AddUpgradeEndNotification();
			AchievementHandler.SaveAchivementProgress();
		}
		else
		{
			ClearNotifications();
		}
	}

	private void AddLifeRegeneratedNotification()
	{
		// Without the key the count is taken as 5. Any positive count returns early, so the
		// reminder is scheduled only when no lives are left.
		int lifeCount = 5;
		if (SecurePlayerPrefs.HasKey("life_count"))
		{
			lifeCount = SecurePlayerPrefs.GetInt("life_count");
		}
		if (lifeCount > 0)
		{
			return;
		}
		DateTime regenStart = DateTime.Now;
		// The start time is stored as DateTime.ToBinary text. The five lives are full again five
		// 40-minute periods after it; without the key, the elapsed time is zero.
		if (SecurePlayerPrefs.HasKey("life_regeneration_start_time"))
		{
			regenStart = DateTime.FromBinary(Convert.ToInt64(SecurePlayerPrefs.GetString("life_regeneration_start_time")));
		}
		// Example: regeneration started 50 minutes ago gives 200 − 50 + 1 = 151 minutes until the
		// notification.
		AddNotificationMin(5 * 40.0 - (DateTime.Now - regenStart).TotalMinutes + 1.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_FullRom"));
	}

	private void AddUpgradeEndNotification()
	{
		string[] sets = new string[4]
		{
			"classic",
			"rome",
			"viking",
			"china"
		};
		string[] parts = new string[7]
		{
			"ship_",
			"cannon_",
			"torpedo_",
			"sniper_",
			"rocket_launcher_",
			"harpoon_",
			"barrel_"
		};
		// Sets are scanned in order, and parts in order within each set. The first started upgrade
		// that is found schedules a notification and returns, so at most one upgrade reminder is
		// queued.
		foreach (string set in sets)
		{
			foreach (string part in parts)
			{
				if (SecurePlayerPrefs.HasKey(part + set + "upgrade_started_at"))
				{
					DateTime startedAt = DateTime.FromBinary(Convert.ToInt64(SecurePlayerPrefs.GetString(part + set + "upgrade_started_at")));
					// The delay is the minutes already passed since the upgrade started, plus one:
					// an upgrade started 30 minutes ago gives 31 minutes.
					AddNotificationMin((DateTime.Now - startedAt).TotalMinutes + 1.0, LanguageManager.Instance.GetTextValue("Game_Name"), LanguageManager.Instance.GetTextValue("LocalNotification_UpgradeComplete"));
					return;
				}
			}
		}
	}

	/// <summary>
	/// Differs from AddNotification only in taking minutes instead of hours. Both use the same
	/// color and star icon.
	/// </summary>
	private static void AddNotificationMin(double min, string title, string description)
	{
		NotificationManager.SendWithAppIcon(TimeSpan.FromMinutes(min), title, description, new Color(0f, 0.6f, 1f), NotificationIcon.Star);
	}

	private static void AddNotification(double hours, string title, string description)
	{
		NotificationManager.SendWithAppIcon(TimeSpan.FromHours(hours), title, description, new Color(0f, 0.6f, 1f), NotificationIcon.Star);
	}

	private static void ClearNotifications()
	{
		NotificationManager.CancelAll();
	}
}
