/*
 * Declares a MonoBehaviour component with no members of its own.
 */
using UnityEngine;

namespace ZentaBex{
	public class PurchaseService : MonoBehaviour
	{
	}
}
