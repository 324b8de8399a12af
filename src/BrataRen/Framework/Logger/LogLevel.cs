/*
 * Severity levels run from Verbose lowest up to Fatal, with Custom last.
 */
namespace BrataRen.Framework.Logger
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Critical,
        Fatal,
        Custom
    }
}
