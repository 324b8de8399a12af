// Stand-in for the framework's public-IP service (GET https://api.example/ip), which is not rebuilt:
// it answers the address the request came from, signed as the framework's backends sign:
// {"responseTimestamp", "status": "ok", "ipAddress", "header"}, header =
// base64(md5hex("<responseTimestamp>-<ipAddress>-<shared secret>")), the secret being the setting
// GAME_SHARED_S (StandInServer.SharedSecret).
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace StandIns.Server
{
    public static class PublicIpBackend
    {
        public const string Host = "api.example";

        public static void Register(StandInServer server)
        {
            server.Route(Host + "/ip", request =>
            {
                if (request.Method != "GET" || request.Path != "/ip") return StandInResponse.Text("not found", 404, "text/plain");
                long timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                string ip = request.RemoteAddress;
                return StandInResponse.Text(JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "responseTimestamp", timestamp },
                    { "status", "ok" },
                    { "ipAddress", ip },
                    { "header", Convert.ToBase64String(Encoding.UTF8.GetBytes(StandInServer.Md5Hex(timestamp + "-" + ip + "-" + StandInServer.SharedSecret))) }
                }));
            });
        }
    }
}
