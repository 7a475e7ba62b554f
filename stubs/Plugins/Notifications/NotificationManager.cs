// Stand-in for Simple Android Notifications: NotificationManager (records the notifications scheduled; none is ever shown).
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications.Enums;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        // Extra for tests: a scheduled notification.
        public class Notification
        {
            public int Id;
            public TimeSpan Delay;
            public string Title;
            public string Message;
        }

        // Extra for tests: the notifications scheduled and not cancelled.
        public static readonly List<Notification> Scheduled = new List<Notification>();
        private static int lastId;

        static NotificationManager()
        {
            Engine.OnReset += () =>
            {
                Scheduled.Clear();
                lastId = 0;
            };
        }

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell, bool silent = false)
        {
            lastId++;
            Scheduled.Add(new Notification { Id = lastId, Delay = delay, Title = title, Message = message });
            return lastId;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }

        public static void CancelAllDisplayed()
        {
        }
    }
}
