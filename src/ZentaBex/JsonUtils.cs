using UnityEngine;

namespace ZentaBex{
	/// <summary>
	/// Reads a JSON text asset from Resources into a model class.
	/// </summary>
	public static class JsonUtils<T> {

		public static void LoadFromResource(string path, out T result){
			TextAsset textAsset = Resources.Load<TextAsset> (path);
			result = JsonUtility.FromJson<T> (textAsset.text);
		}
	}
}
