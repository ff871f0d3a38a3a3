// Stand-in for Unity Ads monetization (UnityEngine.Monetization): Initialize makes placements
// ready; a shown ad plays through and reports ShowResult.Finished.
namespace UnityEngine.Monetization
{
    public enum ShowResult { Failed, Skipped, Finished }

    public delegate void ShowAdFinishCallback(ShowResult result);

    public class ShowAdCallbacks
    {
        public ShowAdFinishCallback finishCallback;
    }

    public class PlacementContent
    {
        internal string placementId;
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        public void Show(ShowAdFinishCallback finishCallback)
        {
            Debug.Log("Monetization.Show " + placementId);
            if (finishCallback != null) finishCallback(ShowResult.Finished);
        }

        public void Show(ShowAdCallbacks showAdCallbacks) { Show(showAdCallbacks == null ? null : showAdCallbacks.finishCallback); }
    }

    public static class Monetization
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; internal set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("Monetization.Initialize " + gameId + " test " + testMode);
            isInitialized = true;
        }

        /// <summary>
        /// Here any placement id counts as ready once initialised. In Unity Ads, a placement is
        /// ready only after its content has loaded.
        /// </summary>
        public static bool IsReady(string placementId) { return isInitialized; }

        public static PlacementContent GetPlacementContent(string placementId)
        {
            return isInitialized ? new ShowAdPlacementContent { placementId = placementId } : null;
        }
    }
}
