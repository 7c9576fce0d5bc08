// Stand-in for the Unity Ads service (UnityEngine.Advertisements), not the real service: no ads are
// fetched or shown. An ad is "ready" only when the host (an example or test) says so.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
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

        /// <summary>Host side: the outcome a shown ad reports (the viewer watched it to the end, unless set).</summary>
        public static ShowResult s_resultForTests = ShowResult.Finished;

        public static bool IsReady()
        {
            return s_readyForTests;
        }

        /// <summary>
        /// "Shows" the ad at once: the callback gets the host's chosen outcome when an ad is ready,
        /// Failed otherwise.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = s_readyForTests ? s_resultForTests : ShowResult.Failed;
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }
    }
}
