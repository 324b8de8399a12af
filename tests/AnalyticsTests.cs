using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Context;
using BrataRen.Framework.GGAnalytics.SDK;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using com.adjust.sdk;
using Newtonsoft.Json.Linq;
using StandIns;
using StandIns.Server;
using Xunit;

[Collection("Engine")]
public class AnalyticsTests : IDisposable
{
    /// <summary>
    /// A GUID-named root gives each test its own server data and device folder.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "analytics-tests", Guid.NewGuid().ToString("N"));
    StandInServer collector;
    /// <summary>
    /// Kept so CollectorBack can restart the server on the same port, which keeps the app's
    /// configured URL valid.
    /// </summary>
    int port;
    /// <summary>
    /// The PayloadExtras Func reads this field at each tracking call, so a change shows in later
    /// events: "start" carries "7", and revenue tracked after it becomes 8 carries "8".
    /// </summary>
    int gameIndex = 7;

    public AnalyticsTests()
    {
        collector = StandInServer.Start(Path.Combine(root, "server"));
        port = new Uri(collector.BaseUrl).Port;
        System.Environment.SetEnvironmentVariable(StandInServer.Setting, collector.BaseUrl);
    }

    public void Dispose()
    {
        // The collector is null after a CollectorDown with no CollectorBack.
        if (collector != null) collector.Dispose();
        System.Environment.SetEnvironmentVariable(StandInServer.Setting, null);
    }

    void CollectorDown() { collector.Dispose(); collector = null; }

    void CollectorBack() { collector = StandInServer.Start(Path.Combine(root, "server"), port); }

