/*
 * Startup wiring for framework services. Initialize sets a logger filter, gives net config the
 * database as its provider and refreshes it, and links advertising to analytics. It then applies
 * the ads-enabled setting both now and on every later change, and registers the notification
 * service. SetAdStatus passes the setting to the ad adapter when that exact type is active, and
 * publishes RemoveAd when ads are off.
 */
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using UnityEngine;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Notifications;

namespace Assets.Scripts.Game
{
    public static class Config
    {
        public const string APPLICATION_IDENTIFIER = "1010a";

        public const int ApplicationVersion = 42;

        public const string ABTEST_ENDPOINT_URL = "https://abtest.example";

        public const string NETCONFIG_ENDPOINT_URL = "https://config.example/1010-cfg.json";

        public static void Initialize()
        {
            GGLogger.SetFilterRule("*=false");

            GameServices.GetNetConfig().RegisterProvider(GameServices.GetDB());
            GameServices.GetNetConfig().RefreshDatabase(string.Empty);

            GameServices.GetAdvertising().RegisterProvider(GameServices.GetAnalytics());
            GameServices.GetSettings().AddSettingsListener(SettingsType.ADS_ENABLED, SetAdStatus);
            // Called directly so the current setting takes effect before any change event fires.
            SetAdStatus();

            (GameServices.GetNotification() as NotificationProvider).RegisterNotificationService();
        }

        private static void SetAdStatus()
        {
            var isActive = GameServices.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED);

            Debug.Log("[SettingChange] Ads enabled status: " + (isActive ? "ACTIVE" : "PASSIVE"));

            // An exact type match, so a subclass of the adapter would not receive the flag.
            if (GameServices.GetAdvertising().GetType() == typeof(MoPubAdapter))
            {
                ((MoPubAdapter) GameServices.GetAdvertising()).AdsEnabled = isActive;
            }

            if (!isActive)
            {
                UIBridge.PublishEvent(GameEvent.RemoveAd);
            }
        }
    }
}

public class AppDataKey
{
    public static readonly string USER_CHALLENGE_SCORE_KEY = "bestChallengeScore";
}
