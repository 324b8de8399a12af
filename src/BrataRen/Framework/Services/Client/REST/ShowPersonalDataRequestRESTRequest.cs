/*
 * Asks for the player's data to be sent to an e-mail address; the backend first mails a code.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Client.REST
{
    public class ShowPersonalDataRequestRESTRequest : GDPRRESTRequest
    {
        [JsonProperty(PropertyName = "email")]
        public string Email;
    }
}
