/*
 * Confirms the e-mail address with the code the backend mailed to it.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Client.REST
{
    public class VerifyEmailForShowPersonalDataRESTRequest : GDPRRESTRequest
    {
        [JsonProperty(PropertyName = "email")]
        public string Email;

        [JsonProperty(PropertyName = "emailVerificationCode")]
        public string EmailVerificationCode;
    }
}
