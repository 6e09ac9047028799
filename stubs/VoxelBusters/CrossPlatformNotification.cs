// Stand-in for VoxelBusters.NativePlugins.CrossPlatformNotification (Native Plugins asset): the data of one local notification.
using System;

namespace VoxelBusters.NativePlugins
{
    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
        }

        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        // Set by NotificationService.ScheduleLocalNotification.
        internal string NotificationID { get; set; }

        // The id given when it was scheduled; null before that.
        public string GetNotificationID()
        {
            return NotificationID;
        }
    }
}
