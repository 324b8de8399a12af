namespace SRDebugger
{
    /// <summary>
    /// Delegate for visibility of panels being changed.
    /// </summary>
    /// <param name="isVisible"><c>True</c> if the panel is now visible</param>
    public delegate void VisibilityChangedDelegate(bool isVisible);
}
