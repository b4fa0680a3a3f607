// Stand-in for the Unity engine: Time, advanced by the host's frame loop (fixed frame length).
namespace UnityEngine
{
    public static class Time
    {
        internal static double vTime;
        private static float vDeltaTime;

        public static float time { get { return (float)vTime; } }
        // No time scale is set, so the real time is the game time.
        public static float realtimeSinceStartup { get { return (float)vTime; } }
        public static float deltaTime { get { return vDeltaTime; } }
        public static float unscaledDeltaTime { get { return EngineHost.FrameDeltaTime; } }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            vDeltaTime = EngineHost.FrameDeltaTime;
            vTime += vDeltaTime;
        }

        internal static void Reset()
        {
            vTime = 0;
            vDeltaTime = 0f;
            frameCount = 0;
        }
    }
}
