/*
 * Loads one language's strings.xml into a name-to-text dictionary and answers lookups by key. The
 * dictionary is built lazily from the current culture on the first lookup, or replaced at once by
 * ChangeLanguage. Both paths map unlisted languages to English, clear IsSplitSpace for Chinese and
 * Japanese, and give Chinese a region suffix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;

namespace SharedClasses
{
	public static class Strings
	{
		public static bool IsSplitSpace = true;

		//https://developer.android.com/reference/java/util/Locale.html
		public static string[] SupportedLanguages = new string[]{
            "en", //"American English",
            "da", //"Danish",
            "de", // German (Germany)
            "el", //"Greek",
            "es", // Spanish (Spain)
            "fi", //"Finnish",
            "fr", // French (France)
            "id", //"Indonesian",
            "it", // Italian (Italy)
            "ko", // Korean
            "ms", //"Malay",
            "nl", // Dutch (Netherlands)
            "no", // Norwegian
            "pt", //"Portuguese",
            "ru", //"Russian",
            "sv", //"Swedish",
            "tr", // Turkish
            "vi", //"Vietnamese",
            "ja", //"Japanese"
            "zh", //"中文 (简体)" or "中文 (繁体)"
        };

		/// <summary>
		/// Null until the first load; the LocalizationStrings getter uses that null to trigger
		/// loading.
		/// </summary>
		private static Dictionary<string, string> _localizationStrings;
		/// <summary>
		/// Keeps the longest value from any load and is never reset, so it can outlast a language
		/// change.
		/// </summary>
		public static string MaxCharacter = "";

		public static void ChangeLanguage(string twoLetterISOLanguageName)
		{
			IsSplitSpace = true;

			// Fonts get the code as passed in, before it is mapped to _TW or English.
			LoaddedEffects.LanguageChangedAdjustFonts(twoLetterISOLanguageName);

			switch (twoLetterISOLanguageName)
			{
				case "zh":
					IsSplitSpace = false;
					twoLetterISOLanguageName = twoLetterISOLanguageName + "_TW";
					break;
				case "ja":
					IsSplitSpace = false;
					break;
				case "da":
				case "de":
				case "el":
				case "es":
				case "fi":
				case "fr":
				case "id":
				case "it":
				case "ko":
				case "ms":
				case "nl":
				case "no":
				case "pt":
				case "ru":
				case "sv":
				case "tr":
				case "vi":
					break;


				// Any unlisted code, e.g. "pl", loads English.
				default:
					twoLetterISOLanguageName = "en";
					break;
			}

			LoadLanguage(twoLetterISOLanguageName);
		}

		public static string GetLngTwoLetter()
		{
			return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
		}

		public static string GetLngCulture()
		{
			return CultureInfo.CurrentCulture.DisplayName;
		}

		private static Dictionary<string, string> LocalizationStrings
		{
			get
			{
				if (_localizationStrings == null)
				{
					string twoLetterISOLanguageName = GetLngTwoLetter();
					string culture = GetLngCulture();

					switch (twoLetterISOLanguageName)
					{
						case "zh":
							IsSplitSpace = false;
							// A display name containing "Simplified" selects zh_CN; any other
							// Chinese culture selects zh_TW.
							if (culture.Contains("Simplified"))
								twoLetterISOLanguageName += "_CN";
							else
								twoLetterISOLanguageName += "_TW";
							break;
						case "ja":
							IsSplitSpace = false;
							break;

						case "da":
						case "de":
						case "el":
						case "es":
						case "fi":
						case "fr":
						case "id":
						case "it":
						case "ko":
						case "ms":
						case "nl":
						case "no":
						case "pt":
						case "ru":
						case "sv":
						case "tr":
						case "vi":
							break;

						default:
							twoLetterISOLanguageName = "en";
							break;
					}

					LoadLanguage(twoLetterISOLanguageName);
				}

				return _localizationStrings;
			}
		}

		private static void LoadLanguage(string language)
		{
			var doc = new XmlDocument();
			doc.XmlResolver = null;
			// For "ko" this reads Content/Localize/values-ko/strings.xml.
			using (var stream = PlatformSpec.ReadFile("Content/Localize/values-" + language + "/strings.xml", true))
			{
				doc.Load(stream);
			}


			_localizationStrings = new Dictionary<string, string>();
			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				// A child node lacking a name attribute, or a repeated name, makes this load
				// throw.
				string key = node.Attributes["name"].Value;

				// 더 긴 텍스트가 입력되면 자동으로 변환
				string val = Regex.Unescape(node.InnerText);
				if (val.Length > MaxCharacter.Length)
					MaxCharacter = val;

				_localizationStrings.Add(key, val);
			}
		}

		public static string GetString(string key)
		{
			// If the lookup or the load throws, this placeholder is returned instead, so a missing
			// key comes back as a visible marker rather than an exception.
			string val = (" ??? => " + key);
			try
			{
				// Newlines and spaces are removed from the key first, so "Save File" finds the
				// entry named "SaveFile".
				val = LocalizationStrings[key.Replace("\n", "").Replace(" ", "")];
			}
			catch (Exception)
			{
			}

			return val;
		}
	}
}
