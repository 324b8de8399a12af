using System;

namespace BrataRen.Framework.Logger
{
	/// <summary>
	/// Represents a logger's configuration values.
	/// </summary>
	public class Configuration
	{
		/// <summary>
		/// Indicates whether the category is formatted manually.
		/// </summary>
		public Boolean formatCategoryManually = false;

		/// <summary>
		/// Indicates whether timestamps are enabled or not.
		/// </summary>
		public Boolean timestamp = true;

		/// <summary>
		/// The format of the time stamps.
		/// </summary>
        public String timestampFormat = "[{0:yyyy-MM-dd HH:mm:ss}]";

        /// <summary>
        /// Gets or sets a value indicating whether the loggers are enabled.
        /// Disabled loggers don't do anything just lets the execution go.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public Boolean enabled = true;
	}
}
