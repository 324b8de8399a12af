/*
 * A field predicate of a HAVING clause; its field may be wrapped in an aggregate function.
 */
using System;
namespace BrataRen.Framework.Services.SQLite
{
    public interface IHavingExprDelegate : IConditionalExprDelegate, IExprDelegate
    {
        void ApplyHavingExpr(Type sender, string token);
    }

    public interface IHavingExpr<T> : IConditionalExpr<T>
        where T : IHavingExprDelegate, ISubSelectDelegate
    {
    }
}
