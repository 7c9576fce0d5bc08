using UnityEngine;

namespace RENNOTIA.Native
{
    public class Storage
    {
        /// <summary>
        /// Get the internal data path. This will return an empty string on other platforms.
        /// </summary>
        public static string GetInternalStoragePath()
        {
            string dataPath = string.Empty;
            
#if UNITY_ANDROID
            using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaObject filesDir = activity.Call<AndroidJavaObject>("getFilesDir"))
                    {
                        dataPath = filesDir.Call<string>("getCanonicalPath");
                    }
                }
            }
#endif
            return dataPath;
        }
        
        /// <summary>
        /// Get the external data path. This will return an empty string on other platforms.
        /// </summary>
        public static string GetExternalStoragePath()
        {
            string externalPath = string.Empty;
            
#if UNITY_ANDROID
            try
            {
                using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        using (AndroidJavaObject filesDir = activity.Call<AndroidJavaObject>("getExternalFilesDir", (string) null))
                        {
                            externalPath = filesDir.Call<string>("getAbsolutePath");
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                RENNOTIA.Debugging.Debug.Log("Error fetching native Android external storage dir: " + e.Message);
            }
#endif
            return externalPath;
        }
    }
}
