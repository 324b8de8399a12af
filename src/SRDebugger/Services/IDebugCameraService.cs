using SRF.Service;
using UnityEngine;

namespace SRDebugger.Services
{
    /// <summary>
    /// Service that renders the debug panel, pinned UI and console views.
    /// </summary>
    public interface IDebugCameraService
    {
        /// <summary>
        /// Gets the camera rendering the debug panel.
        /// </summary>
        Camera Camera { get; }
    }
}
