using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ZentaBex{
	/// <summary>
	/// Texts by id in the current language, read from Resources/Translations/&lt;locale&gt;. A
	/// language with no file, or an id missing from it, falls back to English.
	/// </summary>
	public class TranslationService {

		const string DefaultLocale = "en";

		static TranslationService instance;
		static string locale = DefaultLocale;

		readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>> ();

		public static TranslationService Instance {
			get {
				if (instance == null) {
					instance = new TranslationService ();
				}
				return instance;
			}
		}

		public static void SetLocale(string newLocale){
			Debug.Log ("-[ZENTABEX] Translation: Locale " + newLocale);
			locale = newLocale;
		}

		public static string GetLocale(){
			return locale;
		}

		/// <summary>
		/// Takes the two-letter code of the device language, English when it has none.
		/// </summary>
		public static void AutoDetectLocale(){
			string language = Application.systemLanguage.ToString ();
			foreach (CultureInfo culture in CultureInfo.GetCultures (CultureTypes.NeutralCultures)) {
				if (culture.EnglishName == language) {
					SetLocale (culture.TwoLetterISOLanguageName);
					return;
				}
			}
			SetLocale (DefaultLocale);
		}

		public string GetText(string id){
			string text;
			if (Texts (locale).TryGetValue (id, out text) || Texts (DefaultLocale).TryGetValue (id, out text)) {
				return text;
			}
			Debug.LogWarning ("-[ZENTABEX] Translation: No text for " + id);
			return id;
		}

		/// <summary>
		/// The text with its {0}, {1}... filled from args.
		/// </summary>
		public string GetText(string id, params object[] args){
			return string.Format (GetText (id), args);
		}

		Dictionary<string, string> Texts(string language){
			Dictionary<string, string> table;
			if (!texts.TryGetValue (language, out table)) {
				table = new Dictionary<string, string> ();
				TranslationData data;
				JsonUtils<TranslationData>.LoadFromResource ("Translations/" + language, out data);
				if (data != null && data.texts != null) {
					foreach (TranslationText entry in data.texts) {
						table [entry.id] = entry.text;
					}
				}
				texts [language] = table;
			}
			return table;
		}

		[Serializable]
		class TranslationData {
			public List<TranslationText> texts;
		}

		[Serializable]
		class TranslationText {
			public string id;
			public string text;
		}
	}
}
