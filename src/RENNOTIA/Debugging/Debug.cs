using Fabric.Crashlytics;

namespace RENNOTIA.Debugging
{
    public class Debug
    {
        public static void Log(string message)
        {
            if (Debug.IsDebugBuild())
            {
                UnityEngine.Debug.Log(message);
            }
        }

        /// <summary>
        /// Log a crashlytics message. Use this as a cross build way of log crashlytics
        /// messages.
        /// </summary>
        /// <param name="message"></param>
        public static void LogCrashlytics(string message)
        {
            Crashlytics.Log(message);
        }

        /// <summary>
        /// Use this as a cross build way of setting custom keys for crashlytics.
        /// </summary>
        /// <param name="value"></param>
        public static void SetCrashlyticsKeyValue(string key, string value)
        {
            Crashlytics.SetKeyValue(key, value);
        }

        public static bool IsDebugBuild()
        {
#if DEBUG_BUILD
            return true;
#endif
            return false;
        }

        public static bool IsScreenshotMode()
        {
#if SCREENSHOT_MODE
            return true;
#endif
            return false;
        }
    }
}
