// Stand-in for the game's servers (GDPR backend, A/B-test backend, analytics collector, public-IP
// service, sanctions check, remote-config and promo files), which are not rebuilt: one plain HTTP
// server on 127.0.0.1. Each backend is a file beside this one that registers its routes; the files
// it serves lie in its data folder. The game's code keeps its URLs: the setting GAME_SERVER (this
// server's base URL) makes the network stand-ins send a request for https://<host>/<path> to
// GAME_SERVER/<host>/<path>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace StandIns.Server
{
    public class StandInRequest
    {
        public string Method;
        public string Host;      // the game's host the request was meant for, e.g. "cdn.example"
        public string Path;      // the path on that host, e.g. "/cfg.json"
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];
        public string RemoteAddress;
        public string BodyText { get { return Encoding.UTF8.GetString(Body); } }
    }

    public class StandInResponse
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static StandInResponse Text(string text, int status = 200, string contentType = "application/json")
        {
            return new StandInResponse { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
        }
    }

    public class StandInServer : IDisposable
    {
        public const string Setting = "GAME_SERVER";

        /// <summary>The secret the backends sign their answers with (setting GAME_SHARED_S); the host
        /// hands the same value to the game in the common context, as the app's build does.</summary>
        public static string SharedSecret = Environment.GetEnvironmentVariable("GAME_SHARED_S") ?? "stand-in-shared-secret";

        readonly HttpListener listener = new HttpListener();
        readonly List<KeyValuePair<string, Func<StandInRequest, StandInResponse>>> routes =
            new List<KeyValuePair<string, Func<StandInRequest, StandInResponse>>>();

        public string BaseUrl { get; private set; }
        public string DataDir { get; private set; }
        public readonly List<string> Log = new List<string>();

        /// <summary>Starts the server on 127.0.0.1 (port 0: a free one) over the data folder.</summary>
        public static StandInServer Start(string dataDir, int port = 0)
        {
            var server = new StandInServer();
            server.DataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            server.BaseUrl = "http://127.0.0.1:" + port;
            server.listener.Prefixes.Add(server.BaseUrl + "/");
            server.listener.Start();
            RegisterBackends(server);
            new Thread(server.Serve) { IsBackground = true }.Start();
            return server;
        }

        // Each backend is a static class beside this one with "public static void Register(StandInServer)".
        static void RegisterBackends(StandInServer server)
        {
            foreach (var type in typeof(StandInServer).Assembly.GetTypes())
                if (type.Namespace == typeof(StandInServer).Namespace && type.GetMethod("Register", new[] { typeof(StandInServer) }) != null && type.IsAbstract && type.IsSealed)
                    type.GetMethod("Register").Invoke(null, new object[] { server });
        }

        /// <summary>Handles requests whose "host/path" starts with the prefix, e.g. "cdn.example/".</summary>
        public void Route(string prefix, Func<StandInRequest, StandInResponse> handler)
        {
            lock (routes) routes.Add(new KeyValuePair<string, Func<StandInRequest, StandInResponse>>(prefix, handler));
        }

        public string DataFile(string name) { return Path.Combine(DataDir, name); }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            StandInResponse response;
            try
            {
                var request = Read(ctx.Request);
                lock (Log) Log.Add(request.Method + " " + request.Host + request.Path);
                Func<StandInRequest, StandInResponse> handler = null;
                string key = request.Host + request.Path;
                lock (routes)
                    foreach (var route in routes)
                        if (key.StartsWith(route.Key, StringComparison.Ordinal) && (handler == null)) handler = route.Value;
                response = handler != null ? handler(request) : StandInResponse.Text("not found", 404, "text/plain");
            }
            catch (Exception e)
            {
                response = StandInResponse.Text(e.Message, 500, "text/plain");
            }
            try
            {
                ctx.Response.StatusCode = response.Status;
                ctx.Response.ContentType = response.ContentType;
                foreach (var header in response.Headers) ctx.Response.Headers[header.Key] = header.Value;
                ctx.Response.ContentLength64 = response.Body.Length;
                ctx.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        static StandInRequest Read(HttpListenerRequest r)
        {
            var request = new StandInRequest { Method = r.HttpMethod, RemoteAddress = r.RemoteEndPoint.Address.ToString() };
            string path = r.Url.AbsolutePath.TrimStart('/');
            int slash = path.IndexOf('/');
            request.Host = slash < 0 ? path : path.Substring(0, slash);
            request.Path = slash < 0 ? "/" : path.Substring(slash);
            foreach (string name in r.QueryString.AllKeys)
                if (name != null) request.Query[name] = r.QueryString[name];
            foreach (string name in r.Headers.AllKeys) request.Headers[name] = r.Headers[name];
            using (var body = new MemoryStream())
            {
                r.InputStream.CopyTo(body);
                request.Body = body.ToArray();
            }
            return request;
        }

        /// <summary>The URL a request for the game's URL goes to when GAME_SERVER is set; else the URL itself.</summary>
        public static string MapUrl(string url)
        {
            string server = Environment.GetEnvironmentVariable(Setting);
            Uri uri;
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile) return url;
            if (uri.IsLoopback) return url;
            return server.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
        }

        // The backends' error answer: {"status": "error", "errorCode", "errorMessage"} with that HTTP status.
        internal static StandInResponse Error(int status, string message)
        {
            return StandInResponse.Text(JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "status", "error" }, { "errorCode", status }, { "errorMessage", message }
            }), status);
        }

        // The MD5 of the text's UTF-8 bytes in lowercase hex, as the backends sign their answers.
        internal static string Md5Hex(string text)
        {
            var sb = new StringBuilder();
            foreach (byte b in MD5.HashData(Encoding.UTF8.GetBytes(text))) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }
    }
}
