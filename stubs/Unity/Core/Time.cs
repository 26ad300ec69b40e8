// Part of the Unity engine stand-in: Time (a fixed frame step, advanced by Engine.RunFrame).
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled;
        static float s_TimeScale = 1f;

        public static float time => (float)s_Time;
        public static float deltaTime { get; internal set; } = Engine.Step;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime { get; internal set; } = Engine.Step;
        /// <summary>
        /// Here this follows the stepped unscaled clock, not real elapsed time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
        /// <summary>
        /// Unsmoothed here, unlike Unity.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedTime => (float)s_Time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        internal static double s_LevelLoadTime;

        public static float timeScale
        {
            get => s_TimeScale;
            set
            {
                if (value < 0f || float.IsNaN(value)) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                s_TimeScale = value;
            }
        }

        internal static void Reset()
        {
            s_Time = 0; s_Unscaled = 0; s_LevelLoadTime = 0;
            s_TimeScale = 1f; deltaTime = Engine.Step; unscaledDeltaTime = Engine.Step;
            fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }
}
