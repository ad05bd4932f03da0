// Stand-in for the Unity Ads SDK's legacy API (UnityEngine.Advertisements: Advertisement, ShowOptions,
// ShowResult; not available here). It shows no ad: IsReady() is false and Show reports Failed to the
// resultCallback, so no view is ever finished. Only a test's own call may change that:
//   Advertisement.testViewFinishes = true   IsReady() is true and Show reports Finished
// EngineHost.Reset sets it back to false.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool testViewFinishes;

        public static bool IsReady() => testViewFinishes;

        public static void Show(string placementId, ShowOptions showOptions) =>
            showOptions?.resultCallback?.Invoke(testViewFinishes ? ShowResult.Finished : ShowResult.Failed);
    }
}
