// Stand-in for VoxelBusters.NativePlugins.GameServices (Native Plugins asset): there is no game service here, so the local player signs in (LocalUser) but every report and view answers with an error.
namespace VoxelBusters.NativePlugins
{
    public delegate void GameServiceViewClosed(string _error);

    public enum eLeaderboardTimeScope
    {
        ALL_TIME
    }

    public class GameServices
    {
        internal const string NoServiceError = "No game service on this device.";

        private readonly LocalUser _localUser = new LocalUser();

        public LocalUser LocalUser
        {
            get { return _localUser; }
        }

        /// <summary>
        /// The callback runs inside this call, before it returns; the plugin answers later, once
        /// the platform service replies.
        /// </summary>
        public void ReportProgressWithGlobalID(string _achievementGID, double _progressPoints, Achievement.ReportProgressCompletion _onCompletion)
        {
            if (_onCompletion != null)
            {
                _onCompletion(false, NoServiceError);
            }
        }

        public void ReportScoreWithGlobalID(string _leaderboardGID, long _score, Score.ReportScoreCompletion _onCompletion)
        {
            if (_onCompletion != null)
            {
                _onCompletion(false, NoServiceError);
            }
        }

        public void ShowAchievementsUI(GameServiceViewClosed _onCompletion)
        {
            if (_onCompletion != null)
            {
                _onCompletion(NoServiceError);
            }
        }

        public void ShowLeaderboardUIWithGlobalID(string _leaderboardGID, eLeaderboardTimeScope _timeScope, GameServiceViewClosed _onCompletion)
        {
            if (_onCompletion != null)
            {
                _onCompletion(NoServiceError);
            }
        }
    }
}
