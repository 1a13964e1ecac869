// Stand-in for the Unity engine's Random: the draws of one System.Random, which InitState seeds afresh.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random shared = new System.Random();

        // Starts the draws afresh from the seed: the same seed gives the same draws.
        public static void InitState(int seed) => shared = new System.Random(seed);

        // 0..1, both ends included.
        public static float value => shared.Next(0, 16777217) / 16777216f;

        // min included, max excluded; when max is below min, the range runs (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return shared.Next(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive)
                return shared.Next(maxExclusive + 1, minInclusive + 1);
            return minInclusive;
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;
    }
}
