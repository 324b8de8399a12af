using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameConfig;
using BrataRen.Framework.Services.User;
using StandIns;
using StandIns.Server;
using Xunit;

// J20 (A/B test) from the start, against the A/B-test backend stand-in; then its rules, with the
// A/B-test service booted as GGApp boots it, GameServices' own callbacks, and the game config.
[Collection("Engine")]
public class ABTestTests : IDisposable
{
    /// <summary>
    /// A GUID-named temp folder keeps server data and device storage apart between test instances;
    /// the "device" subfolder is reused by every Start, so what one start persists is there for the
    /// next.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "abtest-tests-" + Guid.NewGuid().ToString("N"));
    readonly StandInServer server;
    /// <summary>
    /// Ordered log of callbacks as "success key", "fail code", "exit key" and "completed", cleared
    /// at each Start so assertions see only the latest launch.
    /// </summary>
    readonly List<string> calls = new List<string>();
    ABTestService service;

    public ABTestTests()
    {
        server = StandInServer.Start(Path.Combine(folder, "server"));
        // The game reads the backend's base URL from this variable, so it must be set before any
        // start.
        Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
    }

    public void Dispose()
    {
        server.Dispose();
        Environment.SetEnvironmentVariable(StandInServer.Setting, null);
        // The backend's secret is static; one test changes it, so it is put back here before the
        // next test in the collection runs.
        ABTestBackend.SharedSecret = StandInServer.SharedSecret;
    }

    void Serve(string testKey, string variants)
    {
        // Concatenates the JSON: testKey goes in quoted and variants raw, so Serve("stars", "{
        // \"on\": {...} }") writes { "testKey": "stars", "variants": { "on": {...} } }. Nothing is
        // escaped, so the key must be plain text.
        File.WriteAllText(server.DataFile(ABTestBackend.TestFile), "{ \"testKey\": \"" + testKey + "\", \"variants\": " + variants + " }");
    }

