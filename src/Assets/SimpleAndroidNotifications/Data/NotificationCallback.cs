using UnityEngine;

namespace Assets.SimpleAndroidNotifications.Data
{
    /// <summary>
    /// Plain data for a notification callback: ID and optional data.
    /// </summary>
    public class NotificationCallback
    {
        /// <summary>
        /// Callback notification ID.
        /// </summary>
        public int Id;
        /// <summary>
        /// Optional callback notification data. 
        /// </summary>
        public string Data;
    }
}
