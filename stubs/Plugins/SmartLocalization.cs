// Stand-in for the SmartLocalization plug-in: texts from Resources/Language.<code>.txt (KEY=Text lines)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public string languageCode;
		public string englishName;
		public SmartCultureInfo(string languageCode, string englishName)
		{
			this.languageCode = languageCode;
			this.englishName = englishName;
		}
	}

	public class LanguageManager : MonoBehaviour
	{
		static LanguageManager instance;
		readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		// Made on first use, kept across scenes, English loaded
		public static LanguageManager Instance
		{
			get
			{
				if (!instance)
				{
					GameObject go = new GameObject("LanguageManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<LanguageManager>();
					instance.ChangeLanguage(new SmartCultureInfo("en", "English"));
				}
				return instance;
			}
		}

		static string LanguageFile(string code) { return Path.Combine(AppContext.BaseDirectory, "Resources", "Language." + code + ".txt"); }

		public string GetTextValue(string key)
		{
			if (texts.TryGetValue(key, out string text))
				return text;
			Debug.LogWarning("LanguageManager: no text for the key " + key);
			// For a key with no text, this stub logs a warning and returns the key itself.
			// SmartLocalization's own GetTextValue returns null.
			return key;
		}

		// The system's language, when a language file ships for it
		public SmartCultureInfo GetDeviceCultureIfSupported()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			if (!File.Exists(LanguageFile(culture.TwoLetterISOLanguageName)))
				return null;
			return new SmartCultureInfo(culture.TwoLetterISOLanguageName, culture.EnglishName);
		}

		public void ChangeLanguage(SmartCultureInfo cultureInfo)
		{
			texts.Clear();
			foreach (string line in File.ReadAllLines(LanguageFile(cultureInfo.languageCode)))
			{
				int split = line.IndexOf('=');
				if (split > 0)
					texts[line.Substring(0, split)] = line.Substring(split + 1).Replace("\\n", "\n");
			}
		}
	}
}