    // One start of the game on the same device: the services GGApp boots before the A/B test, the
    // A/B-test service with GameServices' callbacks (each also noted here), then the game config.
    void Start(bool withGameConfig = true)
    {
        // A new process on the same device folder, so the second Start in a test sees the test
        // kept by the first.
        NewProcess(Path.Combine(folder, "device"));
        // The shared secret goes into the context the service checks the backend's signature with;
        // the refused-signature test changes only the backend's copy, so the two then differ.
        Context.GetInstance().PutData(CoreConsts.Context.NAME, CoreConsts.Context.KEY__GG_API_SHARED_SECRET, StandInServer.SharedSecret, false);
        calls.Clear();
        // Reflection fetches GameServices' private static handlers so the service drives the game
        // config as it does in the game.
        var onSuccess = GameServicesCallback<Action<ABTestInstanceData>>("OnABRegisterSuccess");
        var onFail = GameServicesCallback<Action<int, string>>("OnABRegisterFail");
        var onExit = GameServicesCallback<Action<string, string>>("OnABExitTest");
        var onCompleted = GameServicesCallback<Action>("OnABTestBootFlowCompleted");
        // Each lambda logs the call, then forwards it to GameServices only when withGameConfig is
        // set, the case where IGameConfig is registered; "completed" is always forwarded.
        service = new ABTestService("YOUR_GAME_ID", Device.VersionName, "android",
            test => { calls.Add("success " + test.TestKey); if (withGameConfig) onSuccess(test); },
            (code, message) => { calls.Add("fail " + code); if (withGameConfig) onFail(code, message); },
            (testKey, payload) => { calls.Add("exit " + testKey); if (withGameConfig) onExit(testKey, payload); },
            () => { calls.Add("completed"); onCompleted(); });
        // Persistence and user services are loaded before the A/B-test service, the order GGApp
        // uses.
        ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService>
        {
            { typeof(IPersistencyService), new PersistencyService(new IDataStoreAdapter[] { new PlayerPrefsAdapter() }) },
            { typeof(IUserService), new UserService() },
            { typeof(IABTestService), service },
        });
        if (withGameConfig)
        {
            ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService> { { typeof(IGameConfig), new GameConfigProvider() } });
            // Applies any persisted test values to the config; this is what lets a kept test take
            // effect at a start without a backend.
            GameServices.GetGameConfig().GetPersistedABTestValues();
        }
    }

    static T GameServicesCallback<T>(string name) where T : Delegate
    {
        // GetMethod with NonPublic and Static finds the private handler; CreateDelegate throws if
        // the name is not found or the signature does not match T.
        return (T)Delegate.CreateDelegate(typeof(T), typeof(GameServices).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static));
    }

    bool Completed() { return calls.Contains("completed"); }

    static IGameConfig Config { get { return GameServices.GetGameConfig(); } }

    /// <summary>
    /// The persisted registered test as a string, or null when none is kept.
    /// </summary>
    static string KeptTest { get { return ServiceLocator.Instance.GetService<IPersistencyService>().GetString(ABTestServiceConsts.PERSISTENCY_KEY__REGISTERED_TEST, null); } }

    /// <summary>
    /// The lock keeps the server from writing to its log while it is searched; Engine.Until polls
    /// until the text appears or it times out.
    /// </summary>
    bool ServerLogged(string text) { return Engine.Until(() => { lock (server.Log) return server.Log.Any(l => l.Contains(text)); }); }

    // The test registers at the first start the backend serves it; its values override the defaults
    // there, and are kept for the next start, which needs no backend to apply them (the star system shows).
    [Fact]
    public void J20_AServedTestOverridesTheConfigDefaultsAndIsKeptForTheNextStart()
    {
        string device = Path.Combine(folder, "device");
        GameRunner.Start(device);
        Assert.True(Engine.Until(() => GameServices.GetABTest().IsABTestLoaded()));
        Assert.False(GameServices.GetABTest().IsInABTest());
        Assert.Equal(0, Config.GetInt("StarSystemEnabled"));
        Assert.Equal(1, Config.GetInt("Themes"));

        // The first start saw no test, so the player registers at this second start.
        Serve("stars", "{ \"on\": { \"StarSystemEnabled\": 1, \"Themes\": 0 } }");
        Restart(device);
        Assert.True(Engine.Until(() => GameServices.GetABTest().IsInABTest()));
        Assert.Equal("on", GameServices.GetABTest().GetRegisteredTest().Variant);
        Assert.Equal(1, Config.GetInt("StarSystemEnabled"));
        Assert.Equal(0, Config.GetInt("Themes"));
        Assert.Equal(250, Config.GetInt("StarTier1Cost"));
        Assert.True(ServerLogged("stars flow ended with 1"));

        // With the server gone, the third start can only apply the values kept from the second.
        server.Dispose();
        Restart(device);
        Assert.Equal(1, Config.GetInt("StarSystemEnabled"));
        Assert.Equal(0, Config.GetInt("Themes"));
        Assert.Equal("0", Text("StarLabel"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnUnreachableBackendTakesTheRegisterFailPathAndKeepsTheDefaults()
    {
        Serve("stars", "{ \"on\": { \"StarSystemEnabled\": 1 } }");
        // The URL now points at a closed port, so the register request fails.
        server.Dispose();
        Start();
        // Registration runs asynchronously, so the service is still loading right after Start
        // returns.
        Assert.True(service.IsABTestLoading());
        Assert.True(Engine.Until(Completed));
        // Fail comes before completed, and the flow still finishes.
        Assert.Equal(new[] { "fail 10000", "completed" }, calls);
        Assert.True(service.IsABTestLoaded());
        Assert.False(service.IsABTestLoading());
        Assert.Null(service.GetRegisteredTest());
        Assert.Equal(0, Config.GetInt("StarSystemEnabled"));
    }

    // A proxy answers the register call with its maintenance page (HTTP 200, no JSON).
    [Fact]
    public void AMaintenancePageInsteadOfTheAnswerTakesTheRegisterFailPath()
    {
        Serve("stars", "{ \"on\": { \"StarSystemEnabled\": 1 } }");
        server.Route("maintenance/", request => StandInResponse.Text("<html>Down for maintenance</html>", 200, "text/html"));
        // Sends the register call to the maintenance route, which answers with HTML instead of
        // JSON.
        Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl + "/maintenance");
        Start();
        Assert.True(Engine.Until(Completed));
        Assert.Equal(new[] { "fail 10000", "completed" }, calls);
        Assert.Null(service.GetRegisteredTest());
        Assert.Equal(0, Config.GetInt("StarSystemEnabled"));
    }

    [Fact]
    public void AnAnswerNotSignedWithTheSharedSecretIsRefused()
    {
        Serve("stars", "{ \"on\": { \"StarSystemEnabled\": 1 } }");
        // The backend now signs with a secret that differs from the one put in the context.
        ABTestBackend.SharedSecret = "another-secret";
        Start(withGameConfig: false);
        Assert.True(Engine.Until(Completed));
        Assert.Equal(new[] { "fail 10000", "completed" }, calls);
        Assert.Null(service.GetRegisteredTest());
        Assert.Null(KeptTest);
    }

    [Fact]
    public void AnEndedTestIsExitedAndThePlayerRegistersInTheRunningOne()
    {
        Serve("stars", "{ \"on\": { \"StarSystemEnabled\": 1 } }");
        Start(withGameConfig: false);
        Assert.True(Engine.Until(Completed));

        Serve("themes", "{ \"off\": { \"Themes\": 0 } }");
        Start(withGameConfig: false);
        // The kept "stars" test is loaded from persistence before the backend has answered.
        Assert.Equal("stars", service.GetRegisteredTest().TestKey);
        Assert.True(Engine.Until(Completed));
        // The ended test is exited before the new one is registered.
        Assert.Equal(new[] { "exit stars", "success themes", "completed" }, calls);
        Assert.Contains("\"themes\"", KeptTest);
        Assert.Equal(0, service.GetRegisteredTest().VariandDataAsDict["Themes"]);
    }

    [Fact]
    public void ForcingTheExitWaitsForTheFlowThenDropsTheKeptTest()
    {
        Serve("stars", "{ \"on\": { \"StarSystemEnabled\": 1 } }");
        Start(withGameConfig: false);
        // Returns false and does nothing while the register flow is still running.
        Assert.False(service.ForceToExitCurrentTest());
        Assert.True(Engine.Until(Completed));

        Assert.True(service.ForceToExitCurrentTest());
        // The exit callback comes after completed, and the kept test is removed.
        Assert.Equal(new[] { "success stars", "completed", "exit stars" }, calls);
        Assert.False(service.IsInABTest());
        Assert.Null(KeptTest);
    }
}
