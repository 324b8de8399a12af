using System;
using SRF.Service;

namespace SRDebugger.Services
{
    /// <summary>
    /// Service that controls the SRDebugger panel itself.
    /// </summary>
    public interface IDebugPanelService
    {
        /// <summary>
        /// Event triggered when the debug panel is shown/hidden.
        /// </summary>
        event Action<IDebugPanelService, bool> VisibilityChanged;

        /// <summary>
        /// Gets a value indicating whether the panel is currently loaded.
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this panel is visible.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// Gets a value indicating the active tab.
        /// </summary>
        DefaultTabs? ActiveTab { get; }

        /// <summary>
        /// Unload the SRDebugger UI entirely.
        /// </summary>
        void Unload();

        /// <summary>
        /// Open the requested tab (will show the panel).
        /// </summary>
        /// <param name="tab">Tab.</param>
        void OpenTab(DefaultTabs tab);
    }
}
