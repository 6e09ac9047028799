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
        // Counted in double, as the engine's clock is, so long waits don't drift.
        static double realtime;
        public static float realtimeSinceStartup { get { return (float)realtime; } }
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
            realtime += frame;
            deltaTime = frame * scale;
            time += deltaTime;
        }

        // In the background no frame runs, but real time passes.
        internal static void AdvanceRealtime(float seconds)
        {
            realtime += seconds;
        }

        internal static void Reset()
        {
            startedAt = DateTimeOffset.UtcNow;
            scale = 1f;
            levelLoadTime = 0f;
            time = deltaTime = 0f;
            realtime = 0;
            frameCount = 0;
        }
    }
}
