/*
 * A group of predicates inside a HAVING scope.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface IHavingExprInnerScope<T> : IConditionalExprInnerScope<T>, IHavingExprDelegate, ISubSelectDelegate
        where T : IHavingExprDelegate
    {
        new IHavingExpr<IHavingExprInnerScope<T>> Expr(string fieldName);
        new IHavingExpr<IHavingExprInnerScope<T>> Expr(string fieldAlias, string fieldName);
    }
}
