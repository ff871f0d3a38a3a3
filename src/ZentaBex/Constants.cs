/*
 * Lists the app stores the code can target as a nested enum.
 */
using UnityEngine;

namespace ZentaBex{
	public class Constants {
		public enum Stores
		{
			AppleStore,
			GooglePlay,

		};

	}
}
