/*
 * The A/B-test backend over REST: each call is a JSON post to its endpoint under the A/B endpoint
 * URL (Config.ABTEST_ENDPOINT_URL) through GGRESTAdapterHelper, on the engine's HTTP adapter driven
 * by the scene's coroutine object. Responses are checked with the shared secret of the common
 * context (ctx/common "shared_s"); errors reach the service as the backend's code and message.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.GGREST;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.SceneAttach;

namespace BrataRen.Framework.Services.ABTest
{
    /// <summary>
    /// Sends the three A/B-test backend calls, each posting its request through GGRESTAdapterHelper
    /// with one adapter configuration built in the constructor. The helper hands back a typed
    /// response or an error response, each with a text. The adapter drops that text. It unpacks the
    /// error into its code and message, the shape the service's handlers in ABTestServiceConsts
    /// take, so the service never sees the raw error object.
    /// </summary>
    internal class BrataRenABTestAPIAdapter : IABTestAPIAdapter
    {
        /// <summary>
        /// Base URL put into the configuration; each call passes its own endpoint path to the
        /// helper beside it.
        /// </summary>
        private const string URL = "https://abtest.example";

        private const string ENDPOINT__REGISTER = "/register";
        private const string ENDPOINT__NOTIFY_STATUS = "/status/notify";
        private const string ENDPOINT__GET_TEST_STATUS = "/status";

        /// <summary>
        /// One configuration is shared by all three calls; it is built once and never replaced.
        /// </summary>
        private readonly AdapterConfig config;

        public BrataRenABTestAPIAdapter()
        {
            // The shared secret is read from the context only here, so it must be stored before
            // the adapter is constructed; if it is missing or not a string, the 'as' cast leaves
            // SharedS null. SceneAttachment.Instance creates the coroutine object if none exists
            // yet.
            config = new AdapterConfig
            {
                ServiceModuleName = "ABTestService",
                SDKVersion = ABTestServiceConsts.SDK_VERSION,
                URL = URL,
                Logger = GGLogger.GetLogWriter(typeof(BrataRenABTestAPIAdapter), false),
                HttpAdapter = new HttpAdapterUnityImpl(SceneAttachment.Instance),
                SharedS = Context.Context.GetInstance().GetData(CoreConsts.Context.NAME, CoreConsts.Context.KEY__GG_API_SHARED_SECRET) as string
            };
        }

        public void Register(RegisterRequest i_request, ABTestServiceConsts.InternalRegisterSuccessHandler i_successHandler, ABTestServiceConsts.InternalRegisterErrorHandler i_errorHandler)
        {
            // On success only the typed response reaches the service; on failure ErrorCode and
            // ErrorMessage are taken from the error response.
            GGRESTAdapterHelper.DoRESTPost<RegisterRequest, RegisterResponse>(config, ENDPOINT__REGISTER, i_request,
                (i_response, i_text) => i_successHandler(i_response),
                (i_error, i_text) => i_errorHandler(i_error.ErrorCode, i_error.ErrorMessage));
        }

        public void NotifyStatus(NotifyStatusRequest i_request, ABTestServiceConsts.InternalNotifyStatusSuccessHandler i_successHandler, ABTestServiceConsts.InternalNotifyStatusErrorHandler i_errorHandler)
        {
            // Same unpacking as Register, but with the notify-status response type and handlers.
            GGRESTAdapterHelper.DoRESTPost<NotifyStatusRequest, NotifyStatusResponse>(config, ENDPOINT__NOTIFY_STATUS, i_request,
                (i_response, i_text) => i_successHandler(i_response),
                (i_error, i_text) => i_errorHandler(i_error.ErrorCode, i_error.ErrorMessage));
        }

        public void GetTestStatus(GetTestStatusRequest i_request, ABTestServiceConsts.InternalGetTestStatusSuccessHandler i_successHandler, ABTestServiceConsts.InternalGetTestStatusErrorHandler i_errorHandler)
        {
            // The response's TestStatus is what the service compares against the running and ended
            // states.
            GGRESTAdapterHelper.DoRESTPost<GetTestStatusRequest, GetTestStatusResponse>(config, ENDPOINT__GET_TEST_STATUS, i_request,
                (i_response, i_text) => i_successHandler(i_response),
                (i_error, i_text) => i_errorHandler(i_error.ErrorCode, i_error.ErrorMessage));
        }
    }
}
