/*
 * The data-policy backend over REST: each call is a JSON post to its endpoint through
 * GGRESTAdapterHelper, on the engine's HTTP adapter driven by the scene's coroutine object.
 * Responses are checked with the shared secret of the common context (ctx/common "shared_s").
 */
using System;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.GGREST;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.Client.REST;

namespace BrataRen.Framework.Services.Client
{
    /// <summary>
    /// Makes the seven data-policy backend calls, each posting its request through
    /// GGRESTAdapterHelper with one configuration built in the constructor. Unlike the A/B-test
    /// adapter, it passes the caller's callbacks straight through, so callers get the response or
    /// error object and the text unchanged. Every call but GetUserData decodes its answer as
    /// GDPRRESTResponse. GetUserData decodes it as GetUserDataRESTResponse, but callers receive it
    /// typed as GGRESTBaseResponse and must cast it to read its own fields.
    /// </summary>
    public class BrataRenGDPRClientAPIAdapter : IGDPRClientAPIAdapter
    {
        /// <summary>
        /// The base URL ends with a slash and the endpoint paths below start without one.
        /// </summary>
        private const string URL = "https://gdpr.example/v1/";

        /// <summary>
        /// Each path constant is used by exactly one method below.
        /// </summary>
        private const string ENDPOINT__ACCEPT_TOS = "tos/accept";
        private const string ENDPOINT__ACCEPT_CONSENT = "consent/accept";
        private const string ENDPOINT__DENY_CONSENT = "consent/deny";
        private const string ENDPOINT__SHOW_PERSONAL_DATA = "personaldata/show";
        private const string ENDPOINT__VERIFY_EMAIL = "personaldata/verify";
        private const string ENDPOINT__GET_USER_DATA = "user/data";
        private const string ENDPOINT__DELETE_PERSONAL_DATA = "personaldata/delete";

        /// <summary>
        /// Shared by every call and never replaced after construction.
        /// </summary>
        private readonly AdapterConfig config;

        public BrataRenGDPRClientAPIAdapter()
        {
            // The SDK version is a literal here rather than a shared constant. The shared secret
            // is read from the context once, at construction, so it must already be stored; if it
            // is absent or not a string, SharedS is null. SceneAttachment.Instance creates the
            // coroutine object on first use.
            config = new AdapterConfig
            {
                ServiceModuleName = "GDPRClientService",
                SDKVersion = "0.4.0",
                URL = URL,
                Logger = GGLogger.GetLogWriter(typeof(BrataRenGDPRClientAPIAdapter), false),
                HttpAdapter = new HttpAdapterUnityImpl(SceneAttachment.Instance),
                SharedS = Context.Context.GetInstance().GetData(CoreConsts.Context.NAME, CoreConsts.Context.KEY__GG_API_SHARED_SECRET) as string
            };
        }

        public void AcceptToS(AcceptToSRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail)
        {
            // The caller's own callbacks go to the helper, so nothing is unpacked or filtered
            // here.
            GGRESTAdapterHelper.DoRESTPost<AcceptToSRESTRequest, GDPRRESTResponse>(config, ENDPOINT__ACCEPT_TOS, i_request, i_onSuccess, i_onFail);
        }

        public void AcceptConsent(AcceptConsentRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail)
        {
            GGRESTAdapterHelper.DoRESTPost<AcceptConsentRESTRequest, GDPRRESTResponse>(config, ENDPOINT__ACCEPT_CONSENT, i_request, i_onSuccess, i_onFail);
        }

        public void DenyConsent(DenyConsentRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail)
        {
            // The deny call is a separate endpoint from accept; both decode into the same response
            // type.
            GGRESTAdapterHelper.DoRESTPost<DenyConsentRESTRequest, GDPRRESTResponse>(config, ENDPOINT__DENY_CONSENT, i_request, i_onSuccess, i_onFail);
        }

        public void ShowPersonalDataRequest(ShowPersonalDataRequestRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail)
        {
            GGRESTAdapterHelper.DoRESTPost<ShowPersonalDataRequestRESTRequest, GDPRRESTResponse>(config, ENDPOINT__SHOW_PERSONAL_DATA, i_request, i_onSuccess, i_onFail);
        }

        /// <summary>
        /// Uses the same response type as the show request it belongs to.
        /// </summary>
        public void VerifyEmailForShowPersonalData(VerifyEmailForShowPersonalDataRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail)
        {
            GGRESTAdapterHelper.DoRESTPost<VerifyEmailForShowPersonalDataRESTRequest, GDPRRESTResponse>(config, ENDPOINT__VERIFY_EMAIL, i_request, i_onSuccess, i_onFail);
        }

        public void GetUserData(GetUserDataRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail)
        {
            // The only call whose response type differs; its extra data is reachable only by
            // casting the response the success callback receives.
            GGRESTAdapterHelper.DoRESTPost<GetUserDataRESTRequest, GetUserDataRESTResponse>(config, ENDPOINT__GET_USER_DATA, i_request, i_onSuccess, i_onFail);
        }

        public void DeletePersonalDataRequest(DeletePersonalDataRequestRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail)
        {
            // Like the other calls, the result comes back only through the caller's callbacks.
            GGRESTAdapterHelper.DoRESTPost<DeletePersonalDataRequestRESTRequest, GDPRRESTResponse>(config, ENDPOINT__DELETE_PERSONAL_DATA, i_request, i_onSuccess, i_onFail);
        }
    }
}
