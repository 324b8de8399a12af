/*
 * Asks a REST endpoint chosen by the app environment for a public IP address, rejects non-success
 * HTTP statuses, and deserializes the JSON body into a GetPublicIPRESTResponse. Failures other
 * than a GGException are converted through GGExceptionHelper with a generic service-adapter error
 * code.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using HttpResponse = System.Net.Http.HttpResponseMessage;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    internal class GGInstrumentsSDKServiceAPIAdapter : IInstrumentsSDKServiceAPIAdapter
    {
        private readonly IHttpAdapterAsync httpAdapter;
        private readonly LogWriter logger;

        public GGInstrumentsSDKServiceAPIAdapter()
        {
            httpAdapter = new HttpAdapterAsyncImpl(5f, true);
            logger = GGLogger.GetLogWriter(typeof(GGInstrumentsSDKServiceAPIAdapter));
        }

        public async Task<GetPublicIPRESTResponse> GetPublicIP() {
            try
            {
                string apiEndpoint = getAPIEndpoint() + "/ip";                
                HttpResponse response = await httpAdapter.Get(apiEndpoint);
                // A non-success status throws here and is then handled by the catch below like any
                // other failure.
                response.EnsureSuccessStatusCode();
                string jsonString = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<GetPublicIPRESTResponse>(jsonString);
            }
            catch (Exception ex)
            {
                // The type must match exactly: a plain GGException is rethrown unchanged, but
                // subclasses of it and all other exceptions are wrapped.
                if (ex.GetType() == typeof(GGException))
                {
                    throw;
                }
                throw GGExceptionHelper.CreateException(GGCoreErrors.SERVICE_ADAPTER_GENERIC_ERROR, ex, null);
            }
        }

        private static string getAPIEndpoint()
        {
            string apiEndpoint = null;
            // STAGING and PRODUCTION share one endpoint. UNKNWON and any other environment value
            // give null.
            switch (GGApp.Environment)
            {
                case GGEnvironment.UNKNWON:
                    apiEndpoint = null;
                    break;
                case GGEnvironment.STAGING:
                case GGEnvironment.PRODUCTION:
                    apiEndpoint = "https://api.example";
                    break;
                default:
                    apiEndpoint = null;
                    break;
            }
            return apiEndpoint;
        }
    }
}
