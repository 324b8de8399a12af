/*
 * The sanctions (OFAC) check of this device's public IP. The service keeps the last status
 * (enabled, blocked or error); the adapter asks the sanctions API about one address.
 */
using System;
using System.Threading.Tasks;

namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
    public interface IOFACIntegrationService : IService
    {
        void CheckStatusForClient(Action<String> i_successCallback, Action i_errorCallback);
        void CheckIP(String i_ipToCheck, Action<String> i_successCallback, Action i_errorCallback);
    }

    public interface IOFACAdapter
    {
        Task<CheckIPResponse> CheckIP(CheckIPRequest i_request);
    }
}
