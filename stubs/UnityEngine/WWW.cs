// Stand-in for the engine's web requests, WWW and UnityEngine.Networking.UnityWebRequest: real HTTP
// through the BCL's HttpClient (the game's hosts sent to the stand-in server when GAME_SERVER is set,
// see StandIns.Server.StandInServer.MapUrl), file:// URLs read from disk as the engine does; no
// network when the device stand-in is offline.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StandIns;
using StandIns.Server;

namespace UnityEngine
{
    // One request's outcome, shared by WWW and UnityWebRequest.
    internal sealed class HttpResult
    {
        internal long status;
        internal string reason, error;
        internal byte[] body = new byte[0];
        internal Dictionary<string, string> headers = new Dictionary<string, string>();

        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // Requests on the wire: while there are any, the engine's frames keep pace with real time.
        internal static int InFlight;

        internal static Task<HttpResult> Send(string url, string method, byte[] payload, IDictionary<string, string> headers, int timeoutSeconds)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Task.FromResult(ReadFile(url));
            if (!Device.Online) return Task.FromResult(new HttpResult { error = "Cannot resolve destination host" });
            System.Threading.Interlocked.Increment(ref InFlight);
            return Task.Run(async () =>
            {
                var result = new HttpResult();
                try
                {
                    var request = new HttpRequestMessage(new HttpMethod(method), StandInServer.MapUrl(url));
                    if (payload != null) request.Content = new ByteArrayContent(payload);
                    if (headers != null)
                        foreach (var h in headers)
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(h.Key);
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                    if (payload != null && method == "POST" && (headers == null || !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))))
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    // A timeout of zero or less becomes 30 seconds here, and the shared client's
                    // 30-second Timeout also cuts off any longer request. In Unity, a
                    // UnityWebRequest timeout of 0 means no timeout, and WWW has no timeout at
                    // all.
                    using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 30)))
                    using (var response = await client.SendAsync(request, cts.Token))
                    {
                        result.status = (int)response.StatusCode;
                        result.reason = response.ReasonPhrase;
                        result.body = await response.Content.ReadAsByteArrayAsync();
                        result.headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + result.status + " " + result.reason;
                        foreach (var h in response.Headers.Concat(response.Content.Headers))
                            result.headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        if (result.status >= 400) result.error = result.status + " " + result.reason;
                    }
                }
                catch (TaskCanceledException) { result.error = "Request timeout"; }
                catch (Exception e) { result.error = e.InnerException != null ? e.InnerException.Message : e.Message; }
                finally { System.Threading.Interlocked.Decrement(ref InFlight); }
                return result;
            });
        }

        static HttpResult ReadFile(string url)
        {
            string path = Uri.UnescapeDataString(url.Substring("file://".Length));
            if (!File.Exists(path)) return new HttpResult { error = "Couldn't open file " + path };
            return new HttpResult { status = 0, body = File.ReadAllBytes(path) };
        }

        internal string Text
        {
            get
            {
                var enc = Encoding.UTF8;
                int skip = body.Length >= 3 && body[0] == 0xEF && body[1] == 0xBB && body[2] == 0xBF ? 3 : 0;
                return enc.GetString(body, skip, body.Length - skip);
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<HttpResult> task;
        Texture2D tex;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = HttpResult.Send(url, postData == null ? "GET" : "POST", postData, headers, 0);
        }

        HttpResult Result { get { return task.IsCompleted ? task.Result : null; } }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { var r = Result; return r == null ? null : r.error; } }
        public byte[] bytes { get { var r = Result; return r == null ? new byte[0] : r.body; } }
        public string text { get { var r = Result; return r == null ? "" : r.Text; } }
        public Dictionary<string, string> responseHeaders { get { var r = Result; return r == null ? new Dictionary<string, string>() : r.headers; } }

        // As the engine: the downloaded image, or an 8x8 placeholder when the data is no image.
        public Texture2D texture
        {
            get
            {
                if (tex == null && isDone)
                {
                    tex = new Texture2D(2, 2);
                    if (!tex.LoadImage(bytes)) tex = new Texture2D(8, 8);
                }
                return tex ?? new Texture2D(8, 8);
            }
        }
        public void Dispose() { }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes = new byte[0];
        public byte[] data { get { return bytes; } }
        public string text { get { return new HttpResult { body = bytes }.Text; } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPUT = "PUT";
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Task<HttpResult> task;

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }
        public static UnityWebRequest Put(string url, byte[] bodyData)
        {
            return new UnityWebRequest(url, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = HttpResult.Send(url, method, uploadHandler == null ? null : uploadHandler.data, headers, timeout);
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.doneWhen = () => isDone;
            return op;
        }

        HttpResult Result
        {
            get
            {
                if (task == null || !task.IsCompleted) return null;
                if (downloadHandler != null && !downloadHandler.isDone) { downloadHandler.bytes = task.Result.body; downloadHandler.isDone = true; }
                return task.Result;
            }
        }

        public bool isDone { get { return Result != null; } }
        public long responseCode { get { var r = Result; return r == null ? 0 : r.status; } }
        public bool isNetworkError { get { var r = Result; return r != null && r.error != null && r.status == 0; } }
        public bool isHttpError { get { return responseCode >= 400; } }
        public string error { get { var r = Result; return r == null ? null : r.status >= 400 ? "HTTP/1.1 " + r.status + " " + r.reason : r.error; } }
        public Dictionary<string, string> GetResponseHeaders()
        {
            var r = Result;
            return r == null ? null : r.headers.Where(h => h.Key != "STATUS").ToDictionary(h => h.Key, h => h.Value);
        }
        /// <summary>
        /// The body is empty here, so the request keeps running and its result stays readable.
        /// Unity's UnityWebRequest.Dispose aborts the request and frees its resources, after which
        /// the object must not be used.
        /// </summary>
        public void Dispose() { }
    }
}
