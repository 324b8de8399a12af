/*
 * The backend's answer to a data-policy request; its header is checked against
 * "<responseTimestamp>-<status>-<shared secret>".
 */
using System.Text;
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.Client.REST
{
    public class GDPRRESTResponse : GGRESTBaseResponse
    {
        public override string CreateValidationString(string i_sharedS)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.ResponseTimestamp).Append("-");
            sb.Append(this.Status).Append("-");
            sb.Append(i_sharedS);

            return sb.ToString();
        }
    }
}
