// Stand-in for the Simple Android Notifications plug-in: keeps the scheduled local notifications in a list instead of handing them to the system.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon
	{
		Star
	}

	public static class NotificationManager
	{
		public sealed class Scheduled
		{
			public int Id;
			public TimeSpan Delay;
			public DateTime FireTime;
			public string Title;
			public string Message;
			public Color SmallIconColor;
			public NotificationIcon SmallIcon;

			public override string ToString()
			{
				return "#" + Id + " in " + Delay + ": " + Title + " - " + Message;
			}
		}

		/// <summary>The notifications scheduled and not cancelled, in the order they were sent.</summary>
		public static readonly List<Scheduled> ScheduledNotifications = new List<Scheduled>();

		static int lastId;

		/// <summary>Schedules a notification after the delay; returns its id.</summary>
		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = 0)
		{
			var n = new Scheduled
			{
				Id = ++lastId,
				Delay = delay,
				FireTime = DateTime.Now + delay,
				Title = title,
				Message = message,
				SmallIconColor = smallIconColor,
				SmallIcon = smallIcon
			};
			ScheduledNotifications.Add(n);
			return n.Id;
		}

		public static void CancelAll()
		{
			ScheduledNotifications.Clear();
		}
	}
}
