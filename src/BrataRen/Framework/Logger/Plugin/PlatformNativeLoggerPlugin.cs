using UnityEngine;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Logger.Plugin {

    /// <summary>
    /// Sends Logs to Platform Native Logger such as UnityEngine.Debug.Log or adb Logcat
    /// </summary>
    public class PlatformNativeLoggerPlugin : IPlugin
    {
        private IPlugin platformBackend;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BrataRen.Framework.Logger.Plugin.PlatformNativeLoggerPlugin"/> class.
        /// </summary>
        public PlatformNativeLoggerPlugin() {
            this.platformBackend = PlatformNativeLoggerFactory.Create();
        }

        /// <summary>
        /// Use a Platform Specific Backend to handle logs
        /// </summary>
        public void Write (LogFormatter i_logFormatter) {
            if (!i_logFormatter.isEnabled) {
                return;
            }
            
            this.platformBackend.Write(i_logFormatter);
        }
    }
}
