// Stands in for showing ads with Unity Ads (UnityEngine.Advertisements), a plain stand-in: no ad is shown here.
// Show reports at once how the ad ended: not finished (Failed) unless the setting ARMORBLITZ_AD_RESULT or a test's own
// call set the outcome.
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
        // The setting ARMORBLITZ_AD_RESULT (Finished, Skipped or Failed) says how ads end on this machine; default Failed.
        static ShowResult outcome = Enum.TryParse(Environment.GetEnvironmentVariable("ARMORBLITZ_AD_RESULT"), true, out ShowResult r) ? r : ShowResult.Failed;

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
