using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Store;
using Billing;
using GooglePlayGames;
using Newtonsoft.Json.Linq;
using StandIns;
using StandIns.Server;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using Theme = BrataRen.Framework.Services.Theme.Theme;

// J10 (remove ads and the store), J16 (ads) and J21 (leaderboard and achievements), each from the
// start as the host runs the game, against the stand-in servers and SDKs.
[Collection("Engine")]
public class AdsStoreTests : IDisposable
{
    readonly string folder = GameRunner.NewDataFolder();
    readonly StandInServer server;
    readonly List<AdEvent> adEvents = new List<AdEvent>();

    public AdsStoreTests()
    {
        server = StandInServer.Start(folder + "-server");
        Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(StandInServer.Setting, null);
        Device.Locale = null;
        server.Dispose();
    }

    void Start(bool again = false)
    {
        if (again) GameRunner.Restart(folder); else GameRunner.Start(folder);
        adEvents.Clear();
        foreach (AdEvent e in new[] { AdEvent.BANNER_SHOWN, AdEvent.INTERSTITIAL_SHOWN, AdEvent.INTERSTITIAL_DISMISSED,
                                      AdEvent.REWARDED_SHOWN, AdEvent.REWARDED_REWARD_RECEIVED, AdEvent.REWARDED_DISMISSED })
            GameServices.GetAdvertising().AddListener(e, (ev, data) => adEvents.Add(ev));
    }

    static bool Banner { get { return GameServices.GetAdvertising().IsBannerShown(); } }

