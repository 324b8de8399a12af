/*
 * Undefined is value 0, so it is the default of an unset field.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public enum SqliteFieldType
    {
        Undefined,
        Int,
        Float,
        String
    }
}
