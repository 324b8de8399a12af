/*
 * The ON scope of a JOIN; End() hands the whole "<JOIN> table alias ON (...)" clause to T.
 */
using System;
namespace BrataRen.Framework.Services.SQLite
{
    public interface IJoinOrSubQueryExprDelegate : IConditionalExprDelegate
    {
        void ApplyJoinOrSubQueryExpr(Type sender, string token);
    }

    public interface IJoinOrSubQueryExprScope<T> : IConditionalExprScope<T>
        where T : IJoinOrSubQueryExprDelegate, ISubSelectDelegate
    {
    }
}
