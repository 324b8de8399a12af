/*
 * Carries the IP address to be screened into the adapter's CheckIP call, and supplies an empty
 * validation string.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
    public class CheckIPRequest : GGRESTBaseResponse
    {
        public string IP;

        public CheckIPRequest(string i_ip)
        {
            IP = i_ip;
        }

        public override string CreateValidationString(string i_sharedS)
        {
            return string.Empty;
        }
    }
}
