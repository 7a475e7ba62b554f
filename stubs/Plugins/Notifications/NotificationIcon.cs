// Stand-in for Simple Android Notifications: Enums.NotificationIcon.
namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon
    {
        Bell
    }
}
