// Stand-in for the Unity engine: Debug (log lines to standard error).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// No stack trace or context object is kept, unlike an entry in Unity's console.
    /// </summary>
    public static class Debug
    {
        private static void Write(string parLevel, object parMessage)
        {
            Console.Error.WriteLine(parLevel + (parMessage == null ? "Null" : Convert.ToString(parMessage, CultureInfo.InvariantCulture)));
        }

        public static void Log(object parMessage) { Write("", parMessage); }
        public static void LogWarning(object parMessage) { Write("Warning: ", parMessage); }
        public static void LogError(object parMessage) { Write("Error: ", parMessage); }
        public static void LogWarningFormat(string parFormat, params object[] parArgs) { Write("Warning: ", string.Format(parFormat, parArgs)); }
        public static void LogException(Exception parException) { Write("Exception: ", parException); }
    }
}
