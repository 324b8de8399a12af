using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Theme;
using StandIns;
using StandIns.Server;
using UnityEngine;
using Xunit;

// J14 (remote config) and J15 (promo): the game started as the host starts it, its config file and
// promo images served by the config backend stand-in from the server's data folder.
[Collection("Engine")]
public class NetConfigTests : IDisposable
{
    /// <summary>
    /// The store link the promo config names; the promo test expects it as the data of the last
    /// VIEW intent.
    /// </summary>
    const string PromoLink = "https://play.google.com/store/apps/details?id=com.example.other";

    /// <summary>
    /// A unique temp folder for each test instance, so no cache or server file carries over between
    /// tests.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "netconfig-tests-" + Guid.NewGuid().ToString("N"));
    readonly string device;
    readonly StandInServer server;

    public NetConfigTests()
    {
        device = Path.Combine(folder, "device");
        server = StandInServer.Start(Path.Combine(folder, "server"));
        Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
    }

    public void Dispose()
    {
        server.Dispose();
        // Cleared, so no server address is left set for a later test.
        Environment.SetEnvironmentVariable(StandInServer.Setting, null);
    }

    // The config file the game names (GameServices: https://cdn.example/1010-cfg.json).
    void ServeConfig(string json)
    {
        // Single quotes in the test literals become double quotes, so {'a': '1'} is served as
        // {"a": "1"}.
        Put("1010-cfg.json", Encoding.UTF8.GetBytes(json.Replace('\'', '"')));
    }

    void Put(string path, byte[] content)
    {
        // The host name becomes a folder under the server's data directory, matching the "GET
        // cdn.example/..." lines the server logs.
        string file = Path.Combine(server.DataDir, "cdn.example", path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, content);
    }

