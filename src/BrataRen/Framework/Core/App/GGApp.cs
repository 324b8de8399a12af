/*
 * The framework's app: Init fills the core app context (ctx/coreapp) from the config and the
 * device's package info, boots the framework services in order (persistence, user, analytics,
 * data policy, A/B test), tracks the app version (running a migrator registered for the version
 * change), then dispatches "ggapp-init-complete". It does not wait for the data-policy flow
 * ("gdpr-boot-complete" comes later). The A/B-test callbacks reach the game only after the
 * init-complete listeners have run, as they use the services those listeners load.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core.App.VersionTracker;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.User;

namespace BrataRen.Framework.Core.App
{
    public static class GGApp
    {
        private static readonly LogWriter logger = GGLogger.GetLogWriter(typeof(GGApp), false);

        /// <summary>
        /// While this is false, the callbacks wrapped by hold queue in heldCallbacks. Init sets it
        /// after dispatching init-complete, then runs the queue in order.
        /// </summary>
        private static bool initCompleted;
        private static readonly List<Action> heldCallbacks = new List<Action>();

        /// <summary>
        /// Set by Init; before Init runs they hold their defaults.
        /// </summary>
        public static string AppID { get; private set; }
        public static string AppVersion { get; private set; }
        public static int AppBuildNumber { get; private set; }
        public static string BundleID { get; private set; }
        public static GGEnvironment Environment { get; private set; }
        public static GGPlatform Platform { get; private set; }
        public static string PlatformStr { get; private set; }
        public static GGMode? Mode { get; private set; }

        public static void Init(GGAppConfig i_config, List<IVersionChangeMigrator> i_migrators)
        {
            // Reset first, so a repeated Init holds callbacks again until its own completion and
            // drops any left from a run that did not finish.
            initCompleted = false;
            heldCallbacks.Clear();

            AppID = i_config.AppID;
            Mode = i_config.Mode;
            AppVersion = AppSettings.version;
            AppBuildNumber = AppSettings.buildNumber;
            BundleID = AppSettings.bundleIdentifier;
            Platform = GGPlatform.ANDROID;
            PlatformStr = "android";

            var context = Context.Context.GetInstance();
            // A value put in the core context before Init wins, read through Convert.ToInt32.
            // Otherwise DEBUG mode gives DEVELOPMENT, and any other mode, null included, gives
            // PRODUCTION.
            if (context.ContainsData(CoreAppConsts.Context.NAME, CoreAppConsts.Context.KEY__ENVIRONMENT))
            {
                Environment = (GGEnvironment)Convert.ToInt32(context.GetData(CoreAppConsts.Context.NAME, CoreAppConsts.Context.KEY__ENVIRONMENT));
            }
            else
            {
                Environment = i_config.Mode == GGMode.DEBUG ? GGEnvironment.DEVELOPMENT : GGEnvironment.PRODUCTION;
            }

            // No key here is put read-only, but a key already put read-only keeps its earlier
            // value and Context warns. ENVIRONMENT_STR is the enum name in lower case: PRODUCTION
            // gives "production".
            ContextBuilder.Create()
                .BeginContext(CoreAppConsts.Context.NAME)
                .PutData(CoreAppConsts.Context.KEY__GG_APP_ID, AppID, false)
                .PutData(CoreAppConsts.Context.KEY__ENVIRONMENT, (int)Environment, false)
                .PutData(CoreAppConsts.Context.KEY__ENVIRONMENT_STR, Environment.ToString().ToLowerInvariant(), false)
                .PutData(CoreAppConsts.Context.KEY__PLATFORM, (int)Platform, false)
                .PutData(CoreAppConsts.Context.KEY__PLATFORM_STR, PlatformStr, false)
                .PutData(CoreAppConsts.Context.KEY__BUNDLE_ID, BundleID, false)
                .PutData(CoreAppConsts.Context.KEY__BUNDLE_VERSION, AppVersion, false)
                .PutData(CoreAppConsts.Context.KEY__BUNDLE_BUILD_NUMBER, AppBuildNumber, false)
                .PutData(CoreAppConsts.Context.KEY__APP_RUN_MODE, i_config.Mode, false)
                .PutData(CoreAppConsts.Context.KEY__VERSION_CHANGE_MIGRATOR_MAP, i_migrators, false)
                .PutData(CoreAppConsts.Context.KEY__SKIP_USING_DATABASE_FUTURE_ADAPTERS, i_config.SkipUsingDatabaseFutureAdapters, false)
                .EndContext();

            // PlayerPrefs is always the first adapter; the SQLite one follows only when the config
            // does not skip the future adapters.
            var adapters = new List<IDataStoreAdapter> { new PlayerPrefsAdapter() };
            if (!i_config.SkipUsingDatabaseFutureAdapters)
            {
                adapters.Add(new SqlitePrefsAdapterFuture());
            }

            // Each A/B-test callback is wrapped by hold, so one the service fires during
            // LoadServices or version tracking is queued rather than run.
            ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService>
            {
                { typeof(IPersistencyService), new PersistencyService(adapters.ToArray()) },
                { typeof(IUserService), new UserService() },
                { typeof(IAnalyticsService), new AnalyticsService() },
                { typeof(IGDPRClientService), new GDPRClientService(i_config.DeleteDataFromDevice) },
                { typeof(IABTestService), new ABTestService(AppID, AppVersion, PlatformStr,
                    hold(i_config.OnABRegisterSuccess), hold(i_config.OnABRegisterFail),
                    hold(i_config.OnABExitTest), hold(i_config.OnABTestBootFlowCompleted)) },
            }, null);

            // Runs after the migrator list is in the context and the services are loaded, and
            // before init-complete is dispatched.
            GGAppVersionTracker.Track();

            logger.Info("GGApp init completed [" + AppID + " " + AppVersion + "(" + AppBuildNumber + ") " + Environment + "]");
            EventDispatcher.DispatchEvent(CoreAppConsts.GGEvent.GGAPP_INIT_COMPLETE, new Dictionary<string, object>());

            // Set before the flush, so a held callback that fires another wrapped one runs it at
            // once instead of adding to the list being run. The ToArray copy keeps the loop off
            // the live list.
            initCompleted = true;
            foreach (var callback in heldCallbacks.ToArray())
            {
                callback();
            }
            heldCallbacks.Clear();
        }

        // The A/B-test callbacks run at once after init, and are held until then.
        private static void runOrHold(Action i_callback)
        {
            if (initCompleted)
                i_callback();
            else
                heldCallbacks.Add(i_callback);
        }

        /// <summary>
        /// A null callback gives a wrapper that does nothing, so the config may leave any A/B-test
        /// callback unset.
        /// </summary>
        private static Action hold(Action i_callback)
        {
            return () => { if (i_callback != null) runOrHold(i_callback); };
        }

        private static Action<T> hold<T>(Action<T> i_callback)
        {
            return (a) => { if (i_callback != null) runOrHold(() => i_callback(a)); };
        }

        /// <summary>
        /// Arguments are captured when the wrapper is called: OnABRegisterFail(500, "x") fired
        /// during LoadServices runs after init with 500 and "x".
        /// </summary>
        private static Action<T1, T2> hold<T1, T2>(Action<T1, T2> i_callback)
        {
            return (a, b) => { if (i_callback != null) runOrHold(() => i_callback(a, b)); };
        }
    }
}
