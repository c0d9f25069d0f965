// Stand-in for the Unity engine (not Unity's code): Random, one shared generator for the whole game.

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        const int FloatSteps = 1 << 24;

        public static void InitState(int seed) => rng = new System.Random(seed);

        // 0..1, both ends included.
        public static float value => rng.Next(0, FloatSteps + 1) / (float)FloatSteps;

        // min included, max excluded; equal bounds give min; reversed bounds give a value in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
            return rng.Next(maxExclusive, minInclusive) + 1;
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }
}
