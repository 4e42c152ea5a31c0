// Stand-in for UnityEngine's Random (Unity can't be had here): only what the scripts call, plus the host's seed hook.
namespace UnityEngine
{
    public static class Random
    {
        // 2^24: a float has 24 bits of mantissa, so k / 2^24 for k in [0, 2^24] is exact and reaches 1.
        private const int FloatSteps = 1 << 24;

        private static System.Random generator = new System.Random();

        /// <summary>Host hook: restarts the sequence from seed, so a run can be repeated.</summary>
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            float t = generator.Next(0, FloatSteps + 1) / (float)FloatSteps;
            return min + (max - min) * t;
        }

        /// <summary>An int in [min, max), the top excluded; min when the range is empty.</summary>
        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }
    }
}
