// Stand-in for the ad service: a rewarded video is always ready and finishes at once;
// interstitials and banners only print that they show or hide.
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
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions showOptions = null)
        {
            Console.WriteLine("ad: " + placementId);
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }

        public static class Banner
        {
            public static void Show(string placementId)
            {
                Console.WriteLine("banner: show");
            }

            public static void Hide()
            {
                Console.WriteLine("banner: hide");
            }
        }
    }
}
