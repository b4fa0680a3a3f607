// Stand-in for the Unity engine: Screen (a 1080x1920 portrait phone), Application (not mobile, not the
// editor) and SystemLanguage.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Application
    {
        public static bool isMobilePlatform { get { return false; } }
        public static bool isEditor { get { return false; } }
    }

    public enum SystemLanguage
    {
        English = 10
    }
}
