/*
 * Sends a JSON POST to a REST endpoint and turns the reply into a typed response or an error
 * response. The request is serialized and handed to the configured IHttpAdapter; in its callback,
 * transport errors go through GGRESTUtils.ParseErrorResponse and successful replies through
 * validateAPIResponse. A reply reaches the success handler only if its header matches the hash
 * built from the response and SharedS; every other outcome reaches the error handler, with the raw
 * response text alongside.
 */
using System;
using System.Text;
using BrataRen.Framework.Http;
using Newtonsoft.Json;

namespace BrataRen.Framework.Core.GGREST
{
	public static class GGRESTAdapterHelper
	{
		public static void DoRESTPost<REQUEST_TYPE, RESPONSE_TYPE>(AdapterConfig i_adapterConfig, string i_endpoint, REQUEST_TYPE i_request, Action<RESPONSE_TYPE, string> i_successResponseHandler, Action<GGRESTErrorResponse, string> i_errorResponseHandler) where REQUEST_TYPE : GGRESTBaseRequest where RESPONSE_TYPE : GGRESTBaseResponse
		{
			// Throws before anything is sent if any argument is null or the config fails
			// validation.
			if (i_adapterConfig == null || !i_adapterConfig.Validate() || i_request == null || i_successResponseHandler == null || i_errorResponseHandler == null)
				throw GGExceptionHelper.CreateException(GGCoreErrors.PARAMETERS_CANNOT_BE_VALIDATED, typeof(GGRESTAdapterHelper), "none");

			//1. Fix platform
			GGRESTUtils.FixRequestPlatform(i_request);

			// The JSON becomes the UTF-8 body; the endpoint URL is the config URL plus the
			// endpoint with no separator added, so "…/api/" and "login" give "…/api/login".
			var strRequestForHash = JsonConvert.SerializeObject(i_request);

			//3. Serialize request
			var serializedRequestBytes = (!string.IsNullOrEmpty(strRequestForHash)) ? Encoding.UTF8.GetBytes(strRequestForHash) : null;

			//5. Create Endpoint URL
			string endpointURL = i_adapterConfig.URL + i_endpoint;

			//6. Do PostRequest
			i_adapterConfig.HttpAdapter.Post(endpointURL, serializedRequestBytes, (i_responseAsText, i_httpError, i_responseAsBytes, i_errorPayload, i_responseHTTPHeader) =>
			{
				if (i_httpError != HttpError.None)
				{
					// On HTTP errors the adapter puts the body in the error-payload slot; a null
					// parse result falls back to a generic error built from the response text.
					var errorResponse = GGRESTUtils.ParseErrorResponse(i_responseAsText, i_httpError, i_errorPayload);
					if (errorResponse != null)
						i_errorResponseHandler(errorResponse, i_responseAsText);
					else
						i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
				}
				else
				{
					RESPONSE_TYPE successResponse = null;
					try
					{
						successResponse = JsonConvert.DeserializeObject<RESPONSE_TYPE>(i_responseAsText);
					}
					catch (JsonException)
					{
						//Not a response (e.g. a proxy's page): fails the validation below
					}

					//4. Validate Response by header
					var validateResult = GGRESTAdapterHelper.validateAPIResponse(successResponse, i_adapterConfig.SharedS);
					if (!validateResult)
					{
						i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
					}
					else
					{
						if (string.IsNullOrEmpty(successResponse.Status))
							successResponse.Status = GGRESTConsts.PAYLOAD_KEY__RESPONSE_STATUS__SUCCESS;
						
						i_successResponseHandler(successResponse, i_responseAsText);
					}
				}
			});
		}

		/// <summary>
		/// Accepts a response only when it passes its own Validate, carries a Header and builds a
		/// non-empty validation string; that string is MD5-hashed, the hash text is UTF-8 encoded
		/// and then base64-encoded, and the result must equal Header exactly. An error response
		/// builds a null string, so it never passes.
		/// </summary>
		public static bool validateAPIResponse(GGRESTBaseResponse i_successResponse, string i_sharedS)
		{
			bool validateSuccess = false;

			if (i_successResponse != null && i_successResponse.Validate())
			{
				if (!string.IsNullOrEmpty(i_successResponse.Header))
				{
					//Create validation string
					var validationForHash = i_successResponse.CreateValidationString(i_sharedS);
					if (!string.IsNullOrEmpty(validationForHash))
					{
						//Make hash
						var calculatedHeader = MD5Tool.CalculateMD5Hash(validationForHash);

						//Make it base64
						calculatedHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes(calculatedHeader));

						if (calculatedHeader == i_successResponse.Header)
							validateSuccess = true;
					}
				}
			}

			return validateSuccess;
		}
	}
}
