/*
 * A field predicate inside a WHERE, ON or HAVING scope, which may also test for NULL.
 */
using System;
namespace BrataRen.Framework.Services.SQLite
{
    public interface IConditionalExprDelegate
    {
        void ApplyConditionalExpr(Type sender, string token);
    }

    public interface IConditionalExpr<T> : IExpr<T>
        where T : IConditionalExprDelegate, IExprDelegate, ISubSelectDelegate
    {
        new IConditionalExpr<T> Not();
        new IConditionalExpr<T> EqualsOr();
        T EqualsToNull();
    }
}
