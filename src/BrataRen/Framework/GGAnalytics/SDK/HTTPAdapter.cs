/*
 * Posts analytics and attribution events as UTF-8 JSON and reports the outcome through callbacks.
 * Each internal entry point serializes the event, builds a request coroutine and hands it to a
 * SceneAdapter, so a live SceneAdapter is needed to drive it. The request polls once per frame
 * until done, then calls exactly one of onSuccess or onFailure. Events go to
 * config.AnalyticsEndpoint and attribution events go to config.AttributionEndPoint.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    using System;
    using System.Collections;
    using System.Text;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json;
    using UnityEngine;

    public static class HTTPAdapter
    {
        private const int TIMEOUT = 5;

        internal static void SendEvent(SceneAdapter adapter, GAConfig config, Event anEvent, Action onSuccess, Action onFailure)
        {
            adapter.AttachCoroutine(SendEvent(config, anEvent, onSuccess, onFailure));
        }

        /// <summary>
        /// Not an iterator itself: serialization runs as soon as this is called, and only the
        /// returned Request iterator is deferred to the coroutine.
        /// </summary>
        private static IEnumerator SendEvent(GAConfig config, Event anEvent, Action onSuccess, Action onFailure)
        {
            string jsonEvent = JsonConvert.SerializeObject(anEvent);
            byte[] postData = Encoding.UTF8.GetBytes(jsonEvent);
            return Request(config.AnalyticsEndpoint, postData, onSuccess, onFailure);
        }

        internal static void SendAttribution(SceneAdapter adapter, GAConfig config, Event attributionEvent, Action onSuccess, Action onFailure)
        {
            adapter.AttachCoroutine(SendAttribution(config, attributionEvent, onSuccess, onFailure));
        }

        private static IEnumerator SendAttribution(GAConfig config, Event attributionEvent, Action onSuccess, Action onFailure)
        {
            string jsonEvent = JsonConvert.SerializeObject(attributionEvent);
            byte[] postData = Encoding.UTF8.GetBytes(jsonEvent);
            return Request(config.AttributionEndPoint, postData, onSuccess, onFailure);
        }

        /// <summary>
        /// Passing post data makes WWW send a POST request.
        /// </summary>
        private static IEnumerator Request(string url, byte[] postData, Action onSuccess, Action onFailure)
        {
            WWW www = new WWW(url, postData);
            while(!www.isDone)
            {
                yield return null;
            }

            // Success needs both no transport error and a body of exactly "ok"; a reply with any
            // other body, such as "OK" or "ok" with a trailing newline, goes to onFailure.
            if(string.IsNullOrEmpty(www.error) && www.text == "ok")
            {
                onSuccess();
            }
            else
            {
                Debug.LogWarning("[GA, HTTP] There was an error sending event, event will be buffered in local storage. Details: " + www.error + " Code: " + GetStatusCode(www));
                onFailure();
            }
        }

        /// <summary>
        /// Reads the status line that WWW stores under the "STATUS" header, so "HTTP/1.1 503
        /// Service Unavailable" gives 503. Returns 0 when no headers were received or the line does
        /// not match the pattern.
        /// </summary>
        private static int GetStatusCode(WWW www)
        {
            int statusCode = 0;

            if(www.responseHeaders.Count > 0)
            {
                string statusLine = www.responseHeaders["STATUS"];
                Regex rex = new Regex(@"^HTTP/\d+\.\d+ (\d{3})");
                Match match = rex.Match(statusLine);
                if(match.Success)
                {
                    statusCode = int.Parse(match.Groups[1].ToString());
                }
            }

            return statusCode;
        }
    }
}
