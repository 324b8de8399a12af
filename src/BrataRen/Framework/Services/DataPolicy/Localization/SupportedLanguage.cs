/*
 * The languages the data-policy dialogs are translated into. Each value is the engine's
 * SystemLanguage number, so a system language maps onto it by value; any other language falls back
 * to English (Translator.SwitchTranslationViaSystemLanguageString).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    public enum SupportedLanguage
    {
        EN = (int)SystemLanguage.English
    }

    public static class SupportedLanguagePrototype
    {
        private static readonly Dictionary<SupportedLanguage, Func<Translator>> translators = new Dictionary<SupportedLanguage, Func<Translator>>
        {
            { SupportedLanguage.EN, () => new EnglishTranslator() }
        };

        public static Translator CreateTranslator(SupportedLanguage language)
        {
            Func<Translator> create;
            return translators.TryGetValue(language, out create) ? create() : new EnglishTranslator();
        }

        public static int[] ToIntArray()
        {
            var values = (SupportedLanguage[])Enum.GetValues(typeof(SupportedLanguage));
            return Array.ConvertAll(values, language => (int)language);
        }
    }
}
