/*
 * Implements IHttpAdapter on Unity: each call starts a coroutine through the injected controller
 * and reports back through one HttpResponseHandler with response text, error kind, bytes, error
 * payload and optional headers. Get and Post use the WWW class with a frame-by-frame timeout
 * count; Put uses UnityWebRequest with its own whole-second timeout.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.CoroutineController;

namespace BrataRen.Framework.Http
{
	public class HttpAdapterUnityImpl : IHttpAdapter
	{
		public const float DEFAULT_REQUEST_TIMEOUT = 5; //Seconds

		private float timeoutValue;
		private readonly ICoroutineController coroutineController;

		public HttpAdapterUnityImpl(ICoroutineController i_coroutineController, float i_timeoutSeconds = DEFAULT_REQUEST_TIMEOUT)
		{
			coroutineController = i_coroutineController;
			timeoutValue = i_timeoutSeconds;
		}

		public void Get(string i_url, HttpResponseHandler i_callback, bool i_onlyBytes = false, bool i_includeHTTPHeader = false)
		{
			coroutineController.Start(request(i_url, null, i_callback, i_onlyBytes, i_includeHTTPHeader));
		}

		public void Post(string i_url, Byte[] i_payload, HttpResponseHandler i_callback, bool i_includeHTTPHeader = false, Dictionary<string, string> i_headers = null)
		{
			coroutineController.Start(request(i_url, i_payload, i_callback, false, i_includeHTTPHeader, i_headers));
		}

		public void Put(string i_url, Byte[] i_payload, HttpResponseHandler i_callback, bool i_includeHTTPHeader = false, Dictionary<string, string> i_headers = null)
		{
			coroutineController.Start(unityPutRequest(i_url, i_payload, i_callback, false, i_includeHTTPHeader, i_headers));
		}

		/// <summary>
		/// Headers are attached only through the constructors that take them; a null payload makes
		/// a GET, any payload a POST.
		/// </summary>
		private IEnumerator request(string i_url, byte[] i_payload, HttpResponseHandler i_callback, bool i_onlyBytes = false, bool i_includeHTTPHeader = false, Dictionary<string, string> i_headers = null)
		{
			WWW www = null;
			if (i_headers != null)
				www = i_payload == null ? new WWW(i_url, (byte[]) null, i_headers) : new WWW(i_url, i_payload, i_headers);
			else
				www = i_payload == null ? new WWW(i_url) : new WWW(i_url, i_payload);

			float timer = 0;
			bool requestFailedTimeout = false;
			// The timer adds Time.deltaTime each frame, so with 5 seconds at 60 frames per second
			// the request gives up after about 300 frames; it follows frame time, including time
			// scale.
			while (!www.isDone)
			{
				if (timer > timeoutValue)
				{
					requestFailedTimeout = true;
					break;
				}

				timer += Time.deltaTime;

				yield return null;
			}

			if (requestFailedTimeout || !string.IsNullOrEmpty(www.error))
			{
				// On a client error the error text goes in the first slot and the response body in
				// the error-payload slot; a timeout passes the string form of HttpError.Timeout in
				// both, and no bytes.
				if (!requestFailedTimeout)
					i_callback(www.error, HttpError.Client, www.bytes, www.text, i_includeHTTPHeader ? new Dictionary<string, string>(www.responseHeaders) : null);
				else
					i_callback(HttpError.Timeout + "", HttpError.Timeout, null, HttpError.Timeout + "", null);

				www.Dispose();
				www = null;
				yield break;
			}

			// With i_onlyBytes the text slot is an empty string and callers read the bytes
			// instead.
			i_callback(i_onlyBytes == false ? www.text : string.Empty, HttpError.None, www.bytes, null, i_includeHTTPHeader ? new Dictionary<string, string>(www.responseHeaders) : null);

			www.Dispose();
			www = null;
		}

		IEnumerator unityPutRequest(string i_url, byte[] i_payload, HttpResponseHandler i_callback, bool i_onlyBytes = false, bool i_includeHTTPHeader = false, Dictionary<string, string> i_headers = null)
		{
			using (UnityWebRequest uwr = UnityWebRequest.Put(i_url, i_payload))
			{
				if (i_headers != null)
				{
					foreach (var keyValue in i_headers)
					{
						uwr.SetRequestHeader(keyValue.Key, keyValue.Value);
					}
				}

				// Rounds up to whole seconds, e.g. 2.5 becomes 3.
				uwr.timeout = Mathf.CeilToInt(timeoutValue);
				yield return uwr.SendWebRequest();

				// Network failures and HTTP status failures both report HttpError.Client.
				if (uwr.isNetworkError || uwr.isHttpError)
				{
					i_callback(uwr.error, HttpError.Client, uwr.downloadHandler.data, uwr.downloadHandler.text, i_includeHTTPHeader ? uwr.GetResponseHeaders() : null);
				}
				else
				{
					i_callback(i_onlyBytes == false ? uwr.downloadHandler.text : string.Empty, HttpError.None, uwr.downloadHandler.data, null, i_includeHTTPHeader ? uwr.GetResponseHeaders() : null);
				}
			}
		}
	}
}
