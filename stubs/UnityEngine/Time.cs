// Stand-in for the engine's Time (UnityEngine): game time advanced by EngineHost.Step in fixed frames.
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        internal static float levelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float frame)
        {
            frameCount++;
            realtimeSinceStartup += frame;
            deltaTime = frame * scale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            scale = 1f;
            levelLoadTime = 0f;
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }
}
