/*
 * Defines the banner positions and the contract an ad provider implements: banner show, hide and
 * placement, load, show and readiness queries for interstitials and rewarded videos by ad unit id,
 * and typed event listeners. It also inherits the obsolete IHasOPDependency, so this declaration
 * compiles with an obsolete-use warning.
 */
using System;
using BrataRen.Framework.Services.Analytics;

namespace BrataRen.Framework.Services.Advertising
{

    /// <summary>
    /// Banner position enum. Lists all the possible positions available.
    /// </summary>
    public enum BannerPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }


    /// <summary>
    /// An advertising interface that all advertisers should implement.
    /// </summary>
    public interface IAdvertising : IProvider, IHasOPDependency<IAnalyticsService>, IService
    {
        bool IsBannerShown();

        void ShowBanner();

        void HideBanner();

        void SetBannerPosition(BannerPosition bannerPosition);

        void ShowInterstitial(string adUnitId, bool reloadAfterDismiss = false);

        void PrepareInterstitial(string adUnitId);

        bool IsInterstitialLoaded(string adUnitId);

        bool IsInterstitialLoading(string adUnitId);

        bool CanShowInterstitial(string adUnitId);


        void EnableRewardedVideo();

        void PrepareRewardedVideo(string adUnitId);

        void ShowRewardedVideo(string adUnitId, bool reloadAfterDismiss = false);

        /// <summary>
        /// The rewarded video queries take a unitType string, where the prepare and show calls take
        /// an adUnitId.
        /// </summary>
        bool IsRewardedVideoLoaded(string unitType);

        bool IsRewardedVideoLoading(string unitType);

        bool CanShowRewardedVideo(string unitType);

        void ResetListeners();

        void AddListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack, bool singleFire = false);

        void RemoveListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack);
    }
}
