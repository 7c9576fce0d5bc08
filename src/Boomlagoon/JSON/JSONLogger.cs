/*
 * Routes the JSON library's messages to Unity's console, sending plain messages to Debug.Log and
 * errors to Debug.LogError.
 */
using UnityEngine;

namespace Boomlagoon.JSON
{
    internal static class JSONLogger
    {
        #region Public methods

        public static void Log(string str)
        {
            Debug.Log(str);
        }

        public static void Error(string str)
        {
            Debug.LogError(str);
        }

        #endregion
    }

}
