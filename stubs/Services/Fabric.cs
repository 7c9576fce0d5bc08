// Stand-in for the Fabric analytics and crash-report services (Fabric.Answers, Fabric.Crashlytics),
// not the real services: nothing is sent anywhere; Crashlytics calls are recorded for the host to read.
using System.Collections.Generic;

namespace Fabric.Answers
{
    public class Answers
    {
        public static void LogLevelStart(string level, Dictionary<string, object> customAttributes = null)
        {
        }

        public static void LogLevelEnd(string level, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null)
        {
        }
    }
}

namespace Fabric.Crashlytics
{
    public class Crashlytics
    {
        /// <summary>Host side: the log lines and key values recorded.</summary>
        public static readonly List<string> s_log = new List<string>();
        public static readonly Dictionary<string, string> s_keyValues = new Dictionary<string, string>();

        public static void Log(string message)
        {
            s_log.Add(message);
        }

        public static void SetKeyValue(string key, string value)
        {
            s_keyValues[key] = value;
        }
    }
}
