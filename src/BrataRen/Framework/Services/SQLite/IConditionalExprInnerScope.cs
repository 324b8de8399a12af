/*
 * A group of predicates inside a WHERE scope, joined by the group's operator (AND or OR).
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface IConditionalExprInnerScope<T> where T : IConditionalExprDelegate
    {
        IConditionalExpr<ConditionalExprInnerScope<T>> Expr(string fieldName);
        IConditionalExpr<ConditionalExprInnerScope<T>> Expr(string fieldAlias, string fieldName);
        T End();
    }
}
