/*
 * Builds the text of one comparison on a single field, hands it to the parent and returns the
 * parent so the fluent chain moves on. Not and EqualsOr only set flags on this instance and return
 * it, so they must come before the finishing call. Equals, GreaterThan, LowerThan, In, Like, Glob
 * and Between each turn their value into a literal through Helper and pick an operator from the
 * flags. They then send "field operator value" up through ApplyPartialToken and ApplyToken.
 * Subclasses replace those two virtual steps to wrap the field or to report through another parent
 * method.
 */
using System;
namespace BrataRen.Framework.Services.SQLite
{
    public class Expr<T> : IExpr<T>, ISubSelectDelegate
        where T: IExprDelegate, ISubSelectDelegate
    {
        protected readonly T _parent;
        protected readonly string _fieldName;
        protected readonly string _fieldAlias;

        /// <summary>
        /// Set by Not; it turns = into != and flips the order operators, as well as adding the NOT
        /// prefix.
        /// </summary>
        protected bool _notToken;
        /// <summary>
        /// Set by EqualsOr; it makes GreaterThan and LowerThan include equality.
        /// </summary>
        protected bool _equalsOr;

        public Expr(T parent, string fieldName, string fieldAlias = null)
        {
            _parent = parent;
            _fieldName = fieldName;
            _fieldAlias = fieldAlias;
        }

        public IExpr<T> Not()
        {
            _notToken = true;
            return this;
        }

        public IExpr<T> EqualsOr()
        {
            _equalsOr = true;
            return this;
        }

        public T Equals(string expression)
        {
            // The string overload compares against a literal made by Helper.ApplyLiteral; the
            // two-string overload further down compares against a column instead.
            Apply(Helper.ApplyLiteral<string>(expression), GetEqualOpr());
            return _parent;
        }

        public T Equals(int value)
        {
            Apply(Helper.ApplyLiteral<int>(value), GetEqualOpr());
            return _parent;
        }

        public T Equals(float value)
        {
            Apply(Helper.ApplyLiteral<float>(value), GetEqualOpr());
            return _parent;
        }

        public T Equals(double value)
        {
            Apply(Helper.ApplyLiteral<double>(value), GetEqualOpr());
            return _parent;
        }

        public T Equals(bool value)
        {
            // since bool is not a sqlite type we use the integer repr
            Apply(Helper.ApplyLiteral<int>((value ? 1 : 0)), GetEqualOpr());
            return _parent;
        }

        public T Equals(DateTime value)
        {
            Apply(Helper.ApplyLiteral<DateTime>(value), GetEqualOpr());
            return _parent;
        }

        public T GreaterThan(int value)
        {
            Apply(Helper.ApplyLiteral<int>(value), GetGreaterThanOpr());
            return _parent;
        }

        public T GreaterThan(float value)
        {
            Apply(Helper.ApplyLiteral<float>(value), GetGreaterThanOpr());
            return _parent;
        }

        public T GreaterThan(double value)
        {
            Apply(Helper.ApplyLiteral<double>(value), GetGreaterThanOpr());
            return _parent;
        }

        public T GreaterThan(DateTime value)
        {
            Apply(Helper.ApplyLiteral<DateTime>(value), GetGreaterThanOpr());
            return _parent;
        }

        public T LowerThan(int value)
        {
            Apply(Helper.ApplyLiteral<int>(value), GetLowerThanOpr());
            return _parent;
        }

        public T LowerThan(float value)
        {
            Apply(Helper.ApplyLiteral<float>(value), GetLowerThanOpr());
            return _parent;
        }

        public T LowerThan(double value)
        {
            Apply(Helper.ApplyLiteral<double>(value), GetLowerThanOpr());
            return _parent;
        }

        public T LowerThan(DateTime value)
        {
            Apply(Helper.ApplyLiteral<DateTime>(value), GetLowerThanOpr());
            return _parent;
        }

        public T In(params string[] values)
        {
            ApplyIn(Helper.ApplyLiteralList<string>(values));
            return _parent;
        }

        public T In(params int[] values)
        {
            ApplyIn(Helper.ApplyLiteralList<int>(values));
            return _parent;
        }

        public T In(params float[] values)
        {
            ApplyIn(Helper.ApplyLiteralList<float>(values));
            return _parent;
        }

        public T In(params double[] values)
        {
            ApplyIn(Helper.ApplyLiteralList<double>(values));
            return _parent;
        }

        public T In(params DateTime[] values)
        {
            ApplyIn(Helper.ApplyLiteralList<DateTime>(values));
            return _parent;
        }

        /// <summary>
        /// The sub-query builder gets _parent, not this expression, so its finished text goes
        /// straight to the parent's ApplySubSelect and the Not flag does not reach it.
        /// </summary>
        public ISubSelect<T> In()
        {
            return new SqliteSubQueryBuilder<T>(_parent, "IN", _fieldName, _fieldAlias);
        }

        public T Like(string wildcard)
        {
            // Not() inverts LIKE, GLOB, BETWEEN and IN too
            Apply(Helper.ApplyLiteral<string>(wildcard), GetNotOpr() + "LIKE");
            return _parent;
        }

        public T Glob(string unixWildcard)
        {
            Apply(Helper.ApplyLiteral<string>(unixWildcard), GetNotOpr() + "GLOB");
            return _parent;
        }

        public T Between(int from, int to)
        {
            // Both bounds are formatted separately and end up as "field BETWEEN from AND to", or
            // "field NOT BETWEEN from AND to" after Not.
            ApplyBetween(Helper.ApplyLiteral<int>(from), Helper.ApplyLiteral<int>(to));
            return _parent;
        }

        public T Between(float from, float to)
        {
            ApplyBetween(Helper.ApplyLiteral<float>(from), Helper.ApplyLiteral<float>(to));
            return _parent;
        }

        public T Between(double from, double to)
        {
            ApplyBetween(Helper.ApplyLiteral<double>(from), Helper.ApplyLiteral<double>(to));
            return _parent;
        }

        public T Between(DateTime from, DateTime to)
        {
            ApplyBetween(Helper.ApplyLiteral<DateTime>(from), Helper.ApplyLiteral<DateTime>(to));
            return _parent;
        }

        public T Equals(string alias, string fieldName)
        {
            // The right side is the aliased field name, left unquoted, so the comparison is column
            // against column.
            Apply(fieldName, alias, GetEqualOpr());
            return _parent;
        }

        public T GreaterThan(string alias, string fieldName)
        {
            Apply(fieldName, alias, GetGreaterThanOpr());
            return _parent;
        }

        public T LowerThan(string alias, string fieldName)
        {
            Apply(fieldName, alias, GetLowerThanOpr());
            return _parent;
        }

        protected string GetEqualOpr()
        {
            return _notToken ? "!=" : "=";
        }

        protected string GetNotOpr()
        {
            return _notToken ? "NOT " : string.Empty;
        }

        protected string GetGreaterThanOpr()
        {
            // Not negates the whole comparison, so with both flags GreaterThan gives "<" rather
            // than ">="; Not alone gives "<=", EqualsOr alone ">=", and neither flag ">".
            if (_equalsOr)
            {
                return _notToken ? "<" : ">=";
            }
            return _notToken ? "<=" : ">";
        }

        protected string GetLowerThanOpr()
        {
            // Mirror of GetGreaterThanOpr: both flags give ">", Not alone ">=", EqualsOr alone
            // "<=", and neither flag "<".
            if (_equalsOr)
            {
                return _notToken ? ">" : "<=";
            }
            return _notToken ? ">=" : "<";
        }

        protected void ApplyBetween(string fromValue, string toValue)
        {
            ApplyPartialToken(Helper.ApplyFieldAlias(_fieldName, _fieldAlias), GetNotOpr() + "BETWEEN " + fromValue + " AND " + toValue);
        }

        protected void ApplyIn(string[] expressions)
        {
            // The literals are joined with ", " inside parentheses, so three values give "field IN
            // (v1, v2, v3)"; an empty array gives "field IN ()".
            ApplyPartialToken(Helper.ApplyFieldAlias(_fieldName, _fieldAlias), GetNotOpr() + "IN (" + string.Join(", ", expressions) + ")");
        }

        protected void Apply(string expression, string opr = null)
        {
            // With no operator the expression follows the field after one space; otherwise the
            // text is "field opr expression".
            ApplyPartialToken(Helper.ApplyFieldAlias(_fieldName, _fieldAlias), (opr != null ? (opr + " ") : string.Empty) + expression);
        }

        protected virtual void ApplyPartialToken(string valuePart, string rest)
        {
            // Joins the field part and the rest with one space; HavingExpr overrides this step to
            // wrap the field part in an aggregate call first.
            ApplyToken(valuePart + " " + rest);
        }

        protected void Apply(string fieldName, string alias, string opr)
        {
            Apply(Helper.ApplyFieldAlias(fieldName, alias), opr);
        }

        public void ApplySubSelect(Type sender, string query)
        {
            // The query text is placed after the aliased field of this expression.
            ApplyToken(Helper.ApplyFieldAlias(_fieldName, _fieldAlias) + "  " + query);
        }

        protected virtual void ApplyToken(string token)
        {
            // The runtime type of this expression goes along as sender; HavingExpr overrides this
            // step to report through ApplyHavingExpr instead.
            _parent.ApplyExpr(base.GetType(), token);
        }
    }
}
