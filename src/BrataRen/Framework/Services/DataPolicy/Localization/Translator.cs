/*
 * Holds the active translation as a static singleton that maps phrase keys to localized text, and
 * returns a braced placeholder for any key it does not have. Instance lazily creates an English
 * translator through SupportedLanguagePrototype. SwitchTranslation replaces the singleton only
 * when the language differs. The string-based switch maps a SystemLanguage name to a supported
 * language. SetTranslationsFromJSON reads a "languageText" object, may switch the singleton first,
 * and then overwrites only the keys the new instance already holds. Subclasses override Language
 * and NeedsCustomFont, and GetCustomFontAsset loads and caches a font from Resources.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Newtonsoft.Json;
using BrataRen.Framework.Logger;
using TMPro;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    public class Translator
    {
        private static LogWriter logger = GGLogger.GetLogWriter(typeof(Translator), false);
        private static Translator instance;

        /// <summary>
        /// Both GetPhrase overloads read this table, and SetTranslationsFromJSON only overwrites
        /// keys that are already here, so its keys decide which phrases JSON can override.
        /// </summary>
        internal Dictionary<string, string> phraseMap = new Dictionary<string, string>();

        private TMP_FontAsset customFontAsset;

        public Translator()
        {
        }

        /// <summary>
        /// The code treats these values as SystemLanguage integers: SetTranslationsFromJSON casts
        /// this value to SystemLanguage to compare names, and the switch by name looks it up in an
        /// int array.
        /// </summary>
        public virtual SupportedLanguage Language {
            get {
                return SupportedLanguage.EN;
            }
        }

        public virtual bool NeedsCustomFont {
            get {
                return false;
            }
        }

        public string GetPhrase(string phraseKey)
        {
            // A missing key comes back wrapped in braces, e.g. "Consent_Title" becomes
            // "{Consent_Title}", so an untranslated phrase shows up on screen instead of throwing.
            return phraseMap.ContainsKey(phraseKey) ? phraseMap[phraseKey] : "{" + phraseKey + "}";
        }

        public string GetPhrase(string phraseKey, params object[] parameters)
        {
            string msg = null;

            if (phraseMap.ContainsKey(phraseKey))
            {
                msg = phraseMap[phraseKey];
            }

            // Called with no extra arguments, params gives an empty array, so count is 0 and
            // neither the fallback text nor string.Format uses any arguments.
            int count = parameters.Length;
            if (msg == null)
            {
                if (count > 0)
                {
                    msg = "{" + phraseKey + " with ARGS ";
                    for (int i = 0; i < count; ++i)
                    {
                        msg += (i != 0 ? "," : string.Empty) + " {" + i + "}";
                    }
                    msg += "}";
                }
                else
                {
                    msg = "{" + phraseKey + "}";
                }
            }

            // Formatting runs only when arguments were given, so a stored phrase with no arguments
            // is returned exactly as stored, any braces included.
            if (count > 0)
            {
                msg = string.Format(msg, parameters);
            }

            return msg;
        }

        public void SetTranslationsFromJSON(string jsonText)
        {
            // The JSON must be an object whose "languageText" value is an object of string pairs
            // that includes a "language" entry; if either key is missing, the Dictionary indexer
            // throws KeyNotFoundException.
            Dictionary<string, object> dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonText);
            SystemLanguage currentLanguage = (SystemLanguage)Language;
            // Newtonsoft leaves the nested object as a JSON token, so it is turned back into text
            // and deserialized again as string pairs.
            var languageTextDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(dic["languageText"].ToString());
            string newLanguage = languageTextDic["language"];
            // The comparison uses the SystemLanguage name, such as "English", against this
            // translator's own Language and not the current singleton's.
            if (currentLanguage.ToString() != newLanguage)
            {   
                //We need to switch translations 
                SwitchTranslationViaSystemLanguageString(newLanguage);
            }

            foreach (KeyValuePair<string, string> pair in languageTextDic)
            {
                if (pair.Key == "language")
                {
                    continue;
                }
                // Instance: the translator of the new language if it was switched above
                if (Instance.phraseMap.ContainsKey(pair.Key))
                {
                    Instance.phraseMap[pair.Key] = pair.Value;
                }
                else
                {
                    // Keys that the active translation does not define are logged and dropped,
                    // never added.
                    logger.Warning("Key is not exists in translation: " + pair.Key);
                }
            }
        }

        /// <summary>
        /// The font tried first is the GDPRAssets path, then a root-level asset. The result is
        /// cached per translator, so a language switch builds a new translator that loads it again.
        /// If neither asset loads, this returns null and tries again on the next call.
        /// </summary>
        public TMP_FontAsset GetCustomFontAsset()
        {
            if (customFontAsset == null)
            {
                customFontAsset = Resources.Load<TMP_FontAsset>("GDPRAssets/GDPRCustomFontAsset_Spec");
            }

            if (customFontAsset == null)
            {
                customFontAsset = Resources.Load<TMP_FontAsset>("GDPRCustomFontAsset");
            }

            return customFontAsset;
        }

        public static Translator Instance
        {
            get
            {
                if (instance == null)
                {
                    // The first access creates an English translator, so callers never receive
                    // null even before any switch.
                    instance = SupportedLanguagePrototype.CreateTranslator(SupportedLanguage.EN);
                }

                return instance;
            }
        }

        public static void SwitchTranslation(SupportedLanguage language)
        {
            // When the language is already active, nothing happens, so repeated calls keep the
            // current object and any phrase overrides that JSON applied to it.
            if (instance == null || instance.Language != language)
            {
                instance = SupportedLanguagePrototype.CreateTranslator(language);
                logger.Debug("Switching to language: " + language);
            }
        }

        public static void SwitchTranslationViaSystemLanguage(SystemLanguage systemLanguage)
        {
            SwitchTranslationViaSystemLanguageString(systemLanguage.ToString());
        }

        /// <summary>
        /// Example: "French" matches SystemLanguage.French. If that value's integer is in
        /// ToIntArray, it is cast to SupportedLanguage; otherwise EN is used. A string that matches
        /// no SystemLanguage name leaves the value null, and no switch happens.
        /// </summary>
        public static void SwitchTranslationViaSystemLanguageString(string systemLanguage)
        {
            SupportedLanguage? supportedLanguage = null;
            int[] onlygdprTranslations = SupportedLanguagePrototype.ToIntArray();
            foreach (SystemLanguage language in Enum.GetValues(typeof(SystemLanguage)))
            {
                if (language.ToString() == systemLanguage)
                {
                    int supportedLanguageIndex = Array.IndexOf(onlygdprTranslations, (int)language);
                    if (supportedLanguageIndex > -1)
                    {
                        supportedLanguage = (SupportedLanguage)onlygdprTranslations[supportedLanguageIndex];
                    }
                    else
                    {
                        supportedLanguage = SupportedLanguage.EN;
                    }
                }
            }

            if (supportedLanguage.HasValue)
            {
                SwitchTranslation(supportedLanguage.Value);
            }
        }
    }
}
