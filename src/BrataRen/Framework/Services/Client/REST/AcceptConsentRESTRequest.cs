/*
 * The player's consent answer, with the locale it was given in.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Client.REST
{
    public class AcceptConsentRESTRequest : GDPRRESTRequest
    {
        [JsonProperty(PropertyName = "locale")]
        public string Locale;
    }
}
