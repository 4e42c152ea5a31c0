// Stand-in for UnityEngine.Time (Unity can't be had here): game time advanced by Engine.Step in fixed steps.
namespace UnityEngine
{
    public static class Time
    {
        private const float FixedStep = 0.02f;

        /// <summary>Frames completed so far; each Step adds one at its end.</summary>
        public static int frameCount { get; internal set; }

        internal static double Now => frameCount * (double)FixedStep;

        public static float deltaTime => FixedStep;

        public static float fixedDeltaTime => FixedStep;

        /// <summary>Game time: there is no wall clock in the stand-in loop.</summary>
        public static float realtimeSinceStartup => (float)Now;
    }
}
