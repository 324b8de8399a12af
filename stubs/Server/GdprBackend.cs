// Stand-in for the game's data-policy (GDPR) backend at https://gdpr.example/v1/: it keeps per
// player (userId) the accepted terms, the consent answer with its locale, the e-mail address and
// whether it is verified, in gdpr-users.json of the server's data folder. A show-my-data request
// issues a code that is logged (as if mailed) and checked by the verify call; a delete request
// forgets the player. Success answers are signed as the game checks them: header =
// base64(md5hex("<responseTimestamp>-<status>[-<email>]-<shared secret>")), the secret being the
// setting GAME_SHARED_S (or SharedSecret, set by a test).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static StandIns.Server.StandInServer;

namespace StandIns.Server
{
    public static class GdprBackend
    {
        public const string Host = "gdpr.example";

        public static string SharedSecret = StandInServer.SharedSecret;

        public class Player
        {
            public bool tosAccepted;
            public string consent;
            public string locale;
            public string email;
            public bool emailIsVerified;
            public string pendingCode;
        }

        public static void Register(StandInServer server)
        {
            var players = Load(server);
            var random = new Random();
            Func<JObject, Player> player = request =>
            {
                string userId = (string)request["userId"];
                Player p;
                if (!players.TryGetValue(userId, out p)) players[userId] = p = new Player();
                return p;
            };

            server.Route(Host + "/v1/", request =>
            {
                JObject body;
                try { body = JObject.Parse(request.BodyText); }
                catch (Exception) { return Error(400, "request is no JSON"); }
                if (string.IsNullOrEmpty((string)body["userId"]) || string.IsNullOrEmpty((string)body["appId"]))
                    return Error(400, "userId and appId are required");

                string userId = (string)body["userId"];
                string log;
                StandInResponse response;
                lock (players)
                {
                    switch (request.Path)
                    {
                        case "/v1/tos/accept":
                            player(body).tosAccepted = true;
                            log = "tos accepted";
                            response = Ok(null);
                            break;
                        case "/v1/consent/accept":
                        case "/v1/consent/deny":
                            player(body).consent = request.Path.EndsWith("accept") ? "accept" : "deny";
                            player(body).locale = (string)body["locale"];
                            log = "consent " + player(body).consent + " (" + player(body).locale + ")";
                            response = Ok(null);
                            break;
                        case "/v1/personaldata/show":
                            string email = (string)body["email"];
                            if (string.IsNullOrEmpty(email) || !email.Contains("@")) return Error(400, "invalid email");
                            var p = player(body);
                            p.email = email;
                            p.emailIsVerified = false;
                            p.pendingCode = random.Next(100000, 1000000).ToString();
                            log = "code " + p.pendingCode + " mailed to " + email;
                            response = Ok(null);
                            break;
                        case "/v1/personaldata/verify":
                            Player known;
                            if (!players.TryGetValue(userId, out known) || known.pendingCode == null
                                || known.email != (string)body["email"] || known.pendingCode != (string)body["emailVerificationCode"])
                                return Error(403, "wrong email or code");
                            known.emailIsVerified = true;
                            known.pendingCode = null;
                            log = "email " + known.email + " verified, personal data mailed to it";
                            response = Ok(null);
                            break;
                        case "/v1/user/data":
                            Player data;
                            players.TryGetValue(userId, out data);
                            var userdata = new Dictionary<string, object>
                            {
                                { "email", data == null ? null : data.email },
                                { "emailIsVerified", data != null && data.emailIsVerified }
                            };
                            log = "user data asked";
                            response = Ok(userdata);
                            break;
                        case "/v1/personaldata/delete":
                            players.Remove(userId);
                            log = "player forgotten";
                            response = Ok(null);
                            break;
                        default:
                            return Error(404, "no such endpoint");
                    }
                    Save(server, players);
                }
                lock (server.Log) server.Log.Add("gdpr " + userId + ": " + log);
                return response;
            });
        }

        static StandInResponse Ok(Dictionary<string, object> userdata)
        {
            long timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string signed = timestamp + "-ok-" + (userdata != null ? userdata["email"] + "-" : "") + SharedSecret;
            var answer = new Dictionary<string, object>
            {
                { "responseTimestamp", timestamp },
                { "status", "ok" },
                { "header", Convert.ToBase64String(Encoding.UTF8.GetBytes(Md5Hex(signed))) }
            };
            if (userdata != null) answer["userdata"] = userdata;
            return StandInResponse.Text(JsonConvert.SerializeObject(answer));
        }

        static Dictionary<string, Player> Load(StandInServer server)
        {
            string file = server.DataFile("gdpr-users.json");
            return File.Exists(file)
                ? JsonConvert.DeserializeObject<Dictionary<string, Player>>(File.ReadAllText(file))
                : new Dictionary<string, Player>();
        }

        static void Save(StandInServer server, Dictionary<string, Player> players)
        {
            File.WriteAllText(server.DataFile("gdpr-users.json"), JsonConvert.SerializeObject(players, Formatting.Indented));
        }
    }
}
