/*
 * Fluent GROUP BY builder: SetField calls chain on the same builder until End() returns the parent
 * T, which must implement ISelectGroupByDelegate.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISelectGroupByDelegate
    {
        void ApplySelectGroupBy(System.Type sender, string token);
    }

    public interface ISelectGroupBy<T> where T : ISelectGroupByDelegate
    {
        ISelectGroupBy<T> SetField(string fieldName);
        ISelectGroupBy<T> SetField(string fieldAlias, string fieldName);
        T End();
    }
}
