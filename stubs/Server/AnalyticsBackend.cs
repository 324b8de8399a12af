// Stand-in for the game's analytics collector (analytics.example), which is not rebuilt: it takes
// the SDK's events (POST /v1/event) and attributions (POST /v1/attribution), one JSON object each,
// keeps them in its data folder (analytics/event.jsonl, analytics/attribution.jsonl) and answers
// "ok", the body the SDK counts as delivered. A body that is no event of an app gets 400.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns.Server
{
    public static class AnalyticsBackend
    {
        public const string Host = "analytics.example";

        static readonly object fileLock = new object();

        public static void Register(StandInServer server)
        {
            server.Route(Host + "/v1/event", request => Collect(server, request, "event"));
            server.Route(Host + "/v1/attribution", request => Collect(server, request, "attribution"));
        }

        static StandInResponse Collect(StandInServer server, StandInRequest request, string kind)
        {
            if (request.Method != "POST") return StandInResponse.Text("method not allowed", 405, "text/plain");
            JObject received;
            try { received = JObject.Parse(request.BodyText); }
            catch (JsonException) { return StandInResponse.Text("not json", 400, "text/plain"); }
            if (string.IsNullOrEmpty((string)received["app_id"]) || string.IsNullOrEmpty((string)received["type"]))
                return StandInResponse.Text("app_id and type required", 400, "text/plain");

            lock (fileLock)
            {
                Directory.CreateDirectory(server.DataFile("analytics"));
                File.AppendAllText(FileOf(server, kind), received.ToString(Formatting.None) + "\n");
            }
            return StandInResponse.Text("ok", 200, "text/plain");
        }

        static string FileOf(StandInServer server, string kind)
        {
            return Path.Combine(server.DataFile("analytics"), kind + ".jsonl");
        }

        /// <summary>What the collector has taken so far, oldest first: kind "event" or "attribution".</summary>
        public static List<JObject> Received(StandInServer server, string kind = "event")
        {
            var list = new List<JObject>();
            lock (fileLock)
            {
                if (!File.Exists(FileOf(server, kind))) return list;
                foreach (string line in File.ReadAllLines(FileOf(server, kind)))
                    if (line.Length > 0) list.Add(JObject.Parse(line));
            }
            return list;
        }
    }
}
