// Stand-in for the Unity engine: Screen (a 1080x1920 portrait phone), Application (not mobile, not the
// editor) and SystemLanguage.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 440f; } }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        LinuxPlayer = 13,
        Android = 11
    }

    public static class Application
    {
        public static bool isMobilePlatform { get { return false; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string version = "1.0";
        public static string productName = "Game";
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int targetFrameRate = 60;
        public static string persistentDataPath { get { return AppContext.BaseDirectory; } }
        public static void Quit() { }
        public static void OpenURL(string parUrl) { Debug.Log("OpenURL " + parUrl); }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23,
        Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
    }
}
