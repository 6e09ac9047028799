// Stand-in for GameAnalyticsSDK.GameAnalytics (GameAnalytics SDK): each event is logged as one line instead of being sent.
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Start is value 0 in this stub, unlike the SDK's enum, whose 0 is Undefined.
    /// </summary>
    public enum GAProgressionStatus
    {
        Start,
        Complete
    }

    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
            Log("design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Log("design " + eventName + " = " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Log("progression " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Log("progression " + progressionStatus + " " + progression01 + " score " + score);
        }

        private static void Log(string line)
        {
            Debug.Log("GameAnalytics: " + line);
        }
    }
}
