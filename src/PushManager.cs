/*
 * Schedules and cancels Android local notifications and keeps per-type on/off settings, all in
 * PlayerPrefs. Settings live under PUSH_SETTING_ plus the type name. Each scheduled notification's
 * id lives under ANDROID_PUSH_ plus a caller key, so one key maps to at most one stored
 * notification.
 */
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications;
using Assets.SimpleAndroidNotifications.Enums;

public class PushManager
{
    public static void SetDefaultPushSetting(PushTypes type, bool active)
    {
        // Writes only when nothing is stored yet, so a player's earlier choice survives.
        if (!PlayerPrefs.HasKey("PUSH_SETTING_" + type))
        {
            SetPushSetting(type, active);
        }
    }

    public static void SetPushSetting(PushTypes type, bool active)
    {
        PlayerPrefs.SetInt("PUSH_SETTING_" + type, (active ? 1 : 0));
    }

    public static bool GetPushSetting(PushTypes type)
    {
        // A type that was never stored counts as enabled.
        return PlayerPrefs.GetInt("PUSH_SETTING_" + type, 1) == 1;
    }

    public static void CancelPush(string key)
    {
        if (PlayerPrefs.HasKey("ANDROID_PUSH_" + key))
        {
            var id = PlayerPrefs.GetInt("ANDROID_PUSH_" + key, 0);
            NotificationManager.Cancel(id);
            // Deleting the key after cancelling makes a repeat CancelPush for the same key do
            // nothing.
            PlayerPrefs.DeleteKey("ANDROID_PUSH_" + key);
        }
    }

    public static void SchedulePush(PushTypes type, string key, string message, DateTime time)
    {
        // For a disabled type, any notification already scheduled under this key is left in place.
        if (!GetPushSetting(type))
        {
            return;
        }

        int id = -1;

        // Cancels the earlier notification for this key, so rescheduling replaces it instead of
        // adding a second one.
        if (PlayerPrefs.HasKey("ANDROID_PUSH_" + key))
        {
            id = PlayerPrefs.GetInt("ANDROID_PUSH_" + key);
            NotificationManager.Cancel(id);
        }

        // Delay measured from the local clock now. For example, a time two hours ahead gives a
        // two-hour span.
        var timeFromNow = time - DateTime.Now;
        id = NotificationManager.SendWithAppIcon(timeFromNow, "Wordington", message, Color.white, NotificationIcon.Bell, false);

        // Stores the new id so CancelPush or the next SchedulePush can find it.
        PlayerPrefs.SetInt("ANDROID_PUSH_" + key, id);
    }
}
