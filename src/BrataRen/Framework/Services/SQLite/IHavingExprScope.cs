/*
 * A HAVING scope: a WHERE scope whose predicates may test an aggregate of a field.
 */
namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// Aggregate entry points for a HAVING predicate. Each returns a having expression whose
    /// comparison hands its token back to the HAVING scope, so aggregate and plain predicates can
    /// be chained in one scope. The two-argument forms also pass a table alias for the field.
    /// </summary>
    public interface IHavingExprScopeExtra<T> where T : IHavingExprDelegate
    {
        IHavingExpr<IHavingExprScope<T>> Count(string fieldName);
        IHavingExpr<IHavingExprScope<T>> Count(string fieldAlias, string fieldName);
        IHavingExpr<IHavingExprScope<T>> Sum(string fieldName);
        IHavingExpr<IHavingExprScope<T>> Sum(string fieldAlias, string fieldName);
        IHavingExpr<IHavingExprScope<T>> Avg(string fieldName);
        IHavingExpr<IHavingExprScope<T>> Avg(string fieldAlias, string fieldName);
        IHavingExpr<IHavingExprScope<T>> Max(string fieldName);
        IHavingExpr<IHavingExprScope<T>> Max(string fieldAlias, string fieldName);
        IHavingExpr<IHavingExprScope<T>> Min(string fieldName);
        IHavingExpr<IHavingExprScope<T>> Min(string fieldAlias, string fieldName);
    }

    /// <summary>
    /// The `new` members redeclare the inherited builders so that chaining from a HAVING scope
    /// keeps returning having types. Without them, Expr, And, Or and Batch would return plain
    /// conditional types, and Count, Sum and the other aggregates would no longer be reachable
    /// further down the chain.
    /// </summary>
    public interface IHavingExprScope<T> : IConditionalExprScope<T>, IHavingExprScopeExtra<T>, IHavingExprDelegate
        where T : IHavingExprDelegate
    {
        new IHavingExpr<IHavingExprScope<T>> Expr(string fieldName);
        new IHavingExpr<IHavingExprScope<T>> Expr(string fieldAlias, string fieldName);

        new IHavingExprScope<T> And(params string[] expressions);
        new IHavingExprInnerScope<IHavingExprScope<T>> And();
        new IHavingExprScope<T> Or(params string[] expressions);
        new IHavingExprInnerScope<IHavingExprScope<T>> Or();

        /// <summary>
        /// A nested Batch stays a HAVING scope, so aggregates remain usable inside the parentheses.
        /// </summary>
        new IHavingExprScope<IHavingExprScope<T>> Batch();
    }
}
