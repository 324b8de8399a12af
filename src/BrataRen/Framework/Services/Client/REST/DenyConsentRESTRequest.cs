/*
 * The player's consent answer, with the locale it was given in.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Client.REST
{
    public class DenyConsentRESTRequest : GDPRRESTRequest
    {
        [JsonProperty(PropertyName = "locale")]
        public string Locale;
    }
}
