/*
 * Defines two HTTP client contracts: a callback-based adapter whose results arrive through
 * HttpResponseHandler, and a Task-based adapter that returns System.Net.Http response messages.
 * Both cover GET, POST and PUT with raw byte payloads and optional per-request headers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;

namespace BrataRen.Framework.Http
{
    /// <summary>
    /// None means no error occurred; Client and Timeout tell the two failure kinds apart.
    /// </summary>
    public enum HttpError
    {
        None,
        Client,
        Timeout
    }

    /// <summary>
    /// Receives the body as both text and bytes; the error payload and response headers default to
    /// null when the invoker omits them.
    /// </summary>
    public delegate void HttpResponseHandler(string i_responseAsText, HttpError i_error, byte[] i_responseAsBytes, string i_errorPayload = null, Dictionary<string, string> i_responseHTTPHeader = null);

    public interface IHttpAdapter
    {
        /// <summary>
        /// Only Get has i_onlyBytes; Post and Put instead take a byte body and optional request
        /// headers.
        /// </summary>
        void Get(string i_url, HttpResponseHandler i_callback, bool i_onlyBytes = false, bool i_includeHTTPHeader = false);
        void Post(string i_url, byte[] i_payload, HttpResponseHandler i_callback, bool i_includeHTTPHeader = false, Dictionary<string, string> i_headers = null);
        void Put(string i_url, byte[] i_payload, HttpResponseHandler i_callback, bool i_includeHTTPHeader = false, Dictionary<string, string> i_headers = null);
    }

    /// <summary>
    /// Async version of HttpAdapter implementation.
    /// </summary>
    public interface IHttpAdapterAsync
    {
        void SetDefaultRequestHeaders(Dictionary<string, string> i_headers = null);
        Task<HttpResponseMessage> Get(string i_url);
        Task<HttpResponseMessage> Post(string i_url, byte[] i_payload, Dictionary<string, string> i_headers = null);
        Task<HttpResponseMessage> Put(string i_url, byte[] i_payload, Dictionary<string, string> i_headers = null);
        /// <summary>
        /// This is the general form and takes any HttpMethod; payload and headers are optional, so
        /// it also covers verbs without a body.
        /// </summary>
        Task<HttpResponseMessage> Send(HttpMethod i_method, string i_url, byte[] i_payload = null, Dictionary<string, string> i_headers = null);
    }
}
