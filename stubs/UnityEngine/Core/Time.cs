// Stand-in for the Unity engine (not Unity's code): Time, advanced once per frame by the player loop.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled;
        static float s_Scale = 1f;

        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => s_Scale;
            set
            {
                if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                s_Scale = value;
            }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // Unlike Unity, which caps deltaTime at Time.maximumDeltaTime, the frame's dt is used
            // here without any cap.
            deltaTime = dt * s_Scale;
            s_Unscaled += dt;
            s_Time += deltaTime;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = 0;
            s_Scale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }
}
