/*
 * Holds the analytics version and module constants and the key names read from the
 * AnalyticsService context: app id and version, user id, IDFA, payload extras, Adjust tokens,
 * environment and buffer type. The documented environment and buffer values, Production or Sandbox
 * and Sync or Async, correspond to the reporting SDK's Environment and BufferType enums.
 */
namespace BrataRen.Framework.Services.Analytics
{
    public static class AnalyticsServiceConsts
    {
        /// <summary>
        /// This is separate from the CoreConsts and CoreAppConsts versions; each SDK_VERSION is its
        /// own constant.
        /// </summary>
        public const string SDK_VERSION = "2.3.1";
        public const string SERVICE_MODULE_NAME = "ANALYTICS-API";

        public static class Context
        {
            /// <summary>
            /// Unlike ctx/common and ctx/coreapp, this context name is a plain word with no prefix.
            /// </summary>
            public const string NAME = "AnalyticsService";

            public const string KEY__APPLICATION_ID = "ApplicationId";

            public const string KEY__APPLICATION_VERSION = "ApplicationVersion";

            public const string KEY__USER_UNIQUE_ID = "UserUniqueId";

            public const string KEY__IDFA = "IDFA";

            /// <summary>
            /// Key for extra fields added to event payloads.
            /// </summary>
            public const string KEY__PAYLOAD_EXTRAS = "PayloadExtras";

            /// <summary>
            /// Adjust token
            /// </summary>
            public const string KEY__ADJUST_APP_TOKEN = "AdjustAppToken";

            /// <summary>
            /// Adjust revenue event token
            /// </summary>
            public const string KEY__ADJUST_REVENUE_EVENT_TOKEN = "AdjustRevenueEventToken";

            /// <summary>
            /// Adjust attribution event token
            /// </summary>
            public const string KEY__ADJUST_ATTRIBUTION_EVENT_TOKEN = "AdjustAttributionEventToken";

            /// <summary>
            /// Adjust custom event tokens dictionary. it must be key-value set from (key: event name in code which is used when track event) to (value: adjust tracker token of adjust custom event)
            /// </summary>
            public const string KEY__ADJUST_CUSTOM_EVENT_TOKEN_MAP = "AdjustCustomEventTokenMap";

            /// <summary>
            /// Environment. Production or Sandbox
            /// </summary>
            public const string KEY__ENVIRONMENT = "Environment";

            /// <summary>
            /// Buffer type. Sync or Async
            /// </summary>
            public const string KEY__BUFFER_TYPE = "BufferType";
        }
    }
}
