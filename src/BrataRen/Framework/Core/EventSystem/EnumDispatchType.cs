/*
 * Chooses whether a dispatch fires once or continuously; ONCE is the default.
 */
namespace BrataRen.Framework.Core.EventSystem
{
    public enum EnumDispatchType
    {
        ONCE,
        CONTINIOUS
    }
}
