// Stand-in for VoxelBusters.NativePlugins.NPBinding (Native Plugins asset): the entry to the game services and local notifications.
namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        private static readonly GameServices _gameServices = new GameServices();
        private static readonly NotificationService _notificationService = new NotificationService();

        public static GameServices GameServices
        {
            get { return _gameServices; }
        }

        public static NotificationService NotificationService
        {
            get { return _notificationService; }
        }
    }
}
