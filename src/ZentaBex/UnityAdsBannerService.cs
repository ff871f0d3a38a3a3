using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;

namespace ZentaBex{
	public class UnityAdsBannerService : MonoBehaviour {

		[Header("Android")]
		[Tooltip("Unity Game Id")]
		public string AndroidGameId;

		[Header("IOS")]
		[Tooltip("Unity Game Id")]
		public string IOSGameId;

		[Tooltip("Banner placement Id")]
		public string bannerPlacementId="";

        public bool testMode = true;

		public void Start(){

			if (string.IsNullOrEmpty (bannerPlacementId)) {
				Debug.LogWarning ("-[ZENTABEX] Unity Banner: Banner Placement Id is empty");
				return;
			}

			Debug.Log ("-[ZENTABEX] Unity Banner: Start");

			#if UNITY_IPHONE
			string gameId = IOSGameId;
			#else
			string gameId = AndroidGameId;
			#endif

			if (string.IsNullOrEmpty (gameId)) {
				Debug.LogWarning ("-[ZENTABEX] Unity Banner: Game Id is empty");
				return;
			}

			Advertisement.Initialize(gameId, testMode);

			StartCoroutine(ShowBannerWhenReady());
		}

		IEnumerator ShowBannerWhenReady()
		{
			while (!Advertisement.IsReady(bannerPlacementId))
			{
				yield return new WaitForSeconds(0.5f);
			}

			Advertisement.Banner.Show (bannerPlacementId);
		}

	}
}
