/*
 * What the backend keeps about the player: "email" (null when none was given) and
 * "emailIsVerified". The header also covers the e-mail:
 * "<responseTimestamp>-<status>-<email>-<shared secret>".
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Client.REST
{
    public class GetUserDataRESTResponse : GDPRRESTResponse
    {
        [JsonProperty(PropertyName = "userdata")]
        public Dictionary<string, object> userdata;

        public override string CreateValidationString(string i_sharedS)
        {
            object email = null;
            if (userdata != null)
            {
                userdata.TryGetValue("email", out email);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(this.ResponseTimestamp).Append("-");
            sb.Append(this.Status).Append("-");
            sb.Append(email).Append("-");
            sb.Append(i_sharedS);

            return sb.ToString();
        }
    }
}
