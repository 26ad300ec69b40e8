// Stands in for Unity Ads (UnityEngine.Advertisements); showing an ad is in Ads.cs.
namespace UnityEngine.Advertisements
{
    // No ad service here.
    public static partial class Advertisement
    {
        /// <summary>
        /// Always false here, whereas Unity Ads reports true on the platforms it supports.
        /// </summary>
        public static bool isSupported { get { return false; } }
        public static bool isInitialized { get { return false; } }
    }
}
