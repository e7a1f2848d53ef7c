// Stand-in for Unity's Time: clocks advanced by StandIn.Engine by a fixed step per frame (deterministic).
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD, fixedTimeD, levelLoadTimeD;
        internal static float frameDelta, unscaledFrameDelta;
        internal static bool inFixedStep;
        internal static int frames;
        static float timeScaleField = 1f;
        static float fixedDeltaField = 0.02f;

        public static float time => (float)(inFixedStep ? fixedTimeD : timeD);
        public static double timeAsDouble => inFixedStep ? fixedTimeD : timeD;
        public static float deltaTime => inFixedStep ? fixedDeltaField : frameDelta;
        public static float unscaledTime => (float)unscaledTimeD;
        public static float unscaledDeltaTime => unscaledFrameDelta;
        public static float fixedTime => (float)fixedTimeD;
        public static float fixedUnscaledDeltaTime => fixedDeltaField;
        public static float fixedDeltaTime { get => fixedDeltaField; set => fixedDeltaField = value > 0.0001f ? value : 0.0001f; }
        public static float timeScale
        {
            get => timeScaleField;
            set { if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; } timeScaleField = value; }
        }
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static double realtimeSinceStartupAsDouble => unscaledTimeD;
        public static float timeSinceLevelLoad => (float)((inFixedStep ? fixedTimeD : timeD) - levelLoadTimeD);
        public static int frameCount => frames;
        public static float smoothDeltaTime => frameDelta;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int captureFramerate { get; set; }
        public static bool inFixedTimeStep => inFixedStep;

        internal static void ResetClocks()
        {
            timeD = unscaledTimeD = fixedTimeD = levelLoadTimeD = 0;
            frameDelta = unscaledFrameDelta = 0f;
            inFixedStep = false;
            frames = 0;
            timeScaleField = 1f;
            fixedDeltaField = 0.02f;
        }
    }
}
