/*
 * Screens one IP address against a remote risk service with a signed HTTP GET and converts the
 * reply into a CheckIPResponse. CheckIP encodes a small JSON message as unpadded base64url and
 * signs it with HMAC-SHA1. It appends the client, message and signature as query parameters, then
 * maps the JSON reply. Transport failures, bad status codes and unparsable bodies all give a
 * response with Action "unknown", which ClientOFACStatus reads as "error".
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
    public class OFACWellezoAdapter : IOFACAdapter
    {
        private readonly IHttpAdapterAsync httpAdapter;
        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(OFACWellezoAdapter), false);

        /// <summary>
        /// Binds the JSON reply by the JsonProperty names; fields missing from the body keep their
        /// defaults, so an absent "success" reads as false.
        /// </summary>
        private class WellezoOFACResponse
        {
            [JsonProperty(PropertyName = "success")]
            public bool Success;

            [JsonProperty(PropertyName = "prob_cb")]
            public string ProbCB;

            [JsonProperty(PropertyName = "action")]
            public string Action;

            [JsonProperty(PropertyName = "reason")]
            public string Reason;

            [JsonProperty(PropertyName = "error")]
            public string Error;
        }

        public OFACWellezoAdapter()
        {
            this.httpAdapter = new HttpAdapterAsyncImpl(5f, true);
        }

        public async Task<CheckIPResponse> CheckIP(CheckIPRequest i_request)
        {
            String base64UrlInputMessage = "{\"ip_address\": \"" + i_request.IP + "\"}";
            String base64MessageEncoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(base64UrlInputMessage));

            // Converts standard base64 to the URL-safe form: "+" becomes "-", "/" becomes "_" and
            // padding is removed, so the value can sit in a query string without escaping.
            String urlMessage = base64MessageEncoded.Replace("+", "-").Replace("/", "_").Replace("=", string.Empty);
            String clientSharedSecret = "CLIENT_SHARED_SECRET_PLACEHOLDER";

            String encodedSignature = HMACSHA1Encode_2(urlMessage, clientSharedSecret);
            // Same conversion for the signature: a 20-byte HMAC-SHA1 digest is 28 base64
            // characters ending in one "=", which leaves 27 characters here.
            String urlSignature = encodedSignature.Replace("+", "-").Replace("/", "_").Replace("=", string.Empty);
            CheckIPResponse ofacResult = null;

            WellezoOFACResponse response = null;
            try
            {
                String url = attachGetParamsToURL(getAPIEndpoint() + "/riskservice/riskservice", urlMessage, urlSignature);
                var result = await this.httpAdapter.Get(url);
                // A non-success HTTP status throws here and takes the catch path like any network
                // or JSON error, with the exception message as Detail.
                result.EnsureSuccessStatusCode();

                string content = await result.Content.ReadAsStringAsync();
                response = JsonConvert.DeserializeObject<WellezoOFACResponse>(content);
            }
            catch (Exception e)
            {
                ofacResult = new CheckIPResponse();
                ofacResult.Status = "error";
                ofacResult.ResponseStatus = false;
                ofacResult.Action = "unknown";
                ofacResult.Reason = "MALFORMED_RESPONSE";
                ofacResult.Detail = e.Message;
                return ofacResult;
            }

            if (response != null)
            {
                ofacResult = new CheckIPResponse();
                // When success is false, Action becomes "unknown" and Reason comes from the
                // reply's error field instead.
                ofacResult.Status = response.Success ? "ok" : "error";
                ofacResult.ResponseStatus = response.Success;
                ofacResult.Action = response.Success ? response.Action : "unknown";
                ofacResult.Reason = response.Success ? response.Reason : response.Error;
            }
            else
            {
                ofacResult = new CheckIPResponse();
                ofacResult.Status = "error";
                ofacResult.ResponseStatus = false;
                ofacResult.Action = "unknown";
                ofacResult.Reason = "MALFORMED_RESPONSE";
                ofacResult.Detail = "Response object is null.";
            }

            return ofacResult;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input with the UTF-8 key and returns standard base64, so
        /// callers must apply the URL-safe conversion themselves.
        /// </summary>
        public static String HMACSHA1Encode_2(String i_inputString, String i_key)
        {
            byte[] keyByte = Encoding.UTF8.GetBytes(i_key);
            HMACSHA1 hmacsha1 = new HMACSHA1(keyByte);

            byte[] messageBytes = Encoding.UTF8.GetBytes(i_inputString);
            byte[] hashmessage = hmacsha1.ComputeHash(messageBytes);

            String output = Convert.ToBase64String(hashmessage);
            return output;
        }

        /// <summary>
        /// Only STAGING and PRODUCTION yield a URL; any other environment gives null, which string
        /// concatenation in CheckIP treats as empty, leaving just the path.
        /// </summary>
        private static String getAPIEndpoint()
        {
            String url = null;

            switch (GGApp.Environment)
            {
                case GGEnvironment.UNKNWON:
                    url = null;
                    break;

                case GGEnvironment.STAGING:
                    url = "https://riskapi.example/risk";
                    break;

                case GGEnvironment.PRODUCTION:
                    // For now the endpoint is the same.
                    url = "https://riskapi.example/risk";
                    break;

                default:
                    url = null;
                    break;
            }

            return url;
        }

        /// <summary>
        /// Values are appended without escaping, which relies on msg and sig already being
        /// base64url text.
        /// </summary>
        private static String attachGetParamsToURL(String i_url, String i_message, String i_sig)
        {
            StringBuilder uRBuilder = new StringBuilder();
            uRBuilder.Append(i_url)
                     .Append("?")
                     .Append("client=").Append("CLIENT_ID_PLACEHOLDER")
                     .Append("&msg=").Append(i_message)
                     .Append("&sig=").Append(i_sig);

            return uRBuilder.ToString();
        }
    }
}
