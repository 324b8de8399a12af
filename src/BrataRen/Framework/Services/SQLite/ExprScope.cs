/*
 * Sits between a parent and its child Expr objects, keeps the single expression they produce and
 * forwards it to the parent's ApplyExpr when End is called.
 */
using System;
namespace BrataRen.Framework.Services.SQLite
{
    public class ExprScope<T> : IExprScope<T>, IExprDelegate, ISubSelectDelegate
        where T: IExprDelegate
    {
        private readonly T _parent;

        /// <summary>
        /// Only the latest token is kept: each ApplyExpr or ApplySubSelect call overwrites it, and
        /// End forwards it as it stands, which is null if nothing arrived.
        /// </summary>
        private string _scopeToken;

        public ExprScope(T parent)
        {
            _parent = parent;
        }

        public IExpr<IExprScope<T>> Expr(string fieldAlias, string fieldName)
        {
            return new Expr<IExprScope<T>>(this, fieldName, fieldAlias);
        }

        public IExpr<IExprScope<T>> Expr(string fieldName)
        {
            return new Expr<IExprScope<T>>(this, fieldName);
        }

        public T End()
        {
            _parent.ApplyExpr(base.GetType(), _scopeToken);
            return _parent;
        }

        public void ApplySubSelect(Type sender, string query)
        {
            _scopeToken = query;
        }

        public void ApplyExpr(Type sender, string token)
        {
            _scopeToken = token;
        }
    }
}
