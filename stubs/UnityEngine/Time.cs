// Stand-in for the engine's Time (UnityEngine): game time advanced by EngineHost.Step in fixed frames.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        internal static float levelLoadTime;
        internal static DateTimeOffset startedAt = DateTimeOffset.UtcNow;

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

        // In the background no frame runs, but real time passes.
        internal static void AdvanceRealtime(float seconds)
        {
            realtimeSinceStartup += seconds;
        }

        internal static void Reset()
        {
            startedAt = DateTimeOffset.UtcNow;
            scale = 1f;
            levelLoadTime = 0f;
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }
}
