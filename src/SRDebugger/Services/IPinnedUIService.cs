using System;
using SRDebugger.Internal;
using SRF.Service;
using UnityEngine;

namespace SRDebugger.Services
{
    /// <summary>
    /// Service that controls which option controls are shown (pinned) over the Unity view.
    /// </summary>
    public interface IPinnedUIService
    {
        /// <summary>
        /// Occurs when a option is pinned/unpinned. If pinned, <c>isPinned</c> param will be true.
        /// </summary>
        event Action<OptionDefinition, bool> OptionPinStateChanged;

        /// <summary>
        /// Occurs when a new canvas is created. Called once per pinned UI canvas creation.
        /// </summary>
        event Action<RectTransform> OptionsCanvasCreated;

        /// <summary>
        /// Gets or sets a value indicating whether this instance the profiler is pinned or not.
        /// </summary>
        bool IsProfilerPinned { get; set; }

        /// <summary>
        /// Pin the specified option.
        /// </summary>
        /// <param name="option">Option definition.</param>
        /// <param name="order">Order.</param>
        void Pin(OptionDefinition option, int order = -1);

        /// <summary>
        /// Unpin the specified option.
        /// </summary>
        /// <param name="option">Option definition.</param>
        void Unpin(OptionDefinition option);

        /// <summary>
        /// Unpins all pinned options.
        /// </summary>
        void UnpinAll();

        /// <summary>
        /// Determines whether the specified option is pinned.
        /// </summary>
        /// <param name="option">Option.</param>
        bool HasPinned(SRDebugger.Internal.OptionDefinition option);
    }
}
