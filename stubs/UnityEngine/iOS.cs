// Stand-in for the device's notification service (UnityEngine.iOS): it keeps and prints what is scheduled.
using System;
using System.Collections.Generic;

namespace UnityEngine.iOS
{
	public class LocalNotification
	{
		public DateTime fireDate;
		public string alertBody;
	}

	public static class NotificationServices
	{
		static readonly List<LocalNotification> scheduled = new List<LocalNotification>();
		public static LocalNotification[] scheduledLocalNotifications => scheduled.ToArray();

		public static void ScheduleLocalNotification(LocalNotification notification)
		{
			scheduled.Add(notification);
			Console.WriteLine("Notification at " + notification.fireDate.ToString("yyyy-MM-dd HH:mm") + ": " + notification.alertBody);
		}
	}
}
