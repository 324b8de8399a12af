/*
 * Helpers for the REST layer: turning failed HTTP results into GGRESTErrorResponse objects,
 * building rich-text log lines for calls and replies, and hashing header parameters together with
 * a shared value.
 */
using System;
using System.Text;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using Newtonsoft.Json;

namespace BrataRen.Framework.Core
{
	public static class GGRESTUtils
	{
		public static void FixRequestPlatform(GGRESTBaseRequest i_request)
		{
		}

		/// <summary>
		/// Returns null when there was no HTTP error. Otherwise it tries the error payload as JSON;
		/// an empty payload, a null result or any exception yields the generic error. Example: a
		/// timeout arrives with the string form of HttpError.Timeout as payload, which is not JSON,
		/// so the generic error carries the response text as its message.
		/// </summary>
		public static GGRESTErrorResponse ParseErrorResponse(string i_responseText, HttpError i_httpError, string i_errorPayload)
		{
			GGRESTErrorResponse errorResponse = null;
			if (i_httpError != HttpError.None)
			{
				if (!string.IsNullOrEmpty(i_errorPayload))
				{
					try
					{
						errorResponse = JsonConvert.DeserializeObject<GGRESTErrorResponse>(i_errorPayload);
						if (errorResponse == null)
							errorResponse = CreateGenericResponseParseError(i_responseText);
					}
					catch (Exception)
					{
						errorResponse = CreateGenericResponseParseError(i_responseText);
					}
				}
				else
				{
					errorResponse = CreateGenericResponseParseError(i_responseText);
				}
			}

			return errorResponse;
		}

		public static GGRESTErrorResponse CreateGenericResponseParseError(string i_responseText)
		{
			// The message is the response text, or a fixed fallback when that is empty; Header
			// stays null.
			return new GGRESTErrorResponse() { Header = null, Status = GGRESTConsts.PAYLOAD_KEY__RESPONSE_STATUS__ERROR, ErrorCode = GGRESTConsts.CommonResponseCodes.UNKNWOWN, ErrorMessage = !string.IsNullOrEmpty(i_responseText) ? i_responseText : "Cannot parse error response" };
		}

		public static string CreateCallLogString(string i_serviceName, string i_httpMethod, string i_apiEndpoint, string i_endpointURL, string i_requestData, string i_sdkVersion)
		{
			StringBuilder sb = new StringBuilder();
			// The heading is wrapped in a Unity rich-text color tag; the call heading shows the
			// full endpoint URL, which is repeated on the next line.
			return sb.Append("<color=#ff8c00ff>")
					 .Append("Calling ").Append(i_serviceName).Append(" service [").Append(i_httpMethod).Append("] \"").Append(i_endpointURL).Append("\"")
					 .Append("</color> ")
					 .Append("\n\t--EndpointURL: ").Append(i_endpointURL)
					 .Append("\n\t--RequestData: ").Append(i_requestData)
					 .Append("\n\t--SDKVersion: ").Append(i_sdkVersion)
					 .ToString();
		}

		public static string CreateResponseLogString(string i_serviceName, string i_apiEndpoint, string i_endpointURL, string i_responseData, HttpError i_httpError, string i_errorPayload)
		{
			StringBuilder sb = new StringBuilder();
			return sb.Append("<color=#ff8c00ff>")
					 .Append("Response to ").Append(i_serviceName).Append(" service \"").Append(i_apiEndpoint).Append("\"")
					 .Append("</color> ")
					 .Append("\n\t--EndpointURL: ").Append(i_endpointURL)
					 .Append("\n\t--ResponseData: ").Append(i_responseData)
					 .Append("\n\t--HTTPError: ").Append(i_httpError)
					 .Append("\n\t--ErrorPayload: ").Append(i_errorPayload)
					 .ToString();
		}

		/// <summary>
		/// Appends each parameter followed by a dash and then the shared value, e.g. ("a", "b")
		/// gives "a-b-" plus the shared value; that text is MD5-hashed and the hash string
		/// base64-encoded, the same encoding validateAPIResponse applies. With no parameters it
		/// returns null.
		/// </summary>
		private static string createHeaderHash(string i_sharedS, params string[] i_params)
		{
			string hash = null;
			if (i_params != null && i_params.Length > 0)
			{
				StringBuilder sb = new StringBuilder();
				foreach (var param in i_params)
				{
					sb.Append(param).Append("-");
				}

				sb.Append(i_sharedS);

				var stringToHash = sb.ToString();
				var firstMd5 = MD5Tool.CalculateMD5Hash(stringToHash);

				var encodedFirstMd5 = Convert.ToBase64String(Encoding.UTF8.GetBytes(firstMd5));

				hash = encodedFirstMd5;
			}

			return hash;
		}
	}
}
