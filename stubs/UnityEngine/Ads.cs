// Stand-in for Unity Ads and the Standard Assets image effect, not their code. No ad network is
// reached: an ad is never ready, and Show reports Failed, unless a test's own call sets both.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public string gamerSid { get; set; }
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool ready;
        static ShowResult result = ShowResult.Failed;

        public static bool debugMode { get; set; }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId) { isInitialized = true; }

        public static bool IsReady(string placementId) { return ready; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult shown = ready ? result : ShowResult.Failed;
            ready = false;
            showOptions?.resultCallback?.Invoke(shown);
        }

        // For a test alone: makes the next ad ready and chooses what its Show reports.
        public static void SetReadyForTest(ShowResult nextResult)
        {
            ready = true;
            result = nextResult;
        }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    // A camera effect: nothing is drawn here, so it only holds its enabled flag.
    public class VignetteAndChromaticAberration : UnityEngine.MonoBehaviour { }
}
