/*
 * The backend's answer to a register call: the test the player is in, or none. Its header is
 * checked against "<responseTimestamp>-<status>-[<testKey>-<variant>-]<shared secret>".
 */
using System.Text;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.ABTest
{
    public class RegisterResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "test")]
        public ABTestInstanceData Test;

        public override string CreateValidationString(string i_sharedS)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.ResponseTimestamp).Append("-");
            sb.Append(this.Status).Append("-");
            if (Test != null)
                sb.Append(Test.TestKey).Append("-").Append(Test.Variant).Append("-");
            sb.Append(i_sharedS);

            return sb.ToString();
        }
    }
}
