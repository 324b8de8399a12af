/*
 * Top-level scope that chains HAVING conditions and nested groups. Count, Sum, Avg, Max and Min
 * create a HavingExpr that wraps the field in that function, and Expr creates one without a
 * function. And() and Or() open a parenthesised inner group, while Batch opens a nested scope of
 * this same kind. Every child reports back through ApplyHavingExpr, which looks at the sender's
 * interfaces to decide whether a logical operator is prefixed and then appends to the token list
 * kept by the base class.
 */
using System;
using System.Linq;
namespace BrataRen.Framework.Services.SQLite
{
    public class HavingExprScope<T> : ConditionalExprScope<T>, IHavingExprScope<T>, IConditionalExprScope<T>, IHavingExprScopeExtra<T>, IHavingExprDelegate, IConditionalExprDelegate, ISubSelectDelegate, IExprDelegate
        where T : IHavingExprDelegate
    {
        public HavingExprScope(T parent) : base(parent)
        {

        }

        public IHavingExpr<IHavingExprScope<T>> Count(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, null, "COUNT");
        }

        public IHavingExpr<IHavingExprScope<T>> Count(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias, "COUNT");
        }

        public IHavingExpr<IHavingExprScope<T>> Sum(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, null, "SUM");
        }

        public IHavingExpr<IHavingExprScope<T>> Sum(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias, "SUM");
        }

        public IHavingExpr<IHavingExprScope<T>> Avg(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, null, "AVG");
        }

        public IHavingExpr<IHavingExprScope<T>> Avg(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias, "AVG");
        }

        public IHavingExpr<IHavingExprScope<T>> Max(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, null, "MAX");
        }

        public IHavingExpr<IHavingExprScope<T>> Max(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias, "MAX");
        }

        public IHavingExpr<IHavingExprScope<T>> Min(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, null, "MIN");
        }

        public IHavingExpr<IHavingExprScope<T>> Min(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias, "MIN");
        }

        /// <summary>
        /// Hides the base And so the chain keeps the HAVING scope type; the base class does the
        /// work.
        /// </summary>
        public new IHavingExprScope<T> And(params string[] expressions)
        {
            base.And(expressions);
            return this;
        }

        public IHavingExprInnerScope<IHavingExprScope<T>> And()
        {
            // The inner group is built with "AND", so the text it reports already reads "AND
            // (...)" and is appended unchanged by ApplyHavingExpr.
            return new HavingExprInnerScope<IHavingExprScope<T>>(this, "AND");
        }

        public new IHavingExprScope<T> Or(params string[] expressions)
        {
            base.Or(expressions);
            return this;
        }

        public IHavingExprInnerScope<IHavingExprScope<T>> Or()
        {
            return new HavingExprInnerScope<IHavingExprScope<T>>(this, "OR");
        }

        public IHavingExprScope<IHavingExprScope<T>> Batch()
        {
            // The nested scope reports to this one through its ApplyToken, and its runtime type
            // implements IHavingExprScope of this scope's interface, so it matches the second
            // check in ApplyHavingExpr.
            return new HavingExprScope<IHavingExprScope<T>>(this);
        }

        public IHavingExpr<IHavingExprScope<T>> Expr(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias);
        }

        public IHavingExpr<IHavingExprScope<T>> Expr(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName);
        }

        public void ApplyHavingExpr(Type sender, string token)
        {
            // Senders are told apart by the interfaces of their runtime type. A direct HavingExpr
            // child matches the first check and a nested Batch scope matches the second. Any other
            // sender, such as an inner AND/OR group whose text already carries its operator, is
            // appended unchanged.
            var senderInterfaces = sender.GetInterfaces();

            if (senderInterfaces.Contains(typeof(IHavingExpr<IHavingExprScope<T>>)))
            {
                // Add the logical op token before this expression
                if (_tokens.Count > 0)
                {
                    token = "AND " + token;
                }
            }
            else if (senderInterfaces.Contains(typeof(IHavingExprScope<IHavingExprScope<T>>)))
            {
                // The batch text is passed through Helper.LeftLogicalOprTrim and wrapped in "AND
                // (...)"; unlike a direct expression, it gets this prefix even when the list is
                // still empty.
                token = "AND (" + Helper.LeftLogicalOprTrim(token) + ")";
            }

            _tokens.Add(token);
        }

        protected override void ApplyToken(string token)
        {
            // Forwards through the parent's ApplyHavingExpr with this scope's runtime type, which
            // is what lets a parent HavingExprScope recognise a batch.
            _parent.ApplyHavingExpr(base.GetType(), token);
        }
    }
}
