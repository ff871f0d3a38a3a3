// Stand-in for Unity Ads banners (UnityEngine.Advertisements): Initialize makes ads ready; a shown
// banner writes one log line.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        internal static bool initialized;

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("Advertisement.Initialize " + gameId + " test " + testMode);
            initialized = true;
        }

        public static bool IsReady(string placementId) { return initialized; }

        public static class Banner
        {
            public static void Show(string placementId) { Debug.Log("Advertisement.Banner.Show " + placementId); }
        }
    }
}
