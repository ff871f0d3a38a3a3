/*
 * Declares a plain class, not a component, with no members.
 */
using UnityEngine;

namespace ZentaBex{
	public class HNPurchaseRepository 
	{
	}
}
