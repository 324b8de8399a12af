/*
 * Implements the service adapter interface by answering every public IP request with a fixed
 * response, without contacting any service.
 */
using BrataRen.Framework.Core;
using System.Threading.Tasks;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    internal class MockInstrumentsSDKServiceAPIAdapter : IInstrumentsSDKServiceAPIAdapter
    {
        /// <summary>
        /// Nothing is awaited, so the returned task is already complete when the call returns.
        /// </summary>
        public async Task<GetPublicIPRESTResponse> GetPublicIP() {
            return new GetPublicIPRESTResponse
            {
                IPAddress = "0.0.0.0"
            };
        }
    }
}
