/*
 * Gathers the pieces of a condition group as string tokens: raw AND/OR strings, field expressions,
 * nested scopes and EXISTS subqueries. End joins them with spaces and reports the result to the
 * parent through ApplyConditionalExpr. Builders created here get this scope as their parent and
 * add their output to the same token list when they finish, so they must be ended before this
 * scope's End. Tokens may start with AND or OR; a nested scope's leading operator is stripped with
 * LeftLogicalOprTrim before the scope is wrapped in parentheses.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.SQLite {
    /**
     * A scope for conditional subquery expression that enhances an <code>IExpr</code>
     * by introducing AND, OR and EXISTS.
     *
     * @since 1.4.0
     */
    public class ConditionalExprScope<T> : IConditionalExprScope<T>
        where T : IConditionalExprDelegate
    {
        protected readonly T _parent;
        protected List<String> _tokens = new List<String>();

        public ConditionalExprScope(T parent)
        {
            _parent = parent;
        }

        /**
         * @inheritdoc
         */
        public IConditionalExpr<IConditionalExprScope<T>> Expr(string fieldName)
        {
            return new ConditionalExpr<IConditionalExprScope<T>>(this, fieldName, null);
        }

        /**
         * @inheritdoc
         */
        public IConditionalExpr<IConditionalExprScope<T>> Expr(string fieldAlias, string fieldName)
        {
            return new ConditionalExpr<IConditionalExprScope<T>>(this, fieldName, fieldAlias);
        }

        /**
         * @inheritdoc
         */
        public IConditionalExprScope<T> And(params string[] expressions)
        {
            // Temporary, builder adds appropriate qualifiers
            string token = "AND " + String.Join(" AND ", expressions);
            // For example, And("a = 1", "b = 2") stores the single token AND a = 1 AND b = 2, and
            // Or does the same with OR.
            _tokens.Add(token);
            return this;
        }

        /**
         * @inheritdoc
         */
        public IConditionalExprInnerScope<IConditionalExprScope<T>> And()
        {
            return new ConditionalExprInnerScope<IConditionalExprScope<T>>(this, "AND");
        }

        /**
         * @inheritdoc
         */
        public IConditionalExprScope<T> Or(params string[] expressions)
        {
            // Temporary, builder adds appropriate qualifiers
            string token = "OR " + String.Join(" OR ", expressions);
            _tokens.Add(token);
            return this;
        }

        /**
         * @inheritdoc
         */
        public IConditionalExprInnerScope<IConditionalExprScope<T>> Or()
        {
            return new ConditionalExprInnerScope<IConditionalExprScope<T>>(this, "OR");
        }

        /**
         * @inheritdoc
         */
        public IConditionalExprScope<IConditionalExprScope<T>> Batch()
        {
            // When the nested scope ends, its joined tokens come back through ApplyConditionalExpr
            // and are stored wrapped as AND ( ... ). For example, a nested token OR a = 1 becomes
            // AND (a = 1).
            return new ConditionalExprScope<IConditionalExprScope<T>>(this);
        }

        /**
         * @inheritdoc
         */
        public ISubSelect<IConditionalExprScope<T>> Exists()
        {
            // The subquery builder receives this scope as its ISubSelectDelegate, and
            // ApplySubSelect stores the query it delivers with a leading AND.
            return new SqliteSubQueryBuilder<IConditionalExprScope<T>>(
                this, // ISubSelectDelegate
                "EXISTS", null,
                null
            );
        }

        /**
         * @inheritdoc
         */
        public virtual T End()
        {
            // A scope with no tokens still reports an empty string to its parent.
            string token = string.Join(" ", _tokens.ToArray());
            ApplyToken(token);
            return _parent;
        }

        /// <summary>
        /// Classifies the sender by the interfaces its type implements. A token from an expression
        /// created by Expr is stored bare when the list is empty and prefixed with AND otherwise,
        /// so x IS NULL followed by y IS NULL become x IS NULL and AND y IS NULL. A token from a
        /// nested scope created by Batch is always parenthesised and ANDed. Any other sender's
        /// token is stored unchanged.
        /// </summary>
        public virtual void ApplyConditionalExpr(Type sender, string token)
        {
            // The types of interface implemented by the sender
            var senderInterfaces = sender.GetInterfaces();

            // The sender is a subquery
            if (senderInterfaces.Contains(typeof(IConditionalExpr<IConditionalExprScope<T>>)))
            {
                // Non-first exist are ANDed
                if (_tokens.Count > 0)
                {
                    token = "AND " + token; // Temporary, builder adds appropriate qualifiers
                }

            // The sender is a Scope
            } else if (senderInterfaces.Contains(typeof(IConditionalExprScope<IConditionalExprScope<T>>)))
            {
                // Child scopes are always encapsuled and ANDed
                token = "AND (" + Helper.LeftLogicalOprTrim(token) + ")";
            }

            _tokens.Add(token);
        }

        /// <summary>
        /// Hands the joined tokens to the parent, naming this scope's runtime type as the sender,
        /// and that type decides how the parent wraps them. Subclasses can override it.
        /// </summary>
        protected virtual void ApplyToken(string token)
        {
            _parent.ApplyConditionalExpr(GetType(), token);
        }

        public void ApplyExpr(Type sender, string token)
        {
        }

        public void ApplySubSelect(Type sender, string query)
        {
            // Every subquery is stored with a leading AND, even when it is the first token.
            _tokens.Add("AND " + query);
        }
    }
}
