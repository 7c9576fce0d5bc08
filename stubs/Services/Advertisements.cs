// Stand-in for the Unity Ads service (UnityEngine.Advertisements), not the real service: no ads are
// fetched or shown. An ad is "ready" only when the host (an example or test) says so.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed = 0,
        Finished = 2
    }

    public class ShowOptions
    {
        /// <summary>Called with the outcome once the ad is over.</summary>
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Host side: whether an ad is ready to show (none is, unless set).</summary>
        public static bool s_readyForTests;

        public static bool IsReady()
        {
            return s_readyForTests;
        }

        /// <summary>
        /// "Shows" the ad at once: the callback gets Finished (the viewer watched it to the end) when
        /// an ad is ready, Failed otherwise.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = s_readyForTests ? ShowResult.Finished : ShowResult.Failed;
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }
    }
}
