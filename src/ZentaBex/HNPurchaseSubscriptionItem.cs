/*
 * Serializable purchase item holding separate subscription product identifiers for the Apple App
 * Store and Google Play, set in the Inspector.
 */
using System;
using UnityEngine;

namespace ZentaBex{
	[Serializable]
	public class HNPurchaseSubscriptionItem : HNPurchaseItem{

		[Tooltip("Apple App Store-specific product identifier for the subscription product.")]
		public string appleStoreSubscriptionId;
		[Tooltip("Google Play Store-specific product identifier subscription product.")]
		public string googlePlaySubscriptionId;
	}
}
