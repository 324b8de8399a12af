/*
 * A log output target that writes the entry held by a LogFormatter.
 */
namespace BrataRen.Framework.Logger.Plugin
{
    public interface IPlugin
    {
        void Write(LogFormatter i_logFormatter);
    }
}
