using System;

namespace SRDebugger
{
    /// <summary>
    /// Static version number.
    /// </summary>
    public static class VersionInfo
    {
        /// <summary>
        /// The version. eg. 1.2.3
        /// </summary>
        public const string Version = "1.8.0";
    }
}
