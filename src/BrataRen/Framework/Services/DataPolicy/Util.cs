/*
 * Turns Markdown into TextMeshPro rich text through CommonMark, and decides from a locale string
 * such as "en_gb" whether its country part is in a fixed country list.
 */
using System;
using CommonMark;
using CommonMark.Syntax;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.DataPolicy.Plugin;

namespace BrataRen.Framework.Services.DataPolicy {
    public static class Util
    {
        public static string MarkDownToTextMeshProRichText(string markdownText) {
            // This sets the output delegate on the shared CommonMarkSettings.Default, so from then
            // on every conversion that uses the default settings also goes through
            // TextMeshProFormatter, not just this one.
            CommonMarkSettings.Default.OutputDelegate = (doc, output, settings) => new TextMeshProFormatter(output, settings).WriteDocument(doc);

            string richText = CommonMarkConverter.Convert(markdownText);
            return richText.Trim();
        }

        /// <summary>
        /// A null argument falls back to AppSettings.CurrentLocale. If the result is still null or
        /// empty, the method throws instead of returning false.
        /// </summary>
        public static bool IsEEAUser(string currentLocale = null) { 
          //falls back to the app's locale
          currentLocale = currentLocale ?? AppSettings.CurrentLocale;

          if ( string.IsNullOrEmpty(currentLocale) ) { 
              throw new ArgumentException("Locale is not a valid string.", "currentLocale");
          }

          // Only the part after the first underscore is checked. "en_gb" gives "GB" and returns
          // true. "de" has no second part and returns false. In "de_DE_x", only "DE" is looked at.
          string[] splittedPath = currentLocale.Split('_');
          if (splittedPath.Length > 1)
          {
            // the second part is the expected country code. For example gb from en_gb
            return Array.IndexOf(EEACountries, splittedPath[1].ToUpper()) > -1;
          }

          return false;
        }

        public static string[] EEACountries {
            // A new array is built on every read, so a caller that changes the returned array does
            // not change later lookups.
            get { 
              return new string[]{ "BE", "BG", "CZ", "DK", "DE", "EE", "IE", "GR", "ES", "FR", "HR", "IT", "CY", "LV", "LT", "LU", "HU", "MT", "NL", "AT", "PL", "PT", "RO", "SI", "SK", "FI", "SE", "GB", "IS", "LI", "NO", "CH" };
            }
        }
    }
}
