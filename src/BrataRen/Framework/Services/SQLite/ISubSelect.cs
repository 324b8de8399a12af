/*
 * Describes a nested SELECT builder whose End() returns its parent T, which must be an
 * ISubSelectDelegate. Each clause comes in two forms. One takes the whole clause as strings and
 * returns this builder. The other takes no clause arguments and opens a scope builder whose End()
 * comes back here. The delegate interfaces it inherits meet those scopes' constraints, such as
 * ISelectFieldsDelegate for ISelectFields and ISelectOrderByDelegate for ISelectOrderBy.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISubSelectDelegate
    {
        void ApplySubSelect(System.Type sender, string query);
    }

    /// <summary>
    /// It also implements ISubSelectDelegate, so an ISubSelect can itself serve as T and
    /// sub-selects can nest inside sub-selects.
    /// </summary>
    public interface ISubSelect<T> : ISelect, ISqliteCommandBuilder, ISelectFieldsDelegate, IExprDelegate, IJoinOrSubQueryExprDelegate, IConditionalExprDelegate, ISelectGroupByDelegate, ISelectOrderByDelegate, IHavingExprDelegate, ISubSelectDelegate where T : ISubSelectDelegate
    {
        ISubSelect<T> Select(string tableName, string asAlias = null);

        ISubSelect<T> Fields(params string[] fields);
        ISelectFields<ISubSelect<T>> Fields();

        ISubSelect<T> LeftJoin(string tableName, string asAlias, string expression);
        IJoinOrSubQueryExprScope<ISubSelect<T>> LeftJoin(string tableName, string asAlias);

        ISubSelect<T> RightJoin(string tableName, string asAlias, string expression);
        IJoinOrSubQueryExprScope<ISubSelect<T>> RightJoin(string tableName, string asAlias);

        ISubSelect<T> InnerJoin(string tableName, string asAlias, string expression);
        IJoinOrSubQueryExprScope<ISubSelect<T>> InnerJoin(string tableName, string asAlias);

        ISubSelect<T> CrossJoin(string tableName, string asAlias, string expression);
        IJoinOrSubQueryExprScope<ISubSelect<T>> CrossJoin(string tableName, string asAlias);

        ISubSelect<T> FullOuterJoin(string tableName, string asAlias, string expression);
        IJoinOrSubQueryExprScope<ISubSelect<T>> FullOuterJoin(string tableName, string asAlias);

        ISubSelect<T> Where(params string[] expressions);
        IConditionalExprScope<ISubSelect<T>> Where();

        ISubSelect<T> OrderBy(string fieldName, OrderType orderType);
        ISubSelect<T> OrderBy(string fieldAlias, string fieldName, OrderType orderType);
        ISelectOrderBy<ISubSelect<T>> OrderBy();

        ISubSelect<T> GroupBy(string fieldName);
        ISubSelect<T> GroupBy(string fieldAlias, string fieldName);
        ISelectGroupBy<ISubSelect<T>> GroupBy();

        ISubSelect<T> Having(params string[] expressions);
        IHavingExprScope<ISubSelect<T>> Having();

        /// <summary>
        /// skip defaults to 0, so Limit(10) passes only first.
        /// </summary>
        ISubSelect<T> Limit(int first, int skip = 0);

        T End();
    }
}
