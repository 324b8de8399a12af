/*
 * Fluent ORDER BY builder for a parent T that implements ISelectOrderByDelegate; Asc, Desc and
 * Random chain on the same builder, and End() returns the parent.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISelectOrderByDelegate
    {
        void ApplySelectOrderBy(System.Type sender, string token);
    }

    public interface ISelectOrderBy<T> where T : ISelectOrderByDelegate
    {
        ISelectOrderBy<T> Asc(string fieldName);
        ISelectOrderBy<T> Asc(string fieldAlias, string fieldName);

        ISelectOrderBy<T> Desc(string fieldName);
        ISelectOrderBy<T> Desc(string fieldAlias, string fieldName);

        ISelectOrderBy<T> Random();
        T End();
    }
}
