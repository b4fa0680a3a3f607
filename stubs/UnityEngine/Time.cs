// Stand-in for the Unity engine: Time, advanced by the host's frame loop (fixed frame length).
namespace UnityEngine
{
    public static class Time
    {
        internal static double vTime;
        internal static double vRealTime;
        private static float vTimeScale = 1f;
        private static float vDeltaTime;

        public static float time { get { return (float)vTime; } }
        public static float unscaledTime { get { return (float)vRealTime; } }
        public static float realtimeSinceStartup { get { return (float)vRealTime; } }
        public static float deltaTime { get { return vDeltaTime; } }
        public static float unscaledDeltaTime { get { return EngineHost.FrameDeltaTime; } }
        public static float fixedDeltaTime { get { return EngineHost.FrameDeltaTime; } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return vTimeScale; }
            set { vTimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            frameCount++;
            vDeltaTime = EngineHost.FrameDeltaTime * vTimeScale;
            vTime += vDeltaTime;
            vRealTime += EngineHost.FrameDeltaTime;
        }

        internal static void Reset()
        {
            vTime = 0;
            vRealTime = 0;
            vTimeScale = 1f;
            vDeltaTime = 0f;
            frameCount = 0;
        }
    }
}
