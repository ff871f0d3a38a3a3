using UnityEngine;

namespace ZentaBex{
	/// <summary>
	/// A scene script with one instance; the last one to wake is the instance.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

		public static T Instance { get; private set; }

		protected virtual void Awake(){
			Instance = this as T;
		}
	}
}
