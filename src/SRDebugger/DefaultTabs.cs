/*
 * Tabs of the debug panel; IDebugPanelService.OpenTab takes one, and ActiveTab returns a nullable
 * one.
 */
using SRF;

namespace SRDebugger
{
    /// <summary>
    /// Default tab choices for opening panel tabs
    /// </summary>
    public enum DefaultTabs
    {
#pragma warning disable 1591
        SystemInformation,
        Options,
        Console,
        Profiler,
        BugReporter,
#pragma warning restore 1591
    }
}
