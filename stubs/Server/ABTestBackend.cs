// Stand-in for the game's A/B-test backend at https://abtest.example: it serves the test described
// by abtest.json in the server's data folder (none when the file is absent), e.g.
//   { "testKey": "star_system", "variants": { "stars": { "StarSystemEnabled": 1 }, "control": {} } }
// A player (userId) gets one variant of it, the same at every call (chosen by a hash of test key and
// user id). POST /register answers the test and variant (or none), POST /status answers whether a
// test key still runs, POST /status/notify records how the player's flow ended. Requests lacking the
// common fields are refused as the game's request validation defines them. Success answers are
// signed as the game checks them: header = base64(md5hex("<responseTimestamp>-<status>-[...-]<secret>")),
// the secret being the setting GAME_SHARED_S (or SharedSecret, set by a test).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static StandIns.Server.StandInServer;

namespace StandIns.Server
{
    public static class ABTestBackend
    {
        public const string Host = "abtest.example";
        public const string TestFile = "abtest.json";

        public static string SharedSecret = StandInServer.SharedSecret;

        public static void Register(StandInServer server)
        {
            server.Route(Host + "/", request =>
            {
                if (request.Method != "POST") return Error(405, "POST only");
                JObject body;
                try { body = JObject.Parse(request.BodyText); }
                catch (Exception) { return Error(400, "request is no JSON"); }
                foreach (var field in new[] { "appId", "appVersion", "userId", "platform", "sdkVersion" })
                    if (string.IsNullOrEmpty((string)body[field])) return Error(400, field + " is required");

                string userId = (string)body["userId"];
                JObject test = LoadTest(server);
                string testKey = test == null ? null : (string)test["testKey"];
                string log;
                StandInResponse response;
                switch (request.Path)
                {
                    case "/register":
                        if (test == null)
                        {
                            log = "no test";
                            response = Ok(null, null);
                            break;
                        }
                        string variant = VariantOf(test, userId);
                        var answer = new JObject
                        {
                            { "testKey", testKey }, { "variant", variant }, { "variantData", test["variants"][variant] }
                        };
                        log = "registered in " + testKey + ", variant " + variant;
                        response = Ok(new JProperty("test", answer), testKey + "-" + variant);
                        break;
                    case "/status":
                        if (string.IsNullOrEmpty((string)body["testKey"])) return Error(400, "testKey is required");
                        string status = (string)body["testKey"] == testKey ? "running" : "ended";
                        log = (string)body["testKey"] + " " + status;
                        response = Ok(new JProperty("testStatus", status), status);
                        break;
                    case "/status/notify":
                        if (test == null || (string)body["testKey"] != testKey) return Error(404, "no such test running");
                        if ((string)body["variant"] != VariantOf(test, userId)) return Error(409, "not the player's variant");
                        int flowEndStatus = (int?)body["flowEndStatus"] ?? 0;
                        if (flowEndStatus < 1 || flowEndStatus > 3) return Error(400, "invalid flowEndStatus");
                        log = testKey + " flow ended with " + flowEndStatus;
                        response = Ok(null, null);
                        break;
                    default:
                        return Error(404, "no such endpoint");
                }
                lock (server.Log) server.Log.Add("abtest " + userId + ": " + log);
                return response;
            });
        }

        static JObject LoadTest(StandInServer server)
        {
            string file = server.DataFile(TestFile);
            if (!File.Exists(file)) return null;
            var test = JObject.Parse(File.ReadAllText(file));
            var variants = test["variants"] as JObject;
            if (string.IsNullOrEmpty((string)test["testKey"]) || variants == null || !variants.HasValues)
                throw new InvalidDataException(TestFile + " needs a testKey and at least one variant");
            return test;
        }

        static string VariantOf(JObject test, string userId)
        {
            var names = ((JObject)test["variants"]).Properties().Select(p => p.Name).ToList();
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes((string)test["testKey"] + "-" + userId));
            return names[BitConverter.ToUInt16(hash, 0) % names.Count];
        }

        static StandInResponse Ok(JProperty payload, string signedPart)
        {
            long timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string signed = timestamp + "-ok-" + (signedPart != null ? signedPart + "-" : "") + SharedSecret;
            var answer = new JObject
            {
                { "responseTimestamp", timestamp },
                { "status", "ok" },
                { "header", Convert.ToBase64String(Encoding.UTF8.GetBytes(Md5Hex(signed))) }
            };
            if (payload != null) answer.Add(payload);
            return StandInResponse.Text(answer.ToString(Formatting.None));
        }
    }
}
