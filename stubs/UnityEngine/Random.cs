// Stand-in for Unity's engine (headless): Random, a seeded xorshift128 generator.
namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random() { InitState(0); }

        public static void InitState(int seed)
        {
            // Spread the seed over the four words (never all zero).
            uint x = (uint)seed;
            s0 = x = x * 1812433253u + 1u;
            s1 = x = x * 1812433253u + 1u;
            s2 = x = x * 1812433253u + 1u;
            s3 = x * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (Next() & 0x7FFFFFu) / (float)0x7FFFFF;

        /// <summary>[min, max] for floats (inclusive).</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>[min, max) for ints; returns <paramref name="min"/> when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return min + (int)(Next() % (uint)(max - min));
        }
    }
}
