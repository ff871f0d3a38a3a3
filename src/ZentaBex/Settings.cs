using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace ZentaBex{
	/// <summary>
	/// Keyed values kept in PlayerPrefs, and whole objects kept in files under
	/// Application.persistentDataPath. A file keeps its object's type, so LoadObjectFromFile gives
	/// back the type that was saved.
	/// </summary>
	public static class Settings {

		static readonly JsonSerializerSettings fileFormat = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };

		public static float LoadFloat(string key, float defaultValue){
			return PlayerPrefs.GetFloat (key, defaultValue);
		}

		public static int LoadInt(string key, int defaultValue){
			return PlayerPrefs.GetInt (key, defaultValue);
		}

		public static string LoadString(string key, string defaultValue){
			return PlayerPrefs.GetString (key, defaultValue);
		}

		/// <summary>
		/// PlayerPrefs has no long, so a long is kept as its text.
		/// </summary>
		public static long LoadLong(string key, long defaultValue){
			long value;
			return long.TryParse (PlayerPrefs.GetString (key, ""), out value) ? value : defaultValue;
		}

		public static long Load(string key, long defaultValue){
			return LoadLong (key, defaultValue);
		}

		public static bool Load(string key, bool defaultValue){
			return PlayerPrefs.GetInt (key, defaultValue ? 1 : 0) == 1;
		}

		public static int Load(string key, int defaultValue){
			return LoadInt (key, defaultValue);
		}

		public static string Load(string key, string defaultValue){
			return LoadString (key, defaultValue);
		}

		public static void Save(string key, float value){
			PlayerPrefs.SetFloat (key, value);
		}

		public static void Save(string key, int value){
			PlayerPrefs.SetInt (key, value);
		}

		public static void Save(string key, string value){
			PlayerPrefs.SetString (key, value);
		}

		public static void Save(string key, long value){
			PlayerPrefs.SetString (key, value.ToString ());
		}

		public static void Save(string key, bool value){
			PlayerPrefs.SetInt (key, value ? 1 : 0);
		}

		public static void SaveObjectToFile(object value, string fileName){
			File.WriteAllText (Path.Combine (Application.persistentDataPath, fileName), JsonConvert.SerializeObject (value, fileFormat));
		}

		/// <summary>
		/// Null when no file was saved under that name.
		/// </summary>
		public static object LoadObjectFromFile(string fileName){
			string path = Path.Combine (Application.persistentDataPath, fileName);
			if (!File.Exists (path)) {
				return null;
			}
			return JsonConvert.DeserializeObject (File.ReadAllText (path), fileFormat);
		}
	}
}
