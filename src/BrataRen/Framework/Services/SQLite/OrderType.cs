/*
 * Direction taken by the OrderBy overloads of ISubSelect; ASC is value 0.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public enum OrderType
    {
        ASC, DESC
    }
}