    static bool AdsEnabled { get { return GameServices.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED); } }

    static string Loc(Dict key) { return GameServices.GetLocalization().GetString(key); }

    static string Text(string name) { string t; return Engine.Texts().TryGetValue(name, out t) ? t : null; }

    static bool HasButton(string name) { return Engine.Dump().Contains("button " + name + "\n"); }

    static void Tap(string name) { Assert.True(Engine.Tap(name), "no button " + name); Engine.Seconds(1); }

    // A game from the menu, left through the pause menu's home button: the game's end.
    void PlayAndLeave(Action duringTheGame)
    {
        Tap("PlayButton");
        duringTheGame();
        Tap("PauseButton");
        Tap("HomeButton");
        Engine.Seconds(1);
        Assert.True(HasButton("PlayButton"));
    }

    int Count(AdEvent e) { return adEvents.Count(x => x == e); }

    [Fact]
    public void J10_TheRemoveAdsPopupListsThePriceAndAnUnpaidPurchaseFails()
    {
        Start();
        Tap("RemoveAdsButton");
        Assert.Equal(Loc(Dict.REMOVE_ADS_PANEL_TITLE), Text("Title"));
        Assert.Equal("€1.99", Text("PriceLabel"));
        Assert.True(HasButton("ConfirmButton"));

        Assert.True(Engine.Tap("ConfirmButton"));
        Engine.Frames(2);
        Assert.Equal(Loc(Dict.STORE_PURCHASE_FAILED_ERROR), Text("PriceLabel"));
        Assert.Contains("button ConfirmButton (not interactable)", Engine.Dump());
        Engine.Seconds(1);
        Assert.Equal("€1.99", Text("PriceLabel"));
        Assert.True(HasButton("ConfirmButton"));

        // Nothing was bought: restoring grants nothing, and the ads stay.
        bool restored = false;
        GameServices.GetStore().RestorePurchases(() => restored = true, () => { });
        Assert.True(restored);
        Tap("BackButton");
        Assert.True(AdsEnabled);
        Assert.True(HasButton("RemoveAdsButton"));
        PlayAndLeave(() => Assert.True(Banner));
        Assert.Equal(1, Count(AdEvent.INTERSTITIAL_SHOWN));

        // Opened and closed again: the same price, one purchase attempt per tap.
        Tap("RemoveAdsButton");
        Assert.Equal("€1.99", Text("PriceLabel"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J10_APaidPurchaseRemovesTheAdsForGoodAndReportsTheRevenue()
    {
        Start();
        BillingClient.SetPaidForTests(true);
        Tap("PlayButton");
        Assert.True(Banner);
        Tap("PauseButton");
        Tap("HomeButton");
        int interstitials = Count(AdEvent.INTERSTITIAL_SHOWN);

        Tap("RemoveAdsButton");
        Tap("ConfirmButton");
        Assert.False(AdsEnabled);
        Assert.False(Banner);
        Assert.True(HasButton("PlayButton"));
        Assert.False(HasButton("RemoveAdsButton"));
        Assert.True(Engine.Until(() => AnalyticsBackend.Received(server).Any(e => (string)e["type"] == "REVENUE" && (int)e["amount"] == 199)));

        // A theme's product unlocks its theme.
        Assert.False(GameServices.GetThemeService().IsThemeAvailable(Theme.ICE));
        bool bought = false;
        GameServices.GetStore().PurchaseItem(StoreItemType.THEME_ICE, () => bought = true, () => { });
        Assert.True(bought);
        Assert.True(GameServices.GetThemeService().IsThemeAvailable(Theme.ICE));

        // No banner during a game and no interstitial after it, in this run and the next (which
        // goes on with the game left).
        PlayAndLeave(() => Assert.False(Banner));
        Assert.Equal(interstitials, Count(AdEvent.INTERSTITIAL_SHOWN));
        Start(again: true);
        Tap("PauseButton");
        Tap("HomeButton");
        Assert.False(HasButton("RemoveAdsButton"));
        PlayAndLeave(() => Assert.False(Banner));
        Assert.Equal(0, Count(AdEvent.INTERSTITIAL_SHOWN));
        Assert.Equal(0, Count(AdEvent.BANNER_SHOWN));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J16_ABannerDuringEachGameAnInterstitialAfterItAndARewardedVideoRewards()
    {
        Start();
        for (int game = 1; game <= 2; game++)
        {
            PlayAndLeave(() => Assert.True(Banner));
            Assert.False(Banner);
            Assert.Equal(game, Count(AdEvent.INTERSTITIAL_SHOWN));
            Assert.Equal(game, Count(AdEvent.INTERSTITIAL_DISMISSED));
        }

        // A rewarded video is asked for, played to its end and rewards through the adapter's listeners.
        var ads = GameServices.GetAdvertising();
        float reward = 0;
        ads.AddListener(AdEvent.REWARDED_REWARD_RECEIVED, (e, d) => reward += ((RewardReceivedEventData)d).amount);
        ads.PrepareRewardedVideo("REWARDED_VID");
        Engine.Frames(2);
        Assert.True(ads.CanShowRewardedVideo("REWARDED_VID"));
        ads.ShowRewardedVideo("REWARDED_VID");
        Engine.Frames(3);
        Assert.Equal(new[] { AdEvent.REWARDED_SHOWN, AdEvent.REWARDED_REWARD_RECEIVED, AdEvent.REWARDED_DISMISSED },
                     adEvents.Where(e => e.ToString().StartsWith("REWARDED")));
        Assert.True(reward > 0);
        Assert.False(ads.CanShowRewardedVideo("REWARDED_VID"));
        Assert.Empty(Engine.Errors);
    }

    // The banner waits for a consent answer from a player in the EEA; elsewhere it needs none.
    [Fact]
    public void J16_NoBannerForAPlayerInTheEEAWhoHasNotAnsweredTheConsent()
    {
        Device.Locale = "de-DE";
        Start();
        Assert.True(GameServices.GetGdprClientService().IsEEAUser());
        PlayAndLeave(() => Assert.False(Banner));
        Assert.Equal(0, Count(AdEvent.BANNER_SHOWN));
    }

    [Fact]
    public void J21_SignInTakesTheLeaderboardsBetterScoreAndEachBestScoreUnlocksTheAchievementsItReaches()
    {
        // The player's account already holds 9000 points, from another device.
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "playgames.json"), "{ \"scores\": { \"YOUR_LEADERBOARD_ID\": 9000 } }");
        Start();

        Assert.True(Social.localUser.authenticated);
        Assert.Equal("9000", Text("ScoreLabel"));
        Assert.Equal(new[] { 1, 2, 3 }, Achievements());

        // A better game here goes to the leaderboard and reaches 10000.
        GameServices.GetHighScore().NewScore(12000);
        Assert.Equal(12000, (long)Account()["scores"]["YOUR_LEADERBOARD_ID"]);
        Assert.Equal(new[] { 1, 2, 3, 4 }, Achievements());
    }

    JObject Account() { return JObject.Parse(File.ReadAllText(Path.Combine(folder, "playgames.json"))); }

    int[] Achievements()
    {
        return ((JObject)Account()["achievements"]).Properties().Select(p => int.Parse(p.Name.Replace("YOUR_ACHIEVEMENT_ID_", ""))).OrderBy(n => n).ToArray();
    }
}
