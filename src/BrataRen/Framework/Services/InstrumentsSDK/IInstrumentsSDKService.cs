/*
 * Device instruments served by the framework's backend: the public IP address of this device.
 * The API adapter makes the call; the service hands its answer or its failure to the callbacks.
 */
using System;
using System.Threading.Tasks;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    public interface IInstrumentsSDKService : IService
    {
        void GetPublicIP(Action<string> i_successCallback, Action i_errorCallback);
    }

    internal interface IInstrumentsSDKServiceAPIAdapter
    {
        Task<GetPublicIPRESTResponse> GetPublicIP();
    }
}
