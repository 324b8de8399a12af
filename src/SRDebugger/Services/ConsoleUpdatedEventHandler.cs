using System;

namespace SRDebugger.Services
{
    /// <summary>
    /// Sent whenever the console is updated. Parameter is the console that updated.
    /// </summary>
    /// <param name="console">Console.</param>
    public delegate void ConsoleUpdatedEventHandler(IConsoleService console);
}
