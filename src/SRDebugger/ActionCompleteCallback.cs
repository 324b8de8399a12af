using SRF;

namespace SRDebugger
{
    /// <summary>
    /// View callback for operation success
    /// </summary>
    /// <param name="success"><c>True</c> if action was successful</param>
    public delegate void ActionCompleteCallback(bool success);
}
