using UnityEngine;
using System;
#if UNITY_ANDROID
using Assets.SimpleAndroidNotifications;
#endif

public class Notifications : MonoBehaviour
{

	public static void RegisterForNotifications() {}

    public static void SetLocalNotification(string text, int minutes, bool withBadge = true)
    {
#if UNITY_ANDROID
        NotificationManager.SendWithAppIcon(TimeSpan.FromMinutes(minutes), text, text, Color.white, Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Bell);
#endif
    }

    public static void CancelAllNotifications()
    {
#if UNITY_ANDROID
        NotificationManager.CancelAll();
        NotificationManager.CancelAllDisplayed();
#endif
    }

    private static void ResetAppBadgeIcon()
    {
    }

    public static void SetUpReturnNotifications()
    {
        SetLocalNotification(Localizer.String("gr_464", false), 8 * 60 * 12, false);
        SetLocalNotification(Localizer.String("gr_465", false), 60 * 24 * 7, false);
        SetLocalNotification(Localizer.String("gr_466", false), 60 * 24 * 30, false);
    }
}
