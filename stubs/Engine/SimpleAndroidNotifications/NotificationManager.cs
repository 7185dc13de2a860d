// Stand-in for the Simple Android Notifications plugin (Assets.SimpleAndroidNotifications), not the
// plugin: there is no device, so scheduling and cancelling print one line each and ids count up.
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications.Enums;

namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Star }
}

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        static int nextId = 1;

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell, bool silent = false)
        {
            int id = nextId++;
            Debug.Log("Notification scheduled in " + delay + ": " + title + " - " + message);
            return id;
        }

        public static void Cancel(int id)
        {
            Debug.Log("Notification cancelled: " + id);
        }
    }
}
