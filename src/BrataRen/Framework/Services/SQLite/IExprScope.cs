/*
 * A scope holding a single field predicate.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface IExprScope<T> : IExprDelegate, ISubSelectDelegate
    {
        IExpr<IExprScope<T>> Expr(string fieldName);
        IExpr<IExprScope<T>> Expr(string fieldAlias, string fieldName);
        T End();
    }
}
