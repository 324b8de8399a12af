using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.OFACIntegrationSDK;
using Newtonsoft.Json.Linq;
using StandIns;
using StandIns.Server;
using Xunit;

// J26 (sanctions check): at boot the public IP is looked up and checked by the sanctions API, and
// the status is tracked as "ofac_iap_status"; the rules it rests on.
[Collection("Engine")]
public class OfacTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "ofac-tests", Guid.NewGuid().ToString("N"));
    StandInServer server;
    int port;

    public OfacTests()
    {
        server = StandInServer.Start(Path.Combine(root, "server"));
        port = new Uri(server.BaseUrl).Port;
        Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
    }

    public void Dispose()
    {
        if (server != null) server.Dispose();
        Environment.SetEnvironmentVariable(StandInServer.Setting, null);
    }

    // What the sanctions API answers for this machine's address (the one address the tests use).
    void Listed(string answer)
    {
        File.WriteAllText(server.DataFile(SanctionsBackend.ListFile), "{\"127.0.0.1\": \"" + answer + "\"}");
    }

    IOFACIntegrationService Boot()
    {
        GameRunner.Start(Path.Combine(root, "device"));
        return ServiceLocator.Instance.GetService<IOFACIntegrationService>();
    }

    int Checks() { lock (server.Log) return server.Log.Count(l => l.StartsWith("sanctions ")); }

    List<JObject> StatusEvents()
    {
        return AnalyticsBackend.Received(server).Where(e => (string)e["name"] == "ofac_iap_status").ToList();
    }

    // The status a call hands to its success callback ("failed" from its error callback).
    static string Answer(Action<Action<string>, Action> call)
    {
        string status = null;
        call(s => status = s, () => status = "failed");
        Assert.True(Engine.Until(() => status != null), "no answer");
        return status;
    }

    [Fact]
    public void J26_BootLooksUpTheIpChecksItAndTracksTheStatus()
    {
        Listed("reject");
        Boot();

        Assert.True(Engine.Until(() => StatusEvents().Count == 1, 60));
        Assert.Equal("blocked", (string)StatusEvents()[0]["params"]["type"]);
        lock (server.Log)
        {
            int ip = server.Log.IndexOf("GET api.example/ip");
            Assert.True(ip >= 0);
            Assert.True(server.Log.IndexOf("sanctions 127.0.0.1: reject") > ip);
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WithoutTheServer_TheCheckFailsOpenAndTheGameGoesOn()
    {
        server.Dispose();
        server = null;
        Boot();

        string pending = Path.Combine(UnityEngine.Application.persistentDataPath, "ga_pending_events.json");
        Func<JToken> status = () => File.Exists(pending)
            ? JArray.Parse(File.ReadAllText(pending)).FirstOrDefault(e => (string)e["name"] == "ofac_iap_status") : null;
        Assert.True(Engine.Until(() => status() != null, 15));
        Assert.Equal("enabled", (string)status()["params"]["type"]);
        Assert.Empty(Engine.Errors);
        Assert.Contains("button PlayButton\n", Engine.Dump());
    }

    [Fact]
    public void StatusMapping_ScreenEnabled_RejectBlocked_ErrorAndNoAnswerError_AndTheServiceFailsOpen()
    {
        Listed("error");
        var ofac = Boot();
        // The API's error reaches the caller and the event as "enabled": purchases stay open.
        Assert.True(Engine.Until(() => StatusEvents().Count == 1, 60));
        Assert.Equal("enabled", (string)StatusEvents()[0]["params"]["type"]);

        Assert.Equal("error", Answer((ok, err) => ofac.CheckIP("127.0.0.1", ok, err)));
        Listed("screen");
        Assert.Equal("enabled", Answer((ok, err) => ofac.CheckIP("127.0.0.1", ok, err)));
        Listed("reject");
        Assert.Equal("blocked", Answer((ok, err) => ofac.CheckIP("127.0.0.1", ok, err)));
        server.Dispose();
        server = null;
        Assert.Equal("error", Answer((ok, err) => ofac.CheckIP("127.0.0.1", ok, err)));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Signature_IsUrlSafeHmacSha1OfTheMessage()
    {
        // RFC 2202, HMAC-SHA1 test case 2.
        Assert.Equal("7/zfauXrL6LSdBbV8YTfnCWafHk=", OFACWellezoAdapter.HMACSHA1Encode_2("what do ya want for nothing?", "Jefe"));
    }

    [Fact]
    public void AnAnswerHoldsTenMinutes_AnErrorIsAskedAgainAtOnce()
    {
        Listed("error");
        var ofac = Boot();
        // The boot's check has come back (its status is tracked).
        Assert.True(Engine.Until(() => StatusEvents().Count == 1, 60));

        Listed("screen");
        float asked = UnityEngine.Time.realtimeSinceStartup;
        Assert.Equal("enabled", Answer(ofac.CheckStatusForClient));
        Assert.Equal(2, Checks());

        // Frames ran while the answer came: go on, a game second a frame, to 599 seconds after the call.
        // (A frame takes real time only while an answer is on the wire.)
        Listed("reject");
        while (UnityEngine.Time.realtimeSinceStartup < asked + 598f) Engine.Frame(1f);
        Engine.Frame(asked + 599f - UnityEngine.Time.realtimeSinceStartup);
        Assert.Equal("enabled", Answer(ofac.CheckStatusForClient));
        Assert.Equal(2, Checks());

        Engine.Frame(2f);
        Assert.Equal("blocked", Answer(ofac.CheckStatusForClient));
        Assert.Equal(3, Checks());
    }
}
