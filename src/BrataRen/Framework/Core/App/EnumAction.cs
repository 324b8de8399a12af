/*
 * Marks an asset action as a first install (0) or an update (1).
 */
namespace BrataRen.Framework.Core.App
{
    public enum EnumAction
    {
        INSTALL = 0,
        UPDATE = 1
    }
}
