using System;
using System.Collections.Generic;
using SRF.Service;

namespace SRDebugger.Services
{
    /// <summary>
    /// Delegate for pin entry completion.
    /// </summary>
    /// <param name="validPinEntered">>Whether the entered PIN was correct</param>
    public delegate void PinEntryCompleteCallback(bool validPinEntered);

    /// <summary>
    /// Service to request a pin entry from the user.
    /// </summary>
    public interface IPinEntryService
    {
        /// <summary>
        /// Gets a value indicating whether the pin entry is showing the keypad.
        /// </summary>
        bool IsShowingKeypad { get; }

        /// <summary>
        /// Request a pin entry from the user. If a request is already being processed this will throw an exception.
        /// </summary>
        /// <param name="requiredPin">Required pin</param>
        /// <param name="message">Message to show above the pin pad.</param>
        /// <param name="callback">Callback for the result</param>
        /// <param name="allowCancel">Whether to allow the user to cancel</param>
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback, bool allowCancel = true);

        /// <summary>
        /// [Deprecated] Request a pin entry from the user. If a request is already being processed this will throw an exception.
        /// </summary>
        /// <param name="requiredPin">Required pin.</param>
        /// <param name="message">Message to show above the pin pad.</param>
        /// <param name="callback">Callback for the result.</param>
        /// <param name="blockInput">Ignored.</param>
        /// <param name="allowCancel">Whether to allow the user to cancel entry.</param>
        [Obsolete("blockInput param is deprecated (and ignored), please use overload without it.")]
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback, bool blockInput, bool allowCancel);
    }
}
