using SRF.Service;
using UnityEngine;

namespace SRDebugger.Services
{
    /// <summary>
    /// Service that controls the docked console.
    /// </summary>
    public interface IDockConsoleService
    {
        /// <summary>
        /// Gets or sets a value indicating whether the dock console is currently visible. Shows/hides for active console.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the dock console is expanded or not.
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Gets or sets which edge of the screen the dock is currently aligned. May animate to the new position.
        /// </summary>
        ConsoleAlignment Alignment { get; set; }
    }
}
