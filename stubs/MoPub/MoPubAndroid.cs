// Stand-in for the MoPub ad SDK's Android plugin (MoPubAndroid, MoPubBase) as the game's adapter
// calls it. No ad server is asked: every ad unit whose plugin was loaded gets an ad at once, a
// shown interstitial is closed at once, a shown rewarded video plays to its end and grants its
// reward. Without a network (the device offline) no ad loads. The SDK's answers arrive as
// MoPubManager events on a later frame, as on a device.
using System.Collections.Generic;
using UnityEngine;

public class MoPubBase
{
    public enum AdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

    /// <summary>The network credited with the ads of this stand-in.</summary>
    public const string NetworkName = "StandIn";

    /// <summary>The reward configured for the rewarded ad units.</summary>
    public const string RewardCurrency = "reward";
    public const float RewardAmount = 1f;

    /// <summary>The size of the banner the SDK serves (a phone banner, in dp).</summary>
    public const float BannerWidth = 320f, BannerHeight = 50f;
}

public class MoPubAndroid : MoPubBase
{
    static readonly HashSet<string> bannerUnits = new HashSet<string>();
    static readonly HashSet<string> interstitialUnits = new HashSet<string>();
    static readonly HashSet<string> rewardedUnits = new HashSet<string>();

    static readonly HashSet<string> loadedInterstitials = new HashSet<string>();
    static readonly HashSet<string> loadedRewardedVideos = new HashSet<string>();
    static readonly Dictionary<string, bool> banners = new Dictionary<string, bool>(); // unit -> visible
    static bool initializing;

    public static bool IsSdkInitialized { get; internal set; }

    // The engine starting over is a fresh install: nothing initialised, loaded or shown.
    static MoPubAndroid()
    {
        StandIns.Engine.Resetting += () =>
        {
            bannerUnits.Clear(); interstitialUnits.Clear(); rewardedUnits.Clear();
            loadedInterstitials.Clear(); loadedRewardedVideos.Clear(); banners.Clear();
            initializing = false; IsSdkInitialized = false; CanCollectPersonalInfo = false;
        };
    }

    /// <summary>Whether the user allowed personal data to be used for ads.</summary>
    public static bool CanCollectPersonalInfo { get; private set; }

    public static void InitializeSdk(string adUnitId)
    {
        // A second call answers as the SDK does: the initialised callback comes again.
        if (initializing) return;
        initializing = true;
        MoPubManager.Post(() =>
        {
            initializing = false;
            IsSdkInitialized = true;
            MoPubManager.Raise(MoPubManager.OnSdkInitalizedEvent, adUnitId);
        });
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds) { bannerUnits.UnionWith(adUnitIds); }
    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) { interstitialUnits.UnionWith(adUnitIds); }
    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { rewardedUnits.UnionWith(adUnitIds); }

    public static void GrantConsent() { CanCollectPersonalInfo = true; }
    public static void RevokeConsent() { CanCollectPersonalInfo = false; }

    #region Banners

    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        if (!IsSdkInitialized || !bannerUnits.Contains(adUnitId) || !StandIns.Device.Online)
        {
            MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnAdFailedEvent, adUnitId, NetworkName, NetworkData()));
            return;
        }
        banners[adUnitId] = true;
        Debug.Log("[MoPub] banner " + adUnitId + " shown at " + position);
        MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnAdLoadedEvent, adUnitId, BannerWidth, BannerHeight, NetworkName, NetworkData()));
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        bool visible;
        if (!banners.TryGetValue(adUnitId, out visible) || visible == shouldShow) return;
        banners[adUnitId] = shouldShow;
        Debug.Log("[MoPub] banner " + adUnitId + (shouldShow ? " shown" : " hidden"));
        MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnBannerVisibilityChangedEvent, adUnitId, shouldShow));
    }

    public static void DestroyBanner(string adUnitId)
    {
        banners.Remove(adUnitId);
    }

    public static bool IsBannerShown(string adUnitId)
    {
        bool visible;
        return banners.TryGetValue(adUnitId, out visible) && visible;
    }

    #endregion

    #region Interstitials

    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
    {
        if (!IsSdkInitialized || !interstitialUnits.Contains(adUnitId) || !StandIns.Device.Online)
        {
            MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnInterstitialFailedEvent, adUnitId, StandIns.Device.Online ? "ad unit not loaded" : "no connection", NetworkName, NetworkData()));
            return;
        }
        MoPubManager.Post(() =>
        {
            loadedInterstitials.Add(adUnitId);
            MoPubManager.Raise(MoPubManager.OnInterstitialLoadedEvent, adUnitId, NetworkName, NetworkData());
        });
    }

    /// <summary>Shows the loaded interstitial; the user closes it at once.</summary>
    public static void ShowInterstitialAd(string adUnitId)
    {
        if (!loadedInterstitials.Remove(adUnitId))
        {
            Debug.LogWarning("[MoPub] no interstitial loaded for " + adUnitId);
            return;
        }
        Debug.Log("[MoPub] interstitial " + adUnitId + " shown");
        MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnInterstitialShownEvent, adUnitId, NetworkName, NetworkData()));
        MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnInterstitialDismissedEvent, adUnitId, NetworkName, NetworkData()));
    }

    #endregion

    #region Rewarded videos

    public static void RequestRewardedVideo(string adUnitId, object mediationSettings = null, string keywords = null, string userDataKeywords = null)
    {
        if (!IsSdkInitialized || !rewardedUnits.Contains(adUnitId) || !StandIns.Device.Online)
        {
            MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnRewardedVideoFailedEvent, adUnitId, StandIns.Device.Online ? "ad unit not loaded" : "no connection", NetworkName, NetworkData()));
            return;
        }
        MoPubManager.Post(() =>
        {
            loadedRewardedVideos.Add(adUnitId);
            MoPubManager.Raise(MoPubManager.OnRewardedVideoLoadedEvent, adUnitId, NetworkName, NetworkData());
        });
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return loadedRewardedVideos.Contains(adUnitId);
    }

    /// <summary>Plays the loaded video to its end: shown, reward granted, closed.</summary>
    public static void ShowRewardedVideo(string adUnitId)
    {
        if (!loadedRewardedVideos.Remove(adUnitId))
        {
            MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnRewardedVideoFailedToPlayEvent, adUnitId, "no video loaded", NetworkName, NetworkData()));
            return;
        }
        Debug.Log("[MoPub] rewarded video " + adUnitId + " played");
        MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnRewardedVideoShownEvent, adUnitId, NetworkName, NetworkData()));
        MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnRewardedVideoReceivedRewardEvent, adUnitId, RewardCurrency, RewardAmount, NetworkName, NetworkData()));
        MoPubManager.Post(() => MoPubManager.Raise(MoPubManager.OnRewardedVideoClosedEvent, adUnitId, NetworkName, NetworkData()));
    }

    #endregion

    static Dictionary<string, object> NetworkData()
    {
        return new Dictionary<string, object>();
    }
}
