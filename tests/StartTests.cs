using System;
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
}
