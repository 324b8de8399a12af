using System.Collections.Generic;

namespace SRDebugger.UI.Controls
{
    /// <summary>
    /// Callback for pin entry control.
    /// </summary>
    /// <param name="result">Pin that the user entered</param>
    /// <param name="didCancel">User pressed cancel</param>
    public delegate void PinEntryControlCallback(IList<int> result, bool didCancel);
}
