using System;
using UnityEngine;

namespace BrataRen.Framework.Logger {
    /// <summary>
    /// Handles message formatting
    /// </summary>
    public class LogFormatter {

        /// <summary>
        /// Custom Constructor
        /// </summary>
        public LogFormatter (Configuration i_configuration, DateTime i_timestamp, LogLevel i_logLevel, Category i_category, string i_message, string i_color = null) {
            this.configuration = i_configuration;
            this.timestamp = i_timestamp;
            this.logLevel = i_logLevel;
            this.category = i_category;
            this.message = i_message;
            this.color = i_color;
        }

        /// <summary>
        /// getter of configuration
        /// </summary>
        public Configuration configuration { get; internal set; }

        /// <summary>
        /// getter of timestamp
        /// </summary>
        public DateTime timestamp { get; internal set; }

        /// <summary>
        /// getter of logLevel
        /// </summary>
        public LogLevel logLevel { get; internal set; }
        
        /// <summary>
        /// getter of category
        /// </summary>
        public Category category { get; internal set; }
        
        /// <summary>
        /// getter of message
        /// </summary>
        public string message { get; internal set; }

        /// <summary>
        /// getter of color
        /// </summary>
        public string color { get; internal set; }

        /// <summary>
        /// Determines whether Category and Level is Enabled
        /// </summary>
        public bool isEnabled { get { 
            return this.configuration.enabled && this.category.IsEnabled(logLevel);
        }}

        /// <summary>
        /// Build Message string based on configuration
        /// </summary>
        public string BuildMessage () {
            string builtMessage = string.Empty;

            if (!this.configuration.formatCategoryManually) {
                builtMessage = "[" + this.category.GetName() + "] ";
            }

            builtMessage = "[" + (this.logLevel != LogLevel.Custom ? this.logLevel.ToString() : LogLevel.Debug.ToString()) + "] " + builtMessage + this.message;

            if (this.configuration.timestamp) {
                builtMessage = string.Format(this.configuration.timestampFormat, this.timestamp) + " " + builtMessage;
            }

            builtMessage = "[GG] " + builtMessage;

            if (!string.IsNullOrEmpty(this.color)) {
                builtMessage = "<color=" + this.color + ">" + builtMessage + "</color>";
            }

            return builtMessage;
        }
    }
}
