// Stand-in for the Unity engine: Debug (log lines to standard error).
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        private static void Write(string parLevel, object parMessage)
        {
            Console.Error.WriteLine(parLevel + (parMessage == null ? "Null" : Convert.ToString(parMessage, CultureInfo.InvariantCulture)));
        }

        public static void Log(object parMessage) { Write("", parMessage); }
        public static void Log(object parMessage, Object parContext) { Write("", parMessage); }
        public static void LogWarning(object parMessage) { Write("Warning: ", parMessage); }
        public static void LogWarning(object parMessage, Object parContext) { Write("Warning: ", parMessage); }
        public static void LogError(object parMessage) { Write("Error: ", parMessage); }
        public static void LogError(object parMessage, Object parContext) { Write("Error: ", parMessage); }
        public static void LogFormat(string parFormat, params object[] parArgs) { Write("", string.Format(parFormat, parArgs)); }
        public static void LogWarningFormat(string parFormat, params object[] parArgs) { Write("Warning: ", string.Format(parFormat, parArgs)); }
        public static void LogErrorFormat(string parFormat, params object[] parArgs) { Write("Error: ", string.Format(parFormat, parArgs)); }
        public static void LogException(Exception parException) { Write("Exception: ", parException); }
        public static void LogException(Exception parException, Object parContext) { Write("Exception: ", parException); }

        public static void Assert(bool parCondition)
        {
            if (!parCondition)
            {
                LogError("Assertion failed");
            }
        }
        public static void Assert(bool parCondition, object parMessage)
        {
            if (!parCondition)
            {
                LogError(parMessage);
            }
        }
    }
}
