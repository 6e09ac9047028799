// Stand-in for VoxelBusters.NativePlugins.NotificationService (Native Plugins asset): local notifications kept in memory under ids (no device).
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    public enum eNotificationRepeatInterval
    {
        NONE,
        MONTH
    }

    public class NotificationService
    {
        private readonly Dictionary<string, CrossPlatformNotification> _scheduled = new Dictionary<string, CrossPlatformNotification>();

        // Host-facing: the notifications scheduled and not cancelled.
        public ICollection<CrossPlatformNotification> ScheduledNotifications
        {
            get { return _scheduled.Values; }
        }

        // Gives the notification a new id (unique across runs, as ids are saved) and returns it.
        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            string id = Guid.NewGuid().ToString("N");
            _notification.NotificationID = id;
            _scheduled[id] = _notification;
            return id;
        }

        // An unknown id is ignored.
        public void CancelLocalNotification(string _notificationID)
        {
            if (_notificationID != null)
            {
                _scheduled.Remove(_notificationID);
            }
        }
    }
}
