/*
 * Ties one category, one plugin and one configuration together so callers can log with just a
 * level and a message. Every call wraps the message in a new LogFormatter and passes it to the
 * plugin's Write. LogWriter does no level filtering itself, so the plugin decides whether anything
 * is emitted.
 */
using BrataRen.Framework.Logger.Plugin;

namespace BrataRen.Framework.Logger {
    public class LogWriter {
        private readonly Category     category;
        private readonly IPlugin      plugin;
        private readonly Configuration configuration;

        public LogWriter(Category category, IPlugin plugin, Configuration configuration) {
            this.category      = category;
            this.plugin        = plugin;
            this.configuration = configuration;
        }
    
        /// <summary>
        /// The timestamp is taken here, from the local clock, at the moment Log is called. The
        /// per-level shortcuts below never pass a color.
        /// </summary>
        public void Log(LogLevel i_logLevel, string i_message, string i_color = null) {
            this.plugin.Write(new LogFormatter(this.configuration, System.DateTime.Now, i_logLevel, this.category, i_message, i_color));
        }
        
        public void Debug(string i_message) {
            this.Log(LogLevel.Debug, i_message);
        }
        
        public void Verbose(string i_message) {
            this.Log(LogLevel.Verbose, i_message);
        }
        
        public void Info(string i_message) {
            this.Log(LogLevel.Info, i_message);
        }
        
        public void Warning(string i_message) {
            this.Log(LogLevel.Warning, i_message);
        }
        
        public void Critical(string i_message) {
            this.Log(LogLevel.Critical, i_message);
        }
        
        public void Fatal(string i_message) {
            this.Log(LogLevel.Fatal, i_message);
        }
    }
}
