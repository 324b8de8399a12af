/*
 * Holds SDK-wide constants: the core version string, the context key that stores it, an
 * exception-message token, a red log colour and keys under the common context.
 */
using BrataRen.Framework.Core.App;

namespace BrataRen.Framework.Core
{
    public static class CoreConsts
    {
        public const string SDK_VERSION = "2.1.7";

        public const string CONTEXT_KEY__SDK_VERSION = "SDKVersion";

        public const string EXCEPTION__MESSAGE__SOURCE_KEY = "{_SOURCE_}";
    

        public const string LOG_COLOR__RED = "#ff0000";

        /// <summary>
        /// Keys here are read from the context named by NAME.
        /// </summary>
        public static class Context
        {
            public const string NAME = "ctx/common";
            public const string KEY__FORCE_DISABLE = "forcedisable";

            /// <summary>
            /// GG API shared_api token
            /// </summary>
            public const string KEY__GG_API_SHARED_SECRET = "shared_s";            
        }
    }
}
