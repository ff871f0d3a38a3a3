/*
 * Declares an empty serializable base class for purchase item types.
 */
using System;

namespace ZentaBex{
	[Serializable]
	public class HNPurchaseItem{
	}
}
