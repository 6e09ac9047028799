// Stand-in for VoxelBusters.NativePlugins.Achievement (Native Plugins asset): only its completion delegate is used.
namespace VoxelBusters.NativePlugins
{
    public class Achievement
    {
        public delegate void ReportProgressCompletion(bool _success, string _error);
    }
}
