// Stand-in for the game's remote-config and promo file hosts (cdn.example, config.example,
// promo.example), which are not rebuilt: plain static files. A GET for https://<host>/<path> answers
// the file <data folder>/<host>/<path> of the stand-in server, e.g. cdn.example/1010-cfg.json (the
// config, a flat JSON object of string values) or the promo images beside it; 404 when it is absent.
using System;
using System.IO;

namespace StandIns.Server
{
    public static class ConfigBackend
    {
        public static readonly string[] Hosts = { "cdn.example", "config.example", "promo.example" };

        public static void Register(StandInServer server)
        {
            foreach (string host in Hosts)
                server.Route(host + "/", request => Serve(server, request));
        }

        static StandInResponse Serve(StandInServer server, StandInRequest request)
        {
            if (request.Method != "GET") return StandInResponse.Text("method not allowed", 405, "text/plain");
            string root = Path.GetFullPath(server.DataDir);
            string file = Path.GetFullPath(Path.Combine(root, request.Host, Uri.UnescapeDataString(request.Path).TrimStart('/')));
            if (!file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(file))
                return StandInResponse.Text("not found", 404, "text/plain");
            return new StandInResponse { ContentType = TypeOf(file), Body = File.ReadAllBytes(file) };
        }

        static string TypeOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": return "application/json";
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                default: return "application/octet-stream";
            }
        }
    }
}
