// Part of the Unity engine stand-in: Random (seedable xorshift128, deterministic).
using System;

namespace UnityEngine
{
    public static class Random
    {
        public const int DefaultSeed = 12345;
        static uint s_X, s_Y, s_Z, s_W;
        static readonly object s_Lock = new object();

        /// <summary>
        /// Unity seeds its generator differently at each start. This stub always begins from
        /// DefaultSeed, so every run yields the same sequence until InitState is called.
        /// </summary>
        static Random() { InitState(DefaultSeed); }

        public static void InitState(int seed)
        {
            lock (s_Lock)
            {
                ulong sm = (ulong)(uint)seed;
                s_X = SplitMix(ref sm); s_Y = SplitMix(ref sm); s_Z = SplitMix(ref sm); s_W = SplitMix(ref sm);
                if ((s_X | s_Y | s_Z | s_W) == 0) s_W = 1;
            }
        }

        static uint SplitMix(ref ulong state)
        {
            ulong z = state += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return (uint)((z ^ (z >> 31)) >> 16);
        }

        static uint Next()
        {
            lock (s_Lock)
            {
                uint t = s_X ^ (s_X << 11);
                s_X = s_Y; s_Y = s_Z; s_Z = s_W;
                s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
                return s_W;
            }
        }

        // [min, max) for ints; when max < min the result lies in (max, min]
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(Next() % (ulong)((long)max - min)));
            return (int)(min - (long)(Next() % (ulong)((long)min - max)));
        }

        // [min, max], both ends inclusive
        public static float Range(float min, float max) => min + (max - min) * value;

        public static float value => (Next() & 0x7FFFFFu) / (float)0x7FFFFF;

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = insideUnitSphere;
                    if (v.sqrMagnitude > 1e-4f) return v.normalized;
                }
            }
        }

        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }
}
