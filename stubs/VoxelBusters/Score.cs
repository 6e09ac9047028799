// Stand-in for VoxelBusters.NativePlugins.Score (Native Plugins asset): only its completion delegate is used.
namespace VoxelBusters.NativePlugins
{
    public class Score
    {
        public delegate void ReportScoreCompletion(bool _success, string _error);
    }
}
