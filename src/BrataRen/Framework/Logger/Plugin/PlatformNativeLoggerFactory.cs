using UnityEngine;

namespace BrataRen.Framework.Logger.Plugin{

    /// <summary>
    /// Factory class responsible for creating proper platform specific assets
    /// </summary>
    public static class PlatformNativeLoggerFactory {

        /// <summary>
        /// Build Platform Specific Asset
        /// </summary>
        public static IPlugin Create() {
            IPlugin platformLogger = null;
            #if UNITY_ANDROID
                platformLogger = new PlatformNativeLoggerAndroid();
            #else
                platformLogger = new PlatformNativeLoggerMock();
            #endif
            return platformLogger;
        }
    }
}
