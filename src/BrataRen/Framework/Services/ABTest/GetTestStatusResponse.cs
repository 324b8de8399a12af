/*
 * The backend's answer to a test-status call: "running" or "ended". Its header is checked against
 * "<responseTimestamp>-<status>-<testStatus>-<shared secret>".
 */
using System.Text;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.ABTest
{
    public class GetTestStatusResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "testStatus")]
        public string TestStatus;

        public override string CreateValidationString(string i_sharedS)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.ResponseTimestamp).Append("-");
            sb.Append(this.Status).Append("-");
            sb.Append(this.TestStatus).Append("-");
            sb.Append(i_sharedS);

            return sb.ToString();
        }
    }
}
