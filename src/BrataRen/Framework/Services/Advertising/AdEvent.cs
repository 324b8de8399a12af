/*
 * The events an ad provider reports to its listeners, one per ad kind and stage.
 */
namespace BrataRen.Framework.Services.Advertising
{
    public enum AdEvent
    {
        INITIALIZED,

        BANNER_SHOWN,
        BANNER_FAILED,
        BANNER_DISMISSED,
        BANNER_CLICKED,
        BANNER_VISIBILITY_CHANGED,

        INTERSTITIAL_LOADED,
        INTERSTITIAL_FAILED,
        INTERSTITIAL_SHOWN,
        INTERSTITIAL_DISMISSED,
        INTERSTITIAL_EXPIRED,
        INTERSTITIAL_CLICKED,

        REWARDED_LOADED,
        REWARDED_FAILED,
        REWARDED_FAILED_TO_PLAY,
        REWARDED_SHOWN,
        REWARDED_DISMISSED,
        REWARDED_EXPIRED,
        REWARDED_REWARD_RECEIVED
    }
}
