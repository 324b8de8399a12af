using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Store;
using Billing;
using StandIns;
using StandIns.Server;
using Xunit;
using Assert = Xunit.Assert;
using Theme = BrataRen.Framework.Services.Theme.Theme;

// J10 (remove ads and the store) and J16 (ads), each from the start as the host runs the game,
// against the stand-in servers and SDKs.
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
        Device.Online = true;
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

    // A game from the menu, left through the pause menu's home button: the game's end.
    void PlayAndLeave(Action duringTheGame)
    {
        Tap("PlayButton");
        duringTheGame();
        Tap("PauseButton");
        Tap("HomeButton");
        Engine.Seconds(1);
        Assert.True(Shown("PlayButton"));
    }

    int Count(AdEvent e) { return adEvents.Count(x => x == e); }

    [Fact]
    public void J10_TheRemoveAdsPopupListsThePriceAndAnUnpaidPurchaseFails()
    {
        Start();
        // Without a network the store cannot list its products.
        Device.Online = false;
        Tap("RemoveAdsButton");
        Assert.Equal(Loc(Dict.STORE_NOT_CONNECTED_ERROR), Text("PriceLabel"));
        Assert.Contains("button ConfirmButton (not interactable)", Engine.Dump());
        Tap("BackButton");
        Device.Online = true;

        Tap("RemoveAdsButton");
        Assert.Equal(Loc(Dict.REMOVE_ADS_PANEL_TITLE), Text("Title"));
        Assert.Equal("€1.99", Text("PriceLabel"));
        Assert.True(Shown("ConfirmButton"));

        Assert.True(Engine.Tap("ConfirmButton"));
        Engine.Frames(2);
        Assert.Equal(Loc(Dict.STORE_PURCHASE_FAILED_ERROR), Text("PriceLabel"));
        Assert.Contains("button ConfirmButton (not interactable)", Engine.Dump());
        Engine.Seconds(1);
        Assert.Equal("€1.99", Text("PriceLabel"));
        Assert.True(Shown("ConfirmButton"));

        // Nothing was bought: restoring grants nothing, and the ads stay.
        bool restored = false;
        GameServices.GetStore().RestorePurchases(() => restored = true, () => { });
        Assert.True(restored);
        Tap("BackButton");
        Assert.True(AdsEnabled);
        Assert.True(Shown("RemoveAdsButton"));
        PlayAndLeave(() => Assert.True(Banner));
        Assert.Equal(1, Count(AdEvent.INTERSTITIAL_SHOWN));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APaidPurchaseRemovesTheAdsForGoodAndReportsTheRevenue()
    {
        Start();
        BillingClient.SetPaidForTests(true);
        PlayAndLeave(() => Assert.True(Banner));
        int interstitials = Count(AdEvent.INTERSTITIAL_SHOWN);

        Tap("RemoveAdsButton");
        Tap("ConfirmButton");
        Assert.False(AdsEnabled);
        Assert.False(Banner);
        Assert.True(Shown("PlayButton"));
        Assert.False(Shown("RemoveAdsButton"));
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
        Assert.False(Shown("RemoveAdsButton"));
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

        // A rewarded video is asked for, played to its end and rewards through the adapter's listeners,
        // the one after a listener that leaves as it is called too.
        var ads = GameServices.GetAdvertising();
        float reward = 0;
        Action<AdEvent, AdEventData> once = null;
        once = (e, d) => ads.RemoveListener(e, once);
        ads.AddListener(AdEvent.REWARDED_REWARD_RECEIVED, once);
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

    // In the EEA the banner waits for the player's consent answer; a refusal still lets it show,
    // without personal data.
    [Fact]
    public void InTheEEATheBannerWaitsForTheConsentAnswer()
    {
        Device.Locale = "de-DE";
        Start();
        Assert.True(GameServices.GetGdprClientService().IsEEAUser());
        Assert.NotNull(Engine.Find("NoticeDialog"));
        PlayAndLeave(() => Assert.False(Banner));

        Tap("NoticeAcceptButton");
        Tap("ConsentDenyButton");
        PlayAndLeave(() => Assert.True(Banner));
        Assert.False(MoPubAndroid.CanCollectPersonalInfo);
        Assert.Empty(Engine.Errors);
    }

    // A banner that could not load (the device offline) is asked for again 15 seconds later.
    [Fact]
    public void ABannerThatFailedIsAskedForAgainLater()
    {
        Start();
        Device.Online = false;
        Tap("PlayButton");
        Assert.False(Banner);
        Device.Online = true;
        Engine.Seconds(13);
        Assert.False(Banner);
        Engine.Seconds(2);
        Assert.True(Banner);
        Assert.Empty(Engine.Errors);
    }
}