    // The context the game's ContextInitializer fills, then the services as GGApp registers them.
    IAnalyticsService StartApp(BufferType bufferType = BufferType.SYNC)
    {
        // Each StartApp uses the same device folder, so the pending file survives between starts.
        NewProcess(Path.Combine(root, "device"));
        ContextBuilder.Create()
            .BeginContext("AnalyticsService")
                .PutData("ApplicationId", "YOUR_APPLICATION_ID", false)
                .PutData("AdjustAppToken", "YOUR_ADJUST_APP_TOKEN", false)
                .PutData("AdjustAttributionEventToken", string.Empty, false)
                .PutData("AdjustRevenueEventToken", "YOUR_ADJUST_REVENUE_EVENT_TOKEN", false)
                .PutData("AdjustCustomEventTokenMap", new Dictionary<string, string>
                {
                    { "start", "YOUR_ADJUST_START_EVENT_TOKEN" },
                    { "gameover", "YOUR_ADJUST_GAMEOVER_EVENT_TOKEN" }
                }, false)
                .PutData("PayloadExtras", new Dictionary<string, Func<string>> { { "game_index", () => gameIndex.ToString() } }, false)
                .PutData("BufferType", bufferType, false)
            .EndContext();

        ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService>
        {
            { typeof(IPersistencyService), new PersistencyService(new IDataStoreAdapter[] { new PlayerPrefsAdapter() }) },
            { typeof(IUserService), new UserService() },
            { typeof(IAnalyticsService), new AnalyticsService() }
        });
        return ServiceLocator.Instance.GetService<IAnalyticsService>();
    }

    /// <summary>
    /// kind defaults to ordinary events; "attribution" entries are fetched separately.
    /// </summary>
    List<JObject> Received(string kind = "event") { return AnalyticsBackend.Received(collector, kind); }

    List<string> Names() { return Received().Select(e => (string)e["name"]).ToList(); }

    // Frames for a second of real time: the sends that were under way have their answers.
    static void Settle() { Engine.Until(() => false, 1f); }

    // The collector has taken n events and the app has dropped them from its buffer.
    bool Delivered(int n) { return Engine.Until(() => Received().Count == n && Pending().Count == 0); }

    static List<string> Pending()
    {
        // The pending file is a JSON array of events; a missing file means nothing is pending.
        return File.Exists(PendingFile) ? JArray.Parse(File.ReadAllText(PendingFile)).Select(e => (string)e["name"]).ToList() : new List<string>();
    }

    static string PendingFile { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "ga_pending_events.json"); } }

    [Fact]
    public void J19_TheGamesEventsReachTheCollectorAndAdjustFromTheStart()
    {
        GameRunner.Start(Path.Combine(root, "device"));
        Assert.True(Engine.Tap("NoticeAcceptButton"));
        foreach (var button in new[] { "PlayButton", "PauseButton", "HomeButton" })
        {
            Assert.True(Engine.Tap(button), button);
            Engine.Seconds(1);
        }
        Assert.True(Engine.Until(() => Names().Contains("backtomenu"), 10));
        // The first game counts as game_index "1" when run by the full game.
        Assert.Equal("1", (string)Received().First(e => (string)e["name"] == "start")["params"]["game_index"]);
        Assert.Equal("YOUR_ADJUST_APP_TOKEN", Adjust.Sessions.Single().Key);
        // The full game uses its own token map, which also maps the menu event.
        Assert.Equal(new[] { "YOUR_ADJUST_START_EVENT_TOKEN", "YOUR_ADJUST_MENU_EVENT_TOKEN" }, Adjust.Events.Select(e => e.eventToken));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EventsAndRevenueReachTheCollectorAndAdjust()
    {
        var analytics = StartApp();
        analytics.TrackEvent("start", new Dictionary<string, string> { { "mode", "classic" } });
        gameIndex = 8;
        analytics.TrackRevenue(199, new Dictionary<string, string> { { "isoCurrencyCode", "EUR" } });

        // 4 = install and login from the first start, plus the two tracked events.
        Assert.True(Delivered(4) && Engine.Until(() => Received("attribution").Count == 1));
        Assert.Equal(new[] { "install", "login", "start", "revenue" }, Names());
        var start = Received()[2];
        Assert.Equal("EVENT", (string)start["type"]);
        Assert.Equal("YOUR_APPLICATION_ID", (string)start["app_id"]);
        Assert.Equal("classic", (string)start["params"]["mode"]);
        Assert.Equal("7", (string)start["params"]["game_index"]);
        var revenue = Received()[3];
        Assert.Equal("REVENUE", (string)revenue["type"]);
        Assert.Equal(199, (int)revenue["amount"]);
        Assert.Equal("8", (string)revenue["params"]["game_index"]);

        Assert.Equal("YOUR_ADJUST_APP_TOKEN", Adjust.Sessions.Single().Key);
        Assert.Equal(new[] { "YOUR_ADJUST_START_EVENT_TOKEN", "YOUR_ADJUST_REVENUE_EVENT_TOKEN" }, Adjust.Events.Select(e => e.eventToken));
        // The collector gets the amount of 199 as it is, while Adjust gets 199 / 100 = 1.99.
        Assert.Equal(1.99, Adjust.Events[1].revenue.Value, 3);
        Assert.Equal("EUR", Adjust.Events[1].currency);
        // Adjust's adid comes back through the service and is sent once as the attribution.
        Assert.False(string.IsNullOrEmpty((string)Received("attribution")[0]["params"]["adid"]));
    }

    [Fact]
    public void OnlyEventsInTheTokenMapReachAdjust()
    {
        var analytics = StartApp();
        analytics.TrackEvent("ui", new Dictionary<string, string> { { "button", "settings" } });
        analytics.TrackEvent("gameover");
        analytics.TrackRevenue(99);

        // 5 = install, login, ui, gameover and revenue; "ui" reaches the collector but not Adjust.
        Assert.True(Delivered(5));
        Assert.Contains("ui", Names());
        Assert.Equal(new[] { "YOUR_ADJUST_GAMEOVER_EVENT_TOKEN", "YOUR_ADJUST_REVENUE_EVENT_TOKEN" }, Adjust.Events.Select(e => e.eventToken));
        Assert.Null(Adjust.Events[0].revenue);
        // Revenue tracked without a currency code goes to Adjust as USD.
        Assert.Equal("USD", Adjust.Events[1].currency);
    }

    [Fact]
    public void EventsTrackedWhileTheCollectorIsDownAreSentAfterARestart()
    {
        CollectorDown();
        var analytics = StartApp();
        analytics.TrackEvent("start");
        analytics.TrackEvent("gameover");
        Settle();
        Engine.Quit();

        // Install and login are pending too, because the collector was down from the first start.
        Assert.Equal(new[] { "install", "login", "start", "gameover" }, Pending());

        CollectorBack();
        StartApp();
        Assert.True(Delivered(5));
        // The second start adds a login after the four kept events, but no new install.
        Assert.Equal(new[] { "install", "login", "start", "gameover", "login" }, Names());
    }

    [Theory]
    [InlineData(BufferType.SYNC)]
    [InlineData(BufferType.ASYNC)]
    public void BufferKeepsFailedEventsInOrderAndRetriesOnResume(BufferType bufferType)
    {
        var analytics = StartApp(bufferType);
        // 2 = install and login.
        Assert.True(Delivered(2));
        CollectorDown();
        analytics.TrackEvent("a");
        analytics.TrackEvent("b");
        Settle();
        Engine.Pause(true);
        // After the pause, the failed events are in the pending file in the order they were
        // tracked.
        Assert.Equal(new[] { "a", "b" }, Pending());

        CollectorBack();
        // Resuming retries the buffer, so the kept events are sent before "c".
        Engine.Pause(false);
        Assert.True(Delivered(4));
        analytics.TrackEvent("c");
        Assert.True(Delivered(5));
        Assert.Equal(new[] { "install", "login", "a", "b", "c" }, Names());
    }

    [Fact]
    public void DestroyAnalyticsDataDropsWhatIsKept()
    {
        CollectorDown();
        var analytics = StartApp();
        analytics.TrackEvent("start");
        Settle();
        Assert.True(File.Exists(PendingFile));

        analytics.DestroyAnalyticsData();
        // DestroyAnalyticsData deletes the pending file, which held install, login and start.
        Assert.False(File.Exists(PendingFile));

        CollectorBack();
        Engine.Pause(false);
        analytics.TrackEvent("after");
        // Only "after" arrives, because the earlier events were dropped.
        Assert.True(Delivered(1));
        Settle();
        Assert.Equal(new[] { "after" }, Names());
    }
}
