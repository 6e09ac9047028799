/*
 * Schedules two device-local notifications through the VoxelBusters native plugin: a one-time
 * "hearts regained" alert timed to when lives refill, and a monthly repeating reminder that first
 * fires a day later. Each scheduler first cancels the notification whose ID it saved in
 * PlayerPrefs last time, then saves the new ID, so this code leaves at most one of each kind
 * pending. Start and every pause or resume move the reminder forward, while the lives alert is
 * only set on pause, and quitting is handled as a pause. Both honour the "NotificationOn"
 * preference, which defaults to on.
 */
using System;
using PlayerPrefs = PreviewLabs.PlayerPrefs;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class LocalNotificationService : SolvaraMonoSingleton<LocalNotificationService> {

    /// <summary>
    /// PlayerPrefs keys that keep each pending notification's ID between runs so it can be
    /// cancelled later.
    /// </summary>
    private const string livesNotificationIdKey = "LivesNotificationId";
    private const string miaNotificationIdKey = "MIANotificationId";
    
    void Start() {
        DontDestroyOnLoad(gameObject);

        ScheduleMIANotification();        
    }

    void OnApplicationPause(bool pause) {
        // Runs on both pause and resume, so the reminder always fires a day after the app was last
        // sent to the background or brought back.
        ScheduleMIANotification();

        if (pause) {
            ScheduleLivesNotification();
        }
    }

    void OnApplicationQuit() {
        // Quitting takes the same path as a pause, so both notifications are rescheduled on exit.
        OnApplicationPause(true);
    }

    void ScheduleLivesNotification() {
        string notificationId = PlayerPrefs.GetString(livesNotificationIdKey);
        // Cancelling comes before the on/off and full-lives checks, so an outdated alert is
        // cleared even when no new one will be scheduled.
        if (notificationId != null) {
            NPBinding.NotificationService.CancelLocalNotification(notificationId);
        }

        int isNotificationOn = PlayerPrefs.GetInt("NotificationOn", 1/*default*/);
        // A stored value below 1 means notifications are switched off.
        if (isNotificationOn < 1) {
            return;
        }
        
        // With 5 or more lives there is no refill to announce.
        if (UserDataManager.Instance.Data.Lives >= 5) {
            return;
        }
        int livesGap = 5 - UserDataManager.Instance.Data.Lives;
        // The next life's interval started at LastTimeLifeWasGained, so the time already past counts.
        int secondsToFutureDate = livesGap * GameGlobals.TimeBeforeNewLifeIsGenerated - (GeneralService.Instance.TryGetServerTime - UserDataManager.Instance.Data.LastTimeLifeWasGained);
        // Elapsed time comes from the server clock, but the fire date is anchored to the device's
        // local clock.
        DateTime nxtDateTime = DateTime.Now.AddSeconds(secondsToFutureDate);
        
        // Specify repeat interval        
        eNotificationRepeatInterval repeatInterval = eNotificationRepeatInterval.NONE;
        
        // iOS properties        
        CrossPlatformNotification.iOSSpecificProperties _iOSProperties = new CrossPlatformNotification.iOSSpecificProperties();
        _iOSProperties.HasAction = true;
        _iOSProperties.AlertAction = "Alert";
        
        // Android properties
        CrossPlatformNotification.AndroidSpecificProperties _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
        _androidProperties.ContentTitle = Application.productName;
        _androidProperties.TickerText = "You have regained all your hearts! <3";

        // Now create actual local notification and assign corresponding properties to it
        // Please note that some of the properties needs to be setup using specific properties through 'CrossPlatformNotification' instead of what exists in root
        CrossPlatformNotification _localNotif = new CrossPlatformNotification();    
        
        _localNotif.AlertBody               = "You have regained all your hearts! <3";
        _localNotif.FireDate                = nxtDateTime;
        _localNotif.RepeatInterval          = repeatInterval;        
        _localNotif.iOSProperties           = _iOSProperties;
        _localNotif.AndroidProperties       = _androidProperties;                       
        
        // Schedule local notification
        NPBinding.NotificationService.ScheduleLocalNotification(_localNotif);

        // The ID is saved and flushed straight away so the next call can cancel this alert even if
        // the app is killed afterwards.
        PlayerPrefs.SetString(livesNotificationIdKey, _localNotif.GetNotificationID());
        PlayerPrefs.Save();
    }

    public void ScheduleMIANotification() {
        string notificationId = PlayerPrefs.GetString(miaNotificationIdKey);
        if (notificationId != null) {
            NPBinding.NotificationService.CancelLocalNotification(notificationId);
        }

        int isNotificationOn = PlayerPrefs.GetInt("NotificationOn", 1/*default*/);
        if (isNotificationOn < 1) {
            return;
        }

        // 86400 seconds is 24 hours after the current pause, resume or start.
        DateTime nxtDateTime = DateTime.Now.AddSeconds(86400);
        
        // Specify repeat interval        
        eNotificationRepeatInterval repeatInterval = eNotificationRepeatInterval.MONTH;
        
        // iOS properties        
        CrossPlatformNotification.iOSSpecificProperties _iOSProperties = new CrossPlatformNotification.iOSSpecificProperties();
        _iOSProperties.HasAction = true;
        _iOSProperties.AlertAction = "Alert";
        
        // Android properties
        CrossPlatformNotification.AndroidSpecificProperties _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
        _androidProperties.ContentTitle = Application.productName;
        _androidProperties.TickerText = "Take a break! Play Spellwords!";

        // Now create actual local notification and assign corresponding properties to it
        // Please note that some of the properties needs to be setup using specific properties through 'CrossPlatformNotification' instead of what exists in root
        CrossPlatformNotification _localNotif = new CrossPlatformNotification();    
        
        _localNotif.AlertBody               = "Take a break! Play Spellwords!";
        _localNotif.FireDate                = nxtDateTime;
        _localNotif.RepeatInterval          = repeatInterval;        
        _localNotif.iOSProperties           = _iOSProperties;
        _localNotif.AndroidProperties       = _androidProperties;                       
        
        // Schedule local notification
        NPBinding.NotificationService.ScheduleLocalNotification(_localNotif);

        PlayerPrefs.SetString(miaNotificationIdKey, _localNotif.GetNotificationID());
        PlayerPrefs.Save();
    }    
}
