/*
 * The data-policy backend's calls. Each posts its request and answers through one of the two
 * callbacks, with the parsed response and the response text.
 */
using System;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Client.REST;

namespace BrataRen.Framework.Services.Client
{
    /// <summary>
    /// Every request type it takes derives from GDPRRESTRequest, so each call also sends the device
    /// Language alongside the common base-request fields.
    /// </summary>
    public interface IGDPRClientAPIAdapter
    {
        void AcceptToS(AcceptToSRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail);

        /// <summary>
        /// AcceptConsent and DenyConsent send the same shape, a Locale on top of Language, so only
        /// the method chosen carries the player's answer.
        /// </summary>
        void AcceptConsent(AcceptConsentRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail);

        void DenyConsent(DenyConsentRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail);

        void ShowPersonalDataRequest(ShowPersonalDataRequestRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail);

        /// <summary>
        /// Follows ShowPersonalDataRequest: it sends the same Email again together with the code
        /// the backend mailed to that address.
        /// </summary>
        void VerifyEmailForShowPersonalData(VerifyEmailForShowPersonalDataRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail);

        /// <summary>
        /// The success callback is typed with the base response, so the userdata dictionary of
        /// GetUserDataRESTResponse is reachable only through a cast.
        /// </summary>
        void GetUserData(GetUserDataRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail);

        void DeletePersonalDataRequest(DeletePersonalDataRequestRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTErrorResponse, string> i_onFail);
    }
}
