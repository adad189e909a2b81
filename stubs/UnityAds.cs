// Stand-in for the Unity Ads SDK, not the SDK: no network; a placement is ready once initialised, showing
// it is reported to the host, and it ends finished on the next frame, as the SDK's callback would.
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
        internal static bool initialized;

        public static void Initialize(string gameId, bool testMode) => initialized = true;

        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Engine.Report("ad Unity Ads rewarded video shown");
            Engine.Post(() => showOptions.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}
