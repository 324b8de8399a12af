/*
 * Parenthesised AND/OR group for HAVING conditions. Its child HavingExpr objects report through
 * ApplyHavingExpr, which fills the token list shared with the base class. The inherited End joins
 * and wraps those tokens, and the overridden Apply sends the group to the parent's
 * ApplyHavingExpr.
 */
using System;
namespace BrataRen.Framework.Services.SQLite
{
    public class HavingExprInnerScope<T> : ConditionalExprInnerScope<T>, IHavingExprInnerScope<T>, IConditionalExprInnerScope<T>, IHavingExprDelegate, IConditionalExprDelegate, ISubSelectDelegate, IExprDelegate
        where T : IHavingExprDelegate
    {
        public HavingExprInnerScope(T parent, string groupOpr = null)
            : base(parent, groupOpr)
        {

        }

        public IHavingExpr<IHavingExprInnerScope<T>> Expr(string fieldName)
        {
            return new HavingExpr<IHavingExprInnerScope<T>>(this, fieldName);
        }

        public IHavingExpr<IHavingExprInnerScope<T>> Expr(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprInnerScope<T>>(this, fieldName, fieldAlias);
        }

        protected override void Apply(string token)
        {
            _parent.ApplyHavingExpr(base.GetType(), token);
        }

        public void ApplyHavingExpr(Type type, string token)
        {
            _tokens.Add(token);
        }

        /// <summary>
        /// Conditional and plain expression tokens are ignored here, so only tokens sent through
        /// ApplyHavingExpr join the group.
        /// </summary>
        public override void ApplyConditionalExpr(Type sender, string token)
        {
        }

        public override void ApplyExpr(Type sender, string token)
        {
        }
    }
}
