using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.Store;
using Billing;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ConsentStatus = BrataRen.Framework.Services.DataPolicy.ConsentStatus;
using StandIns;
using Xunit;
using Assert = Xunit.Assert;

[Collection("Engine")]
public class AdsStoreTests
{
    class ConsentGiven : IGDPRClientService
    {
        public ConsentStatus GetConsentStatus() { return ConsentStatus.ACCEPT; }
        public void Awake() { }
        public void Start() { }
        public void Destroy() { }
    }

    static void FreshStart()
    {
        Engine.Reset(Path.Combine(Path.GetTempPath(), "ads-store-tests", Guid.NewGuid().ToString("N")));
    }

    // The ad service as GameServices builds it, started, with its SDK initialised.
    static MoPubAdapter StartAds()
    {
        FreshStart();
        if (!ServiceLocator.Instance.HasService<IGDPRClientService>())
            ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService> { { typeof(IGDPRClientService), new ConsentGiven() } });
        var ads = new MoPubAdapter(MoPubAdConfig.IDs, "BANNER", true, new[] { "INTERSTITIAL" }, null, MoPubAdConfig.TestMode, null, false);
        ads.Awake();
        ads.Start();
        bool initialized = false;
        ads.AddListener(AdEvent.INITIALIZED, (e, d) => initialized = true);
        Assert.True(Engine.Until(() => initialized, 1f));
        return ads;
    }

    [Fact]
    public void RewardedVideoDeliversItsReward()
    {
        var ads = StartAds();
        var seen = new List<AdEvent>();
        float reward = 0;
        ads.AddListener(AdEvent.REWARDED_SHOWN, (e, d) => seen.Add(e));
        ads.AddListener(AdEvent.REWARDED_DISMISSED, (e, d) => seen.Add(e));
        ads.AddListener(AdEvent.REWARDED_REWARD_RECEIVED, (e, d) => { seen.Add(e); reward += ((RewardReceivedEventData)d).amount; });

        // Not loaded yet: showing asks for a video instead.
        ads.ShowRewardedVideo("REWARDED_VID");
        Assert.True(Engine.Until(() => ads.IsRewardedVideoLoaded("REWARDED_VID"), 1f));
        Assert.Empty(seen);
        Assert.True(ads.CanShowRewardedVideo("REWARDED_VID"));

        ads.ShowRewardedVideo("REWARDED_VID");
        Engine.Frames(2);
        Assert.Equal(new[] { AdEvent.REWARDED_SHOWN, AdEvent.REWARDED_REWARD_RECEIVED, AdEvent.REWARDED_DISMISSED }, seen);
        Assert.True(reward > 0);
        Assert.False(ads.CanShowRewardedVideo("REWARDED_VID"));
        ads.Destroy();
    }

    [Fact]
    public void BannerAndInterstitialRunUntilAdsAreRemoved()
    {
        var ads = StartAds();
        int bannersShown = 0, interstitialsShown = 0, dismissed = 0;
        ads.AddListener(AdEvent.BANNER_SHOWN, (e, d) => bannersShown++);
        ads.AddListener(AdEvent.INTERSTITIAL_SHOWN, (e, d) => interstitialsShown++);
        ads.AddListener(AdEvent.INTERSTITIAL_DISMISSED, (e, d) => dismissed++);

        ads.ShowBanner();
        Engine.Frames(2);
        Assert.Equal(1, bannersShown);
        Assert.True(ads.IsBannerShown());

        // The interstitial was preloaded at start; shown, closed and loaded again.
        Assert.True(Engine.Until(() => ads.CanShowInterstitial("INTERSTITIAL"), 1f));
        ads.ShowInterstitial("INTERSTITIAL", true);
        Engine.Frames(2);
        Assert.Equal(1, interstitialsShown);
        Assert.Equal(1, dismissed);
        Assert.True(Engine.Until(() => ads.IsInterstitialLoaded("INTERSTITIAL"), 1f));

        // Ads removed (ADS_ENABLED off, as Config hands it on) after the purchase hid the banner.
        ads.HideBanner();
        ads.AdsEnabled = false;
        Assert.False(ads.IsBannerShown());
        ads.ShowBanner();
        Assert.False(ads.CanShowInterstitial("INTERSTITIAL"));
        ads.ShowInterstitial("INTERSTITIAL");
        Engine.Frames(3);
        Assert.False(ads.IsBannerShown());
        Assert.Equal(1, bannersShown);
        Assert.Equal(1, interstitialsShown);
        ads.Destroy();
    }

    // ---- store (J10) ----

    // The game's services, booted once as the game boots them.
    static void Boot()
    {
        if (ServiceLocator.Instance.HasService<IStore>()) return;
        FreshStart();
        bool started = false;
        GameServices.Initialize(() => started = true);
        Assert.True(Engine.Until(() => started, 10f));
    }

    static bool Purchase(StoreItemType itemType)
    {
        bool? result = null;
        GameServices.GetStore().PurchaseItem(itemType, () => result = true, () => result = false);
        Assert.True(Engine.Until(() => result.HasValue, 1f));
        return result.Value;
    }

    [Fact]
    public void StoreListsPricesAndAnUnpaidPurchaseFails()
    {
        Boot();
        BillingClient.SetPaidForTests(false);
        GameServices.GetSettings().SetSetting(SettingsType.ADS_ENABLED, true);
        var store = GameServices.GetStore();
        bool? fetched = null;
        store.Start();
        store.FetchProducts(ok => fetched = ok);
        Assert.True(Engine.Until(() => fetched.HasValue, 1f));
        Assert.True(fetched.Value);
        var removeAds = store.GetStoreItems().Find(i => i.Type == StoreItemType.REMOVE_ADS);
        Assert.False(string.IsNullOrEmpty(removeAds.Price));
        Assert.Equal(StoreItemType.REMOVE_ADS, store.GetStoreItems()[0].Type);

        Assert.False(Purchase(StoreItemType.REMOVE_ADS));
        Assert.True(GameServices.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED));

        bool restored = false;
        store.RestorePurchases(() => restored = true, () => { });
        Assert.True(restored);
        Assert.True(GameServices.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED));
    }

    [Fact]
    public void PaidRemoveAdsTurnsAdsOffAndReportsTheSale()
    {
        Boot();
        GameServices.GetSettings().SetSetting(SettingsType.ADS_ENABLED, true);
        GameServices.GetStore().Start();
        BillingClient.SetPaidForTests(true);
        try
        {
            Assert.True(Purchase(StoreItemType.REMOVE_ADS));
            Assert.False(GameServices.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED));
            // The sale went to analytics (the revenue report marks the first purchase).
            Assert.True(GameServices.GetDB().GetBool("purchase_is_first_purchase", false));
            // Bought once: a second purchase of the same product is refused.
            Assert.False(Purchase(StoreItemType.REMOVE_ADS));
        }
        finally
        {
            BillingClient.SetPaidForTests(false);
        }
    }

    // ---- games service (J21) ----

    static JObject PlayGamesAccount()
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "playgames.json")));
    }

    [Fact]
    public void GamesServiceSignsInPostsTheBestScoreAndUnlocksReachedAchievements()
    {
        Boot();
        var games = GameServices.GetGameService();
        Assert.True(Social.localUser.authenticated);

        games.postScore(5200);
        games.postScore(3000);
        long best = 0;
        PlayGamesPlatform.Instance.LoadScores("YOUR_LEADERBOARD_ID", LeaderboardStart.PlayerCentered, 1,
            LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, data => best = data.PlayerScore.value);
        Assert.Equal(5200, best);

        // 800, 2000 and 5000 reached; 10000 and above not.
        var achievements = (JObject)PlayGamesAccount()["achievements"];
        Assert.Equal(new[] { "YOUR_ACHIEVEMENT_ID_1", "YOUR_ACHIEVEMENT_ID_2", "YOUR_ACHIEVEMENT_ID_3" },
            achievements.Properties().Select(p => p.Name).OrderBy(n => n).ToArray());

        ((GooglePlayServicesProvider)games).signOut();
        Assert.False(GooglePlayServicesProvider._isAuthenticated);
        Assert.False(Social.localUser.authenticated);
    }
}
