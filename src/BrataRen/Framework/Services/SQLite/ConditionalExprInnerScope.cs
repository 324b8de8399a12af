/*
 * Collects the conditions of one group in a conditional chain and hands them back to the parent as
 * a single token. Child expressions created by Expr report their finished text through
 * ApplyConditionalExpr or ApplySubSelect, which append to _tokens. End then joins the tokens, and
 * prefixes and wraps them when a group operator was given. It passes the result up through Apply
 * and returns the parent so the fluent chain continues.
 */
using System;
using System.Collections.Generic;
namespace BrataRen.Framework.Services.SQLite
{
    public class ConditionalExprInnerScope<T> : IConditionalExprInnerScope<T>, IConditionalExprDelegate, ISubSelectDelegate, IExprDelegate
        where T: IConditionalExprDelegate
    {
        protected readonly T _parent;
        /// <summary>
        /// AND or OR for a group, or null for a bare list; it decides both the join separator and
        /// the wrapping in End.
        /// </summary>
        protected string _groupOpr;

        private string _scopeFieldName;
        private string _scopeFieldAlias;

        /// <summary>
        /// Finished condition texts in the order the children reported them; the having subclass
        /// fills the same list through ApplyHavingExpr.
        /// </summary>
        protected List<string> _tokens = new List<string>();

        public ConditionalExprInnerScope(T parent, string groupOpr = null)
        {
            _parent = parent;
            _groupOpr = groupOpr;
        }

        public IConditionalExpr<ConditionalExprInnerScope<T>> Expr(string fieldName)
        {
            _scopeFieldName = fieldName;
            _scopeFieldAlias = null;
            return new ConditionalExpr<ConditionalExprInnerScope<T>>(this, fieldName);
        }

        public IConditionalExpr<ConditionalExprInnerScope<T>> Expr(string fieldAlias, string fieldName)
        {
            _scopeFieldName = fieldName;
            _scopeFieldAlias = fieldAlias;
            return new ConditionalExpr<ConditionalExprInnerScope<T>>(this, fieldName, fieldAlias);
        }

        public T End()
        {
            // The separator repeats the group operator between tokens: with "AND" and tokens "b =
            // 1", "c = 2" the join gives "b = 1 AND c = 2"; with a null operator the separator is
            // a single space and no parentheses are added.
            string expressions = string.Join((_groupOpr != null ? " " + _groupOpr : string.Empty) + " ", _tokens.ToArray());
            if (_groupOpr != null)
            {
                // The group keeps together in parentheses: "AND (b = 1 AND c = 2)"
                expressions = _groupOpr + " (" + expressions + ")";
            }
            Apply(expressions);
            return _parent;
        }

        protected virtual void Apply(string token)
        {
            // The runtime type of this scope goes along as sender; the having subclass overrides
            // this step to report through a different parent method.
            _parent.ApplyConditionalExpr(base.GetType(), token);
        }

        public void ApplySubSelect(Type sender, string query)
        {
            // The sub-select already starts with its field: "f IN (SELECT ...)"
            _tokens.Add(query);
        }

        public virtual void ApplyConditionalExpr(Type sender, string token)
        {
            _tokens.Add(token);
        }

        /// <summary>
        /// Tokens arriving through ApplyExpr are dropped, so only ApplyConditionalExpr and
        /// ApplySubSelect add to the group.
        /// </summary>
        public virtual void ApplyExpr(Type sender, string token)
        {
        }
    }
}
