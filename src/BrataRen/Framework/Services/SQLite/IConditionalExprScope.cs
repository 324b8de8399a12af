/*
 * A WHERE or ON scope: predicates are ANDed, And()/Or() open a group joined by that operator,
 * Batch() a parenthesised sub-scope, Exists() a sub-select. End() hands the clause to T.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface IConditionalExprScope<T> : IConditionalExprDelegate, IExprDelegate, ISubSelectDelegate
        where T : IConditionalExprDelegate
    {
        IConditionalExpr<IConditionalExprScope<T>> Expr(string fieldName);
        IConditionalExpr<IConditionalExprScope<T>> Expr(string fieldAlias, string fieldName);

        IConditionalExprScope<T> And(params string[] expressions);
        IConditionalExprInnerScope<IConditionalExprScope<T>> And();
        IConditionalExprScope<T> Or(params string[] expressions);
        IConditionalExprInnerScope<IConditionalExprScope<T>> Or();

        IConditionalExprScope<IConditionalExprScope<T>> Batch();
        ISubSelect<IConditionalExprScope<T>> Exists();

        T End();
    }
}
