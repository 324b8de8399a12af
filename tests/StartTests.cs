using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BrataRen.Framework.Services;
using StandIns;
using StandIns.Server;
using Xunit;

// J1 (start): Game.Awake as the host starts it, through the services' boot to the main menu.
[Collection("Engine")]
public class StartTests
{
    [Fact]
    public void J1_FirstStartShowsTheMenuAndTheNextStartWhatItStored()
    {
        var data = GameRunner.NewDataFolder();
        GameRunner.Start(data);

        Assert.Empty(Engine.Errors);
        Assert.NotNull(GameServices.GetDB());
        var screen = Engine.Dump();
        foreach (var button in new[] { "PlayButton", "SettingsButton", "ThemeButton", "RateButton", "RemoveAdsButton" })
            Assert.Contains("button " + button + "\n", screen);
        Assert.Equal("0", Engine.Texts()["ScoreLabel"]);
        Assert.DoesNotContain("StarLabel", Engine.Texts().Keys);

        // What a finished game leaves: a best score.
        GameServices.GetHighScore().NewScore(1234);
        GameRunner.Restart(data);

        Assert.Empty(Engine.Errors);
        Assert.Equal("1234", Engine.Texts()["ScoreLabel"]);
        Assert.Contains("button PlayButton\n", Engine.Dump());
    }

    // The star system is on when the game config says so (an A/B test from the backend): the
    // star canvas, with the star count kept across starts; on a day-first device too (the
    // limited-time themes' dates).
    [Fact]
    public void WithTheStarSystemTheMenuShowsTheStarsKept()
    {
        var data = GameRunner.NewDataFolder();
        using (var server = StandInServer.Start(data + "-server"))
        {
            File.WriteAllText(server.DataFile(ABTestBackend.TestFile), "{ \"testKey\": \"stars\", \"variants\": { \"on\": { \"StarSystemEnabled\": 1 } } }");
            Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                // The test registers during the first start; its values count from the next one.
                GameRunner.Start(data);
                Assert.True(Engine.Until(() => GameServices.GetABTest().IsInABTest(), 10));
                GameRunner.Restart(data);
                Assert.Empty(Engine.Errors);
                Assert.Equal("0", Engine.Texts()["StarLabel"]);
                Assert.Equal("0", Engine.Texts()["ScoreLabel"]);

                GameServices.GetStarService().AddStar(25);
                GameRunner.Restart(data);

                Assert.Empty(Engine.Errors);
                Assert.Equal("25", Engine.Texts()["StarLabel"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable(StandInServer.Setting, null);
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
