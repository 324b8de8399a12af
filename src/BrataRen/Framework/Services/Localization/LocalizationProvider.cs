/*
 * Serves the strings of the language the LANGUAGE setting names, from its data file
 * Localization/<LANGUAGE> (a JSON object of Dict name to string) under Resources. A language
 * without a file, or a key missing from it, falls back to English; a key missing there too gives
 * its own name. A change of the setting loads the new language.
 */
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Util;
using UnityEngine;

namespace BrataRen.Framework.Services.Localization
{
    internal class LocalizationProvider : ILocalization
    {
        private const string STRINGS_FOLDER_PATH = "Localization/";
        private const Language FALLBACK_LANGUAGE = Language.EN;

        private Dictionary<string, string> _strings;
        private Dictionary<string, string> _fallbackStrings;

        public void Awake()
        {
        }

        public void Start()
        {
            _fallbackStrings = LoadStrings(FALLBACK_LANGUAGE) ?? new Dictionary<string, string>();
            OnLanguageChange();
            GameServices.GetSettings().AddSettingsListener(SettingsType.LANGUAGE, OnLanguageChange);
        }

        public void Destroy()
        {
            GameServices.GetSettings().RemoveSettingsListener(SettingsType.LANGUAGE, OnLanguageChange);
        }

        public string GetString(Dict key, object[] args = null)
        {
            string text;
            if (!_strings.TryGetValue(key.ToString(), out text) && !_fallbackStrings.TryGetValue(key.ToString(), out text))
            {
                Debug.LogWarning("No string for " + key);
                text = key.ToString();
            }
            return args == null ? text : string.Format(text, args);
        }

        private void OnLanguageChange()
        {
            Language language = GameServices.GetSettings().GetSettingEnum<Language>(SettingsType.LANGUAGE);
            _strings = LoadStrings(language) ?? _fallbackStrings;
        }

        private static Dictionary<string, string> LoadStrings(Language language)
        {
            TextAsset file = Resources.Load<TextAsset>(STRINGS_FOLDER_PATH + language);
            return file == null ? null : Json.Deserialize<Dictionary<string, string>>(file.text);
        }
    }
}
