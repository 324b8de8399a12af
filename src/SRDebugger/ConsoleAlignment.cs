/*
 * Screen edge the docked console aligns to; Top is value 0.
 */
using SRF;

namespace SRDebugger
{
#pragma warning disable 1591
    public enum ConsoleAlignment
    {
        Top,
        Bottom
    }
#pragma warning restore 1591
}