    void ServePromoImages()
    {
        Put("promo/icon.png", File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "promo-icon.png")));
        Put("promo/picture.png", File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "promo-picture.png")));
    }

    /// <summary>
    /// Points the icon and picture at the paths ServePromoImages writes; without those files the
    /// downloads fail, which the retry test relies on.
    /// </summary>
    const string PromoConfig = "{ 'promoVersion': '1', 'promoAndroidURL': '" + PromoLink + "', " +
        "'promoIconURL': 'https://cdn.example/promo/icon.png', 'promoPictureURL': 'https://cdn.example/promo/picture.png' }";

    // Starts the game (or starts it again) and runs it until the config download has ended and
    // the game has applied it.
    void Start(bool again = false)
    {
        if (again) GameRunner.Restart(device); else GameRunner.Start(device);
        // LastSync is set once a download succeeds; the limit 10 passed to Until bounds the wait,
        // and the extra frame lets the game act on the new values.
        Assert.True(Engine.Until(() => GameServices.GetNetConfig().LastSync != null, 10));
        Engine.Frame();
    }

    /// <summary>
    /// The tests read null here as no popup having been shown.
    /// </summary>
    static string Popup() { return Text("MessageLabel"); }

    static Sprite SpriteOf(string name) { return Engine.Find(name).GetComponent<UnityEngine.UI.Image>().sprite; }

    [Fact]
    public void J14_ConfigIsFetchedAndItsValuesTaken()
    {
        ServeConfig("{ 'welcomeMessage': 'Winter is here', 'interstitialDelay': '2.5', 'decoration': '1', 'specialDayTheme': '9' }");
        Start();

        Assert.Contains("GET cdn.example/1010-cfg.json", server.Log);
        Assert.NotNull(GameServices.GetNetConfig().LastSync);
        Assert.Equal("Winter is here", Popup());
        Assert.Equal(1, PromoManager.CurrentDecoration);
        Assert.True(SpecialDayThemeManager.Instance.IsSpecialThemeActive());
        Assert.Equal(Theme.CHRISTMAS, SpecialDayThemeManager.Instance.GetActiveTheme());
        Assert.Empty(Engine.Errors);

        // The interstitial after a game waits the configured delay.
        Assert.True(Engine.Tap("Background"));
        Engine.Seconds(1);
        float shownAt = -1;
        // Records Time.time when the interstitial shows; the handler is removed in finally so it
        // does not outlive this test.
        Action<string, string, Dictionary<string, object>> shown = (unit, network, data) => shownAt = Time.time;
        MoPubManager.OnInterstitialShownEvent += shown;
        try
        {
            Assert.True(Engine.Tap("PlayButton"));
            Engine.Seconds(1);
            Assert.True(Engine.Tap("PauseButton"));
            Engine.Seconds(1);
            float home = Time.time;
            Assert.True(Engine.Tap("HomeButton"));
            Engine.Seconds(4);
            // Measured from the Home tap: with interstitialDelay 2.5 the ad must show between 2.5
            // and 3 seconds later.
            Assert.InRange(shownAt - home, 2.5f, 3f);
        }
        finally { MoPubManager.OnInterstitialShownEvent -= shown; }
    }

    [Fact]
    public void J15_ConfiguredPromoShowsItsButtonAndPictureAndOpensItsLink()
    {
        ServePromoImages();
        ServeConfig(PromoConfig);
        Start();

        Assert.True(Engine.Until(() => Shown("PromoButton"), 10));
        var icon = SpriteOf("PromoButton").texture;
        // The size and one sampled pixel are compared with the served icon file, so the downloaded
        // image is the one on the button.
        Assert.Equal(new[] { 96, 64 }, new[] { icon.width, icon.height });
        Assert.Equal(new Color32(200, 30, 40, 255), (Color32)icon.GetPixel(10, 10));

        Assert.True(Engine.Tap("PromoButton"));
        Engine.Seconds(1);
        Assert.Contains("image  BigPicture", Engine.Dump());
        var picture = SpriteOf("BigPicture").texture;
        Assert.Equal(new[] { 300, 200 }, new[] { picture.width, picture.height });
        Assert.Equal(new Color32(20, 60, 220, 255), (Color32)picture.GetPixel(150, 100));

        Assert.True(Engine.Tap("URLButton"));
        var intent = Device.Intents.Last();
        Assert.Equal("android.intent.action.VIEW", intent.Action);
        Assert.Equal(PromoLink, intent.Data);
        Assert.Empty(Engine.Errors);
    }

    // The downloaded config is kept for the next start: merged over what was cached (keys the new
    // file lacks stay), and used as it is when the server cannot be reached.
    [Fact]
    public void CachedConfigIsMergedAndUsedWithoutTheServer()
    {
        ServeConfig("{ 'interstitialDelay': '2.5', 'welcomeMessage': 'First' }");
        Start();
        Assert.Equal(2.5f, NetConfigManager.INTERSTITIAL_DELAY);

        ServeConfig("{ 'welcomeMessage': 'Second' }");
        Start(again: true);
        Assert.Equal("Second", Popup());
        Assert.Equal(2.5f, NetConfigManager.INTERSTITIAL_DELAY);

        // With the server gone, Start would wait for a sync that never comes, so the game is
        // restarted directly and the wait is on the cached delay instead.
        server.Dispose();
        GameRunner.Restart(device);
        Assert.True(Engine.Until(() => NetConfigManager.INTERSTITIAL_DELAY == 2.5f, 10));
        Assert.Null(GameServices.GetNetConfig().LastSync);
        Assert.Equal("Second", GameServices.GetNetConfig().GetString("welcomeMessage", null));
        // The cached message was already shown in the previous run, so no popup appears now.
        Assert.Null(Popup());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WelcomeMessageShowsOnceUntilItChanges()
    {
        ServeConfig("{ 'welcomeMessage': 'Hello' }");
        Start();
        Assert.Equal("Hello", Popup());

        // The same message on the next start is not shown again.
        Start(again: true);
        Assert.Null(Popup());

        ServeConfig("{ 'welcomeMessage': 'Hello again' }");
        Start(again: true);
        Assert.Equal("Hello again", Popup());
    }

    [Fact]
    public void OnlyAHigherActiveVersionShowsTheUpdatePopupWithTheStoreLink()
    {
        ServeConfig("{ 'activeAndroidVersion': '42' }");
        Start();
        Assert.Null(Popup());

        ServeConfig("{ 'activeAndroidVersion': '43' }");
        Start(again: true);
        Assert.Equal("A new version is available. Update now?", Popup());
        Assert.True(Engine.Tap("LinkButton"));
        Assert.Equal("https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID", Device.Intents.Last().Data);
    }

    // Images the server does not have are neither shown nor kept; the next start tries again.
    [Fact]
    public void FailedPromoDownloadIsNotShownAndIsRetried()
    {
        ServeConfig(PromoConfig);
        Start();
        Assert.True(Engine.Until(() => server.Log.Contains("GET cdn.example/promo/picture.png"), 10));
        // A half-second wait: the predicate is never true, so Until simply runs out, giving the
        // failed image download time to end.
        Engine.Until(() => false, 0.5f);
        Assert.False(Shown("PromoButton"));
        // promoPicture_w stays 0 while no picture is kept; after a good download it holds the
        // picture's width, 300.
        Assert.Equal(0, PlayerPrefs.GetInt("promoPicture_w"));

        ServePromoImages();
        Start(again: true);
        Assert.True(Engine.Until(() => Shown("PromoButton"), 10));
        Assert.Equal(300, PlayerPrefs.GetInt("promoPicture_w"));
    }
}
