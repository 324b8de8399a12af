/*
 * Sort direction with Ascending as value 0 and therefore the default.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public enum SqliteOrderType
    {
        Ascending,
        Descending
    }
}
