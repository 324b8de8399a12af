using UnityEngine;

namespace BrataRen.Framework.Services.SQLite {
    /**
     * A conditional subquery expression that enhances an <code>IExpr</code>
     * by introducing AND, OR and EXISTS.
     *
     * @since 1.2.0
     */
    public class ConditionalExpr<T> : Expr<T>, IConditionalExpr<T>
        where T : IConditionalExprDelegate, IExprDelegate, ISubSelectDelegate
    {
        public ConditionalExpr(T parent, string fieldName, string fieldAlias = null)
            : base(parent, fieldName, fieldAlias)
        {
        }

        /**
         * Inverts the next expression.
         */
        new public IConditionalExpr<T> Not()
        {
            base.Not();
            return this;
        }

        new public IConditionalExpr<T> EqualsOr()
        {
            base.EqualsOr();
            return this;
        }

        public T EqualsToNull()
        {
            // Through ApplyPartialToken, so that HAVING wraps the field in its aggregate
            ApplyPartialToken(Helper.ApplyFieldAlias(_fieldName, _fieldAlias),
                "IS " + ((_notToken) ? "NOT " : "") + "NULL");
            return _parent;
        }

        protected override void ApplyToken(string token)
        {
            _parent.ApplyConditionalExpr(GetType(), token);
        }
    }
}
