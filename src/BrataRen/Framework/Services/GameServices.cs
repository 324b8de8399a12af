/*
 * A static entry point that boots the app's services and gives typed access to them. Initialize
 * stores the completion callback, adds a listener for the "ggapp-init-complete" event and starts
 * GGApp with the A/B test callbacks. When the event fires, the providers are registered with the
 * ServiceLocator, the game config loads its persisted values, and the stored callback runs. The
 * A/B test success, failure and exit callbacks each make the game config reprocess its data, and
 * the getters look services up by type.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.AudioService;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameConfig;
using BrataRen.Framework.Services.Localization;
using BrataRen.Framework.Services.Settings;
using UnityEngine;
using BrataRen.Framework.Services.Notifications;
using BrataRen.Framework.Services.NetConfig;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.GameSettings;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.InstrumentsSDK;
using BrataRen.Framework.Services.OFACIntegrationSDK;
using BrataRen.Framework.Services.HiScore;
using BrataRen.Framework.Services.StarService;
using BrataRen.Framework.Services.Theme;
using BrataRen.Framework.Services.PieceTrashService;
using BrataRen.Framework.Services.GameScreenData;
using BrataRen.Framework.Services.Store;
using BrataRen.Framework.Services.User;

namespace BrataRen.Framework.Services
{
    public static class GameServices
    {
        /// <summary>
        /// Held from Initialize until the init-complete event, which runs it once the services are
        /// loaded.
        /// </summary>
        private static Action _onComplete;

        public static void Initialize(Action onComplete)
        {
            _onComplete = onComplete;
            // The listener is in place before GGApp.Init runs, so an event raised during Init is
            // still handled.
            EventDispatcher.AddEventListener("ggapp-init-complete", InitGGAppCallback, true);
            GGApp.Init(new GGAppConfig("YOUR_GAME_ID", OnABRegisterSuccess,  OnABRegisterFail, OnABExitTest, OnABTestBootFlowCompleted, DeleteDataFromDevice, default(GGMode?), false), null);
        }

        private static void InitGGAppCallback(string i_eventType, Dictionary<string, object> i_payload)
        {
            // Each provider is keyed by the type its getter asks for later; GameScreenDataProvider
            // is keyed by its concrete class, so its getter must use that class too.
            ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService>
            {
                {typeof(ISettings<SettingsType>), new SettingsProvider() },
                {typeof(IChallenge), new ChallengeProvider()},
                {typeof(IGameSetting), new GameSettingProvider()},
                {typeof(IAudio), new AudioProvider()},
                {typeof(IThemeService), new ThemeServiceProvider() },
                {typeof(ILocalization), new LocalizationProvider()},
                {typeof(IHighScore), new HSProvider()},
                {typeof(IGameService), ConstructGameService()},
                {typeof(IStar), new StarProvider()},
                {typeof(IAdvertising), ConstructAdvertising()},
                {typeof(IStore), new StoreProvider()},
                {typeof(IPieceTrash), new PieceTrashProvider()},
                {typeof(IGameConfig), new GameConfigProvider()},
                {typeof(INotification), new NotificationProvider()},

                {typeof(INetConfig), new NetConfigProvider(false, "https://cdn.example/1010-cfg.json")},

                {typeof(GameScreenDataProvider), new GameScreenDataProvider()},

				{typeof(IInstrumentsSDKService), new InstrumentsSDKService() },

                { typeof(IOFACIntegrationService), new OFACIntegrationService()},

            }, null);

            // Placed after LoadServices because it needs the registered config provider.
            GetGameConfig().GetPersistedABTestValues();

            // The null check allows Initialize to be called without a callback.
            if (_onComplete != null)
            {
                _onComplete();
            }
        }

        /// <summary>
        /// Given to GGApp as its delete-data handler; it clears analytics data, the database and
        /// every PlayerPrefs key, including the first-launch marker that GameConfigProvider reads.
        /// </summary>
        private static void DeleteDataFromDevice ()
        {
                GetAnalytics().DestroyAnalyticsData();
                GetDB().DeleteAll();

                PlayerPrefs.DeleteAll();
                // Save writes the cleared prefs to disk now rather than when the app quits.
                PlayerPrefs.Save();
        }

        /// <summary>
        /// Runs the same deletion steps as DeleteDataFromDevice.
        /// </summary>
        private static void GdprCallback ()
        {
            GetAnalytics().DestroyAnalyticsData ();
            GetDB().DeleteAll();

            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        private static IGameService ConstructGameService()
        {
            return new GooglePlayServicesProvider();
        }

        private static IAdvertising ConstructAdvertising()
        {

			// The ad adapter gets its IDs and test mode from static config, a banner placement and
			// one interstitial placement.
			return new MoPubAdapter(MoPubAdConfig.IDs, "BANNER", true, new string[] { "INTERSTITIAL" }, null, MoPubAdConfig.TestMode, null, false);
        }

        /// <summary>
        /// Each getter resolves by the exact type key used at registration.
        /// </summary>
        public static IPersistencyService GetDB()
        {
            return ServiceLocator.Instance.GetService<IPersistencyService>();
        }

        public static IGameConfig GetGameConfig()
        {
            return ServiceLocator.Instance.GetService<IGameConfig>();
        }
        public static INetConfig GetNetConfig()
        {
            return ServiceLocator.Instance.GetService<INetConfig>();
        }
        public static IABTestService GetABTest()
        {
            return ServiceLocator.Instance.GetService<IABTestService>();
        }

        public static INotification GetNotification()
        {
            return ServiceLocator.Instance.GetService<INotification>();
        }

        public static IGameService GetGameService()
        {
            return ServiceLocator.Instance.GetService<IGameService>();
        }
        public static IAnalyticsService GetAnalytics()
        {
            return ServiceLocator.Instance.GetService<IAnalyticsService>();
        }

        public static ISettings<SettingsType> GetSettings()
        {
            return ServiceLocator.Instance.GetService<ISettings<SettingsType>>();
        }

        public static IAudio GetAudio()
        {
            return ServiceLocator.Instance.GetService<IAudio>();
        }

        public static ILocalization GetLocalization()
        {
            return ServiceLocator.Instance.GetService<ILocalization>();
        }

        public static IThemeService GetThemeService ()
        {
            return ServiceLocator.Instance.GetService<IThemeService> ();
        }

        public static IGameSetting GetGameSettings()
        {
            return ServiceLocator.Instance.GetService<IGameSetting>();
        }

        public static IChallenge GetChallenge()
        {
            return ServiceLocator.Instance.GetService<IChallenge>();
        }

        public static IHighScore GetHighScore()
        {
            return ServiceLocator.Instance.GetService<IHighScore>();
        }

        public static IStar GetStarService()
        {
            return ServiceLocator.Instance.GetService<IStar>();
        }
        public static IStore GetStore()
        {
            return ServiceLocator.Instance.GetService<IStore>();
        }
        public static IAdvertising GetAdvertising()
        {
            return ServiceLocator.Instance.GetService<IAdvertising>();
        }

        public static IUserService GetUserService()
        {
            return ServiceLocator.Instance.GetService<IUserService>();
        }

        public static IPieceTrash GetPieceTrashService()
        {
            return ServiceLocator.Instance.GetService<IPieceTrash>();
        }

        public static GameScreenDataProvider GetGameScreenDataProvider()
        {
            return ServiceLocator.Instance.GetService<GameScreenDataProvider>();
        }

        public static IGDPRClientService GetGdprClientService ()
        {
            return ServiceLocator.Instance.GetService<IGDPRClientService> ();
        }

        public static void Destroy()
        {
            ServiceLocator.Instance.Destroy();
        }

        /// <summary>
        /// Success, failure and exit all lead to the same reprocessing, so the config becomes ready
        /// whether or not a test is joined.
        /// </summary>
        private static void OnABRegisterSuccess (ABTestInstanceData i_testInstanceData)
        {
            GetGameConfig().OnABTestReady();
        }

        private static void OnABRegisterFail (int i_errorCode, string i_errorMessage )
        { 
            GetGameConfig().OnABTestReady();
        }

        private static void OnABExitTest(string i_testKey, string i_extraPayload = null)
        {
            GetGameConfig().OnABTestReady();
        }

        private static void OnABTestBootFlowCompleted()
        {
            return;
        }
    }
}
