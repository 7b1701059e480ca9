/*
 * Stand-in for UnityEngine.Time: each frame of the Engine driver advances the clock by 1/60 s,
 * scaled by timeScale; the unscaled and real-time clocks advance by the same 1/60 s unscaled.
 */
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Length of one frame of the stand-in's player loop.</summary>
        public const float FRAME_SECONDS = 1f / 60f;

        internal static double s_time;
        internal static double s_realtime;
        internal static double s_fixedTime;
        internal static double s_levelLoadTime;
        private static float s_deltaTime;
        private static float s_unscaledDeltaTime;
        private static int s_frameCount;

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float time
        {
            get { return (float)s_time; }
        }

        public static float deltaTime
        {
            get { return Engine.s_stage == Engine.Stage.Fixed ? fixedDeltaTime : s_deltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_unscaledDeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_realtime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(s_time - s_levelLoadTime); }
        }

        public static int frameCount
        {
            get { return s_frameCount; }
        }

        internal static void Advance()
        {
            s_frameCount++;
            s_unscaledDeltaTime = FRAME_SECONDS;
            s_deltaTime = FRAME_SECONDS * timeScale;
            s_time += s_deltaTime;
            // Real time here moves by a fixed 1/60 s per frame the driver runs, not by the wall
            // clock as Unity's realtimeSinceStartup does.
            s_realtime += FRAME_SECONDS;
        }

        internal static void LevelLoaded()
        {
            s_levelLoadTime = s_time;
        }

        internal static void Restart()
        {
            s_time = s_realtime = s_fixedTime = s_levelLoadTime = 0;
            s_deltaTime = s_unscaledDeltaTime = 0f;
            s_frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
