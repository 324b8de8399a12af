// Stand-in for the sanctions (OFAC) risk API (GET https://riskapi.example/risk/riskservice/riskservice
// ?client=<id>&msg=<m>&sig=<s>), which is not rebuilt. The message m is the base64url (unpadded) JSON
// {"ip_address": ...}; s is base64url(HMAC-SHA1(m, the client's secret)). A request from an unknown
// client or with a wrong signature is turned away (403). The address is looked up in sanctions.json
// of the server's data folder ({"<address>": "reject" | "error" | "screen"}, read at each request):
// a listed "reject" answers {"success": true, "action": "reject", "reason": "listed"}, "error" answers
// {"success": false, "error": ...}, any other address {"success": true, "action": "screen", "reason": ""}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns.Server
{
    public static class SanctionsBackend
    {
        public const string Host = "riskapi.example";
        public const string ListFile = "sanctions.json";

        // The clients and the secrets they sign with: the one the app's build names (its placeholders).
        public static readonly Dictionary<string, string> Clients = new Dictionary<string, string>
        {
            { "CLIENT_ID_PLACEHOLDER", "CLIENT_SHARED_SECRET_PLACEHOLDER" }
        };

        public static void Register(StandInServer server)
        {
            server.Route(Host + "/risk/riskservice/riskservice", request =>
            {
                string client, msg, sig, secret;
                request.Query.TryGetValue("client", out client);
                request.Query.TryGetValue("msg", out msg);
                request.Query.TryGetValue("sig", out sig);
                if (request.Method != "GET" || client == null || msg == null || sig == null)
                    return Answer(400, false, null, "client, msg and sig are required");
                lock (Clients)
                    if (!Clients.TryGetValue(client, out secret)) return Answer(403, false, null, "unknown client");
                using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret)))
                    if (Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(msg))) != sig)
                        return Answer(403, false, null, "invalid signature");

                string ip;
                try
                {
                    string padded = msg.Replace('-', '+').Replace('_', '/').PadRight(msg.Length + (4 - msg.Length % 4) % 4, '=');
                    ip = (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(padded)))["ip_address"];
                }
                catch (Exception) { return Answer(400, false, null, "malformed message"); }
                if (string.IsNullOrEmpty(ip)) return Answer(400, false, null, "no ip_address");

                string listed = null;
                string file = server.DataFile(ListFile);
                if (File.Exists(file))
                    JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)).TryGetValue(ip, out listed);
                lock (server.Log) server.Log.Add("sanctions " + ip + ": " + (listed ?? "screen"));
                switch (listed)
                {
                    case "reject": return Answer(200, true, "reject", null);
                    case "error": return Answer(200, false, null, "the check failed for " + ip);
                    default: return Answer(200, true, "screen", null);
                }
            });
        }

        static StandInResponse Answer(int status, bool success, string action, string error)
        {
            var answer = new Dictionary<string, object> { { "success", success } };
            if (success)
            {
                answer["action"] = action;
                answer["reason"] = action == "reject" ? "listed" : "";
            }
            else
            {
                answer["error"] = error;
            }
            return StandInResponse.Text(JsonConvert.SerializeObject(answer), status);
        }

        static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).Replace("+", "-").Replace("/", "_").Replace("=", string.Empty);
        }
    }
}
