using SRDebugger.UI.Controls;

namespace SRDebugger.UI.Other
{
    /// <summary>
    /// Optional interface for tab implementations which provides an enabled property.
    /// </summary>
    public interface IEnableTab
    {
        /// <summary>
        /// Gets a value whether this tab is enabled.
        /// </summary>
        bool IsEnabled { get; }
    }
}
