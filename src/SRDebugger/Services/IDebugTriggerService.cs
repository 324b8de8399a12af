using SRF;
using SRF.Service;
using UnityEngine;

namespace SRDebugger.Services
{
    /// <summary>
    /// Service that controls the trigger widget.
    /// </summary>
    public interface IDebugTriggerService
    {
        /// <summary>
        /// Gets a value indicating whether the trigger is enabled.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the position of the trigger widget.
        /// </summary>
        PinAlignment Position { get; set; }
    }
}
