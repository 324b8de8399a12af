/*
 * Response model for the public IP call, with a way to build the string used to validate it.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Text;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    public class GetPublicIPRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "ipAddress")]
        public string IPAddress;

        public override string CreateValidationString(string i_sharedS)
        {
            StringBuilder sb = new StringBuilder();            
            sb.Append(this.ResponseTimestamp).Append("-");
            sb.Append(this.IPAddress).Append("-");
            sb.Append(i_sharedS);

            return sb.ToString();
        }
    }
}
