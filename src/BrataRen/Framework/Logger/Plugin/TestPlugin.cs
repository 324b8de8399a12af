using System.Collections.Generic;

namespace BrataRen.Framework.Logger.Plugin {
    /// <summary>
    /// Plugin for Testing Log Outputs only!
    /// </summary>
    public class TestPlugin : IPlugin {
        private List<LogFormatter> stack = new List<LogFormatter>();

        /// <summary>
        /// Store logs
        /// </summary>
        public void Write (LogFormatter i_logFormatter) {
            if (!i_logFormatter.isEnabled) {
                return;
            }
            
            this.stack.Add(i_logFormatter);
        }

        /// <summary>
        /// Return last generated log
        /// </summary>
        public LogFormatter Pop () {
            LogFormatter logMessage = null;
            
            if (this.stack.Count > 0) {
                logMessage = this.stack[this.stack.Count-1];
            }
            
            return logMessage;
        }
        
        /// <summary>
        /// Delete all logs
        /// </summary>
        public void Clear () {
            this.stack.Clear();
        }
    }
}
