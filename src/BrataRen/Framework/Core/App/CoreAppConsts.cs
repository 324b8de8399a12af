/*
 * Defines the key names read from the core app context, ctx/coreapp: the app id, environment and
 * platform in numeric and string forms, bundle data, run mode, user id, version-tracking switches,
 * the migrator map, A/B callbacks and a database opt-out, plus the event name raised when app init
 * completes. Per the key docs, the numeric environment and platform keys must be set explicitly,
 * and the numeric environment overwrites whatever environmentstr holds.
 */
namespace BrataRen.Framework.Core.App
{
    public static class CoreAppConsts
    {
        /// <summary>
        /// This is a separate constant from CoreConsts.SDK_VERSION, so each one has to be updated
        /// on its own.
        /// </summary>
        public const string SDK_VERSION = "0.10.0";
        
        /// <summary>
        /// Reusing these constants rather than retyping the key text keeps every reader and writer
        /// of a key on the same spelling.
        /// </summary>
        public static class Context
        {
            /// <summary>
            /// This is distinct from CoreConsts.Context.NAME, which is ctx/common, so the two
            /// contexts have separate key sets.
            /// </summary>
            public const string NAME = "ctx/coreapp";

            /// <summary>
            /// GGApp Id
            /// </summary>
            public const string KEY__GG_APP_ID = "ggappid";


            /// <summary>
            /// Application environment. Must be numeric. Whatever you do set to environmentstr context key, environment context key owerwrites from its value.
            /// </summary>
            public const string KEY__ENVIRONMENT = "environment";


            /// <summary>
            /// Realm of application. Could be dev, stage, prod or whatever. environment context must be setted explicitly
            /// </summary>
            public const string KEY__ENVIRONMENT_STR = "environmentstr";
            

            /// <summary>
            /// Application's platform. Must be numeric
            /// </summary>
            public const string KEY__PLATFORM = "platform";

            /// <summary>
            /// Application's platform. platform context must be setted explicitly
            /// </summary>
            public const string KEY__PLATFORM_STR = "platformstr";

            /// <summary>
            /// Application's bundle id
            /// </summary>
            public const string KEY__BUNDLE_ID = "bundleid";

            /// <summary>
            /// Application's bundle version
            /// </summary>
            public const string KEY__BUNDLE_VERSION = "bundleversion";

            /// <summary>
            /// Application's build number
            /// </summary>
            public const string KEY__BUNDLE_BUILD_NUMBER = "bundlebuildnumber";
            
            /// <summary>
            /// Application's AppRunMode flag
            /// </summary>
            public const string KEY__APP_RUN_MODE = "apprunmode";
            
            
            /// <summary>
            /// Application's user Id. A unique identifier for your user
            /// </summary>
            public const string KEY__USER_ID = "userid";

            /// <summary>
            /// Lights up SDK's VERSION TRACKING flow
            /// </summary>
            public const string KEY__VERSION_TRACKING_ENABLED = "versiontrackingenabled";

            /// <summary>
            /// Migrator bindings
            /// </summary>
            public const string KEY__VERSION_CHANGE_MIGRATOR_MAP = "versionchangemigratormap";

            /// <summary>
            /// A/B test success callback
            /// </summary>
            public const string KEY__AB_SUCCESS_CALLBACK = "absuccesscallback";

            /// <summary>
            /// A/B test fail callback
            /// </summary>
            public const string KEY__AB_FAIL_CALLBACK = "abfailcallback";

            /// <summary>
            /// Stops SDK to load its database from Framework
            /// </summary>
            public const string KEY__SKIP_USING_DATABASE_FUTURE_ADAPTERS = "skipusingdatabasefutureadapters";
        }

        /// <summary>
        /// Holds event names, as opposed to the context keys above.
        /// </summary>
        public static class GGEvent
        {
            /// <summary>
            /// Gives the name of the app init completion event; publishers and subscribers must use
            /// this exact string.
            /// </summary>
            public const string GGAPP_INIT_COMPLETE = "ggapp-init-complete";
        }
    }

}
