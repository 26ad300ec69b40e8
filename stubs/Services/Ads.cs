// Stands in for showing ads with Unity Ads (UnityEngine.Advertisements), a plain stand-in: no ad is shown here.
// Show reports at once how the ad ended: not finished (Failed) unless a test's own call set the outcome.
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
        // Called once with how the ad ended.
        public Action<ShowResult> resultCallback;
    }

    public static partial class Advertisement
    {
        static ShowResult outcome = ShowResult.Failed;

        // For tests only: how the following ads end.
        public static void SetOutcomeForTest(ShowResult result)
        {
            outcome = result;
        }

        // Back to "not finished".
        public static void Reset()
        {
            outcome = ShowResult.Failed;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(outcome);
            }
        }
    }
}
