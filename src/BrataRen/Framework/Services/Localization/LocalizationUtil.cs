/*
 * Maps between the game's Language enum, display names and Unity's SystemLanguage, and lists every
 * Language value sorted by value.
 */
using System.Collections.Generic;
using BrataRen.Framework.Core;
using UnityEngine;

namespace BrataRen.Framework.Services.Localization
{
	internal static class LocalizationUtil
	{
		public static string GetLanguageName(Language language) {
			switch (language) {
				case Language.EN:
					return "English";
			}
			return string.Empty;
		}

		/// <summary>
		/// Every system language, matched or not, maps to Language.EN, so the device language never
		/// selects anything else.
		/// </summary>
		public static Language GetLanguageTypeBySystemLanguage(SystemLanguage systemLanguage) {
			switch (systemLanguage) {
				case SystemLanguage.English:
					return Language.EN;
			}
			return Language.EN;
		}

		public static List<Language> GetAvailableLanguages()
		{
			List<Language> languageList = new List<Language>();
			foreach (var languageType in System.Enum.GetValues(typeof(Language)))
			{
				languageList.Add((Language)languageType);
			}
			return languageList;
		}
	}
}
