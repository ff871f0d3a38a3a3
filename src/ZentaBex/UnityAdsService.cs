using UnityEngine;
using UnityEngine.Monetization;
using System.Collections;

namespace ZentaBex{

	public class UnityAdsService : MonoBehaviour {

		[Header("Android")]
		[Tooltip("Unity Game Id")]
		public string AndroidGameId;

		[Header("IOS")]
		[Tooltip("Unity Game Id")]
		public string IOSGameId;


        public bool testMode = true;

		private string placementId="video";
		private ShowAdFinishCallback finishCallback;
		private bool showingRewardAd=false;

		public void Start(){

			Debug.Log ("-Unity Ads: Start");

			#if UNITY_IPHONE
			string gameId = IOSGameId;
			#else
			string gameId = AndroidGameId;
			#endif

			if (string.IsNullOrEmpty (gameId)) {
				Debug.LogWarning ("-[ZENTABEX] Unity Ads: Game Id is empty");
				return;
			}	

			if (Monetization.isSupported) {
				Monetization.Initialize (gameId, testMode);
			}
		}

		public void ShowNonRewarded(string placementId, ShowAdFinishCallback finishCallback){

			if (string.IsNullOrEmpty (placementId)) {
				Debug.LogWarning ("-[ZENTABEX] Unity Ads: PlacementId is not setted");
				return;
			}

			if (!Monetization.isInitialized) {
				Debug.LogWarning ("-[ZENTABEX] Unity Ads: Can't load an Non Rewarded AD, UnityAds not initialized");
				return;
			}

			Debug.Log ("-[ZENTABEX] Unity Ads: Start Non Reward ("+placementId+")");
			this.placementId = placementId;
			this.finishCallback =finishCallback;
			this.showingRewardAd = false;

			StartCoroutine(ShowAdWhenReady());

		}

		private IEnumerator ShowAdWhenReady () {
			while (!Monetization.IsReady (placementId)) {
				yield return new WaitForSeconds(0.25f);
			}

			ShowAdPlacementContent ad = Monetization.GetPlacementContent (placementId) as ShowAdPlacementContent;

			if (ad != null) {
				AnalyticsService.AdStartShow (false);
				ad.Show (HandleShowResult);
			}
		}


		public void ShowRewarded(string placementId, ShowAdFinishCallback finishCallback){

			if (string.IsNullOrEmpty (placementId)) {
				Debug.LogWarning ("-[ZENTABEX] Unity Ads: PlacementId is not setted");
				return;
			}

			if (!Monetization.isInitialized) {
				Debug.LogWarning ("-[ZENTABEX] Unity Ads: Can't load an Rewarded AD, UnityAds not initialized");
				return;
			}

			// The ad is asked for again once its placement is ready.
			if (!Monetization.IsReady (placementId)) {
				StartCoroutine(ShowRewardedWhenReady(placementId, finishCallback));
				return;
			}

			this.finishCallback =finishCallback;
			this.showingRewardAd = true;
			Debug.Log ("-[ZENTABEX] Unity Ads: Start Reward ("+placementId+")");
			AnalyticsService.AdStartShow (true);
			var showAdCallbacks = new ShowAdCallbacks {
				finishCallback =HandleShowResult
			};
			(Monetization.GetPlacementContent (placementId) as ShowAdPlacementContent).Show (showAdCallbacks);
		}

		private IEnumerator ShowRewardedWhenReady (string placementId, ShowAdFinishCallback finishCallback) {
			while (!Monetization.IsReady (placementId)) {
				yield return new WaitForSeconds(0.25f);
			}

			ShowRewarded (placementId, finishCallback);
		}

		void HandleShowResult (ShowResult result)
		{
			switch (result) {
			case ShowResult.Finished:
				Debug.Log ("-[ZENTABEX] Unity Ads: The ad was successfully show");
				AnalyticsService.AdFinishShow (showingRewardAd);
				if (showingRewardAd) {
					AnalyticsService.AdCompleteAdAction (true);
				}
				break;
			case ShowResult.Skipped:
				AnalyticsService.AdSkiped (showingRewardAd);
				Debug.Log ("-[ZENTABEX] Unity Ads: The ad was skipped before reaching the end.");
				break;
			case ShowResult.Failed:
				AnalyticsService.AdSkiped (showingRewardAd);
				Debug.Log ("-[ZENTABEX] Unity Ads: The ad failed to be shown.");
				break;
			}

			// Launch custom method
			if (this.finishCallback != null) {
				this.finishCallback (result);
				this.finishCallback = null;
			}
		}
	}

}
// END NAMESPACE
