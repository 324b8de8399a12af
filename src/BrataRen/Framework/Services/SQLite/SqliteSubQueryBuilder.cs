/*
 * Builds one SELECT statement. Each clause is kept in its own list or string, and GetCommandText
 * renders them in fixed SQL order. The child scopes opened here (fields, joins, WHERE, HAVING,
 * GROUP BY, ORDER BY, UNION parts) get this builder as their parent. Their End() reports back
 * through the Apply callbacks, which append to those lists. The builder's own End() renders the
 * statement, wraps it according to the operator and field it was created with, and passes the text
 * to the parent's ApplySubSelect. Select must set the table before rendering.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace BrataRen.Framework.Services.SQLite
{
    /**
     * Builds one SELECT statement. Opened with an operator it is a sub-select that End()
     * hands to its parent: <code>field IN (SELECT ...)</code>, <code>EXISTS (SELECT ...)</code>
     * or <code>UNION SELECT ...</code>; opened without one it is the statement itself.
     */
    public class SqliteSubQueryBuilder<T> : ISubSelect<T>
        where T : ISubSelectDelegate
    {
        private readonly T _parent;
        /// <summary>
        /// When _opr is null, End() leaves the statement bare. "UNION" is placed in front of it,
        /// and any other operator is placed before the statement in parentheses. _fieldName, when
        /// set, goes before all of that.
        /// </summary>
        private readonly string _opr;
        private readonly string _fieldName;
        private readonly string _fieldAlias;

        private string _table;
        /// <summary>
        /// An empty field list renders as "*". Fields added through either Fields overload
        /// accumulate across calls.
        /// </summary>
        private List<string> _fields = new List<string>();
        private List<string> _joins = new List<string>();
        private List<string> _where = new List<string>();
        private List<string> _groupBy = new List<string>();
        private List<string> _having = new List<string>();
        private List<string> _orderBy = new List<string>();
        /// <summary>
        /// Kept as one string, so a later Limit call replaces an earlier one.
        /// </summary>
        private string _limit;
        /// <summary>
        /// Each entry already starts with "UNION" and is appended after LIMIT.
        /// </summary>
        private List<string> _unions = new List<string>();

        public SqliteSubQueryBuilder(T parent, string opr, string fieldName, string fieldAlias)
        {
            _parent = parent;
            _opr = opr;
            _fieldName = fieldName;
            _fieldAlias = fieldAlias;
        }

        public ISubSelect<T> Select(string tableName, string asAlias = null)
        {
            _table = Helper.ApplyTableAlias(tableName, asAlias);
            return this;
        }

        public ISubSelect<T> Fields(params string[] fields)
        {
            _fields.AddRange(fields);
            return this;
        }

        public ISelectFields<ISubSelect<T>> Fields()
        {
            return new SelectFields<ISubSelect<T>>(this);
        }

        public ISubSelect<T> LeftJoin(string tableName, string asAlias, string expression)
        {
            return Join("LEFT JOIN", tableName, asAlias, expression);
        }

        public IJoinOrSubQueryExprScope<ISubSelect<T>> LeftJoin(string tableName, string asAlias)
        {
            // In this scope form, the finished join clause arrives later through
            // ApplyJoinOrSubQueryExpr when the scope ends.
            return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "LEFT JOIN", tableName, asAlias);
        }

        public ISubSelect<T> RightJoin(string tableName, string asAlias, string expression)
        {
            return Join("RIGHT JOIN", tableName, asAlias, expression);
        }

        public IJoinOrSubQueryExprScope<ISubSelect<T>> RightJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "RIGHT JOIN", tableName, asAlias);
        }

        public ISubSelect<T> InnerJoin(string tableName, string asAlias, string expression)
        {
            return Join("INNER JOIN", tableName, asAlias, expression);
        }

        public IJoinOrSubQueryExprScope<ISubSelect<T>> InnerJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "INNER JOIN", tableName, asAlias);
        }

        public ISubSelect<T> CrossJoin(string tableName, string asAlias, string expression)
        {
            return Join("CROSS JOIN", tableName, asAlias, expression);
        }

        public IJoinOrSubQueryExprScope<ISubSelect<T>> CrossJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "CROSS JOIN", tableName, asAlias);
        }

        public ISubSelect<T> FullOuterJoin(string tableName, string asAlias, string expression)
        {
            return Join("FULL OUTER JOIN", tableName, asAlias, expression);
        }

        public IJoinOrSubQueryExprScope<ISubSelect<T>> FullOuterJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "FULL OUTER JOIN", tableName, asAlias);
        }

        public ISubSelect<T> Where(params string[] expressions)
        {
            // Example: Where("a = 1", "b = 2") adds a single entry, "a = 1 AND b = 2".
            _where.Add(string.Join(" AND ", expressions));
            return this;
        }

        public IConditionalExprScope<ISubSelect<T>> Where()
        {
            // The scope hands its clause back through ApplyConditionalExpr, which adds it to
            // _where.
            return new ConditionalExprScope<ISubSelect<T>>(this);
        }

        public ISubSelect<T> OrderBy(string fieldName, OrderType orderType)
        {
            return OrderBy(null, fieldName, orderType);
        }

        public ISubSelect<T> OrderBy(string fieldAlias, string fieldName, OrderType orderType)
        {
            // The OrderType value is appended by its enum name.
            _orderBy.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias) + " " + orderType);
            return this;
        }

        public ISelectOrderBy<ISubSelect<T>> OrderBy()
        {
            return new SelectOrderBy<ISubSelect<T>>(this);
        }

        public ISubSelect<T> GroupBy(string fieldName)
        {
            // Stored as given, with no alias handling.
            _groupBy.Add(fieldName);
            return this;
        }

        public ISubSelect<T> GroupBy(string fieldAlias, string fieldName)
        {
            _groupBy.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias));
            return this;
        }

        public ISelectGroupBy<ISubSelect<T>> GroupBy()
        {
            return new SelectGroupBy<ISubSelect<T>>(this);
        }

        public ISubSelect<T> Having(params string[] expressions)
        {
            _having.Add(string.Join(" AND ", expressions));
            return this;
        }

        public IHavingExprScope<ISubSelect<T>> Having()
        {
            // The finished HAVING clause comes back through ApplyHavingExpr.
            return new HavingExprScope<ISubSelect<T>>(this);
        }

        public ISubSelect<T> Limit(int first, int skip = 0)
        {
            // Example: Limit(10, 20) gives "LIMIT 10 OFFSET 20". A skip of 0 or less leaves out
            // OFFSET.
            _limit = "LIMIT " + first + (skip > 0 ? " OFFSET " + skip : string.Empty);
            return this;
        }

        public ISubSelect<ISelect> Union()
        {
            // The nested builder's End() lands in ApplySubSelect here, appending "UNION SELECT
            // ...".
            return new SqliteSubQueryBuilder<ISelect>(this, "UNION", null, null);
        }

        public T End()
        {
            // Renders from the current lists, so every clause must be added before End().
            string query = GetCommandText();
            if (_opr == "UNION")
            {
                // Example: "UNION SELECT * FROM t".
                query = _opr + " " + query;
            }
            else if (_opr != null)
            {
                // Example: with operator "EXISTS", the result is "EXISTS (SELECT ...)".
                query = _opr + " (" + query + ")";
            }
            if (_fieldName != null)
            {
                // For an IN sub-select on field id, this gives "id IN (SELECT ...)".
                query = Helper.ApplyFieldAlias(_fieldName, _fieldAlias) + " " + query;
            }
            _parent.ApplySubSelect(GetType(), query);
            return _parent;
        }

        public string GetCommandText()
        {
            // The order SELECT, FROM, joins, WHERE, GROUP BY, HAVING, ORDER BY, LIMIT, unions is
            // what SQLite's grammar expects.
            StringBuilder sb = new StringBuilder("SELECT ");
            sb.Append(_fields.Count > 0 ? string.Join(", ", _fields.ToArray()) : "*");
            sb.Append(" FROM " + _table);
            foreach (string join in _joins)
            {
                sb.Append(" " + join);
            }
            AppendClause(sb, "WHERE", _where);
            if (_groupBy.Count > 0)
            {
                sb.Append(" GROUP BY " + string.Join(", ", _groupBy.ToArray()));
            }
            AppendClause(sb, "HAVING", _having);
            if (_orderBy.Count > 0)
            {
                sb.Append(" ORDER BY " + string.Join(", ", _orderBy.ToArray()));
            }
            if (_limit != null)
            {
                sb.Append(" " + _limit);
            }
            foreach (string union in _unions)
            {
                sb.Append(" " + union);
            }
            return sb.ToString();
        }

        // Several WHERE (or HAVING) calls are ANDed, each kept in its own parentheses
        private static void AppendClause(StringBuilder sb, string keyword, List<string> conditions)
        {
            if (conditions.Count == 0)
            {
                return;
            }
            sb.Append(" " + keyword + " ");
            if (conditions.Count == 1)
            {
                sb.Append(conditions[0]);
                return;
            }
            // Example: entries "a = 1" and "b = 2 OR c = 3" give "WHERE (a = 1) AND (b = 2 OR c =
            // 3)". The parentheses keep an OR from binding across entries.
            sb.Append("(" + string.Join(") AND (", conditions.ToArray()) + ")");
        }

        private ISubSelect<T> Join(string joinOpr, string tableName, string asAlias, string expression)
        {
            // Example: "LEFT JOIN" plus the aliased table, then "ON (expression)".
            _joins.Add(joinOpr + " " + Helper.ApplyTableAlias(tableName, asAlias) + " ON (" + expression + ")");
            return this;
        }

        public void ApplySelectFields(Type sender, string[] fields)
        {
            _fields.AddRange(fields);
        }

        public void ApplyJoinOrSubQueryExpr(Type sender, string token)
        {
            // Only surrounding whitespace is removed before storing.
            _joins.Add(token.Trim());
        }

        // The scopes lead with "AND " or "OR ", the clause starts without it
        public void ApplyConditionalExpr(Type sender, string token)
        {
            _where.Add(Helper.LeftLogicalOprTrim(token));
        }

        public void ApplyExpr(Type sender, string token)
        {
            // Plain expression scopes share the WHERE list with conditional scopes.
            ApplyConditionalExpr(sender, token);
        }

        public void ApplyHavingExpr(Type sender, string token)
        {
            _having.Add(Helper.LeftLogicalOprTrim(token));
        }

        public void ApplySelectGroupBy(Type sender, string token)
        {
            // The GroupBy scope passes an already joined string, stored as one entry among the
            // others.
            _groupBy.Add(token);
        }

        public void ApplySelectOrderBy(Type sender, string token)
        {
            _orderBy.Add(token);
        }

        // A UNION part ended on this statement
        public void ApplySubSelect(Type sender, string query)
        {
            _unions.Add(query);
        }
    }
}
