// Stand-in for the engine's Random (UnityEngine): one seeded generator, reseeded by EngineHost.Reset.
using System;

namespace UnityEngine
{
    public static class Random
    {
        internal const int DefaultSeed = 12345;
        /// <summary>
        /// Starts from a fixed seed and the .NET generator, so runs repeat; Unity picks a new seed
        /// at each launch and uses its own generator.
        /// </summary>
        static System.Random rng = new System.Random(DefaultSeed);

        internal static void InitState(int seed) { rng = new System.Random(seed); }

        // [0, 1] inclusive
        static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

        public static int Range(int min, int max) { return min >= max ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 v;
                do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude < 1e-4f || v.sqrMagnitude > 1f);
                return v.normalized;
            }
        }
    }
}
