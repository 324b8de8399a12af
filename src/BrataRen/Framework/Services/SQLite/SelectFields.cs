/*
 * Collects the column expressions of a SELECT list and passes them to the parent as one array when
 * End is called. The field-taking overloads, Field, Batch, GroupConcat, JulianDay and Random
 * append their text to _tokens directly and return this builder. Methods without a field argument
 * return a SqliteAggregateFunctionParams or SelectCaseWhenThen child that gets this builder as its
 * delegate. That child appends its finished text through ApplySqliteFunction or ApplyCaseWhenThen.
 * The order of _tokens is the order of the calls, and it becomes the column order handed to the
 * parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.Framework.Services.SQLite
{
    public class SelectFields<T> : ISelectFields<T>, ISelectCaseWhenThenDelegate, IParental, ISqliteFunctionParamsDelegate
        where T : ISelectFieldsDelegate
    {
        private readonly T _parent;

        /// <summary>
        /// Finished column texts, each already carrying its AS alias when one was given.
        /// </summary>
        private List<string> _tokens = new List<string>();

        public SelectFields(T parent)
        {
            _parent = parent;
        }

        // Parental interface implementation
        public object Parent
        {
            // Exposes the parent untyped for callers that work through IParental.
            get { return _parent; }
        }

        // End of Parental interface implementation

        public ISelectFields<T> Count(string fieldName, string asAlias = null)
        {
            // Produces "COUNT(field)" with the optional AS alias applied by Helper.ApplyAsAlias;
            // the other field-taking aggregate overloads follow the same path through Apply.
            Apply("COUNT", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Count(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("COUNT", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Count()
        {
            // Returns a parameter builder for COUNT bound to this list; the text it finishes comes
            // back through ApplySqliteFunction.
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "COUNT");
        }

        public ISelectFields<T> Sum(string fieldName, string asAlias = null)
        {
            Apply("SUM", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Sum(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("SUM", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Sum()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "SUM");
        }

        public ISelectFields<T> Distinct(string fieldName, string asAlias = null)
        {
            // DISTINCT uses the same "CMD(field)" shape as the aggregates, giving
            // "DISTINCT(field)".
            Apply("DISTINCT", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Distinct(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("DISTINCT", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Distinct()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "DISTINCT");
        }

        public ISelectFields<T> Avg(string fieldName, string asAlias = null)
        {
            Apply("AVG", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Avg(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("AVG", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Avg()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "AVG");
        }

        public ISelectFields<T> Max(string fieldName, string asAlias = null)
        {
            Apply("MAX", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Max(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("MAX", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Max()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "MAX");
        }

        public ISelectFields<T> Min(string fieldName, string asAlias = null)
        {
            Apply("MIN", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Min(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("MIN", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Min()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "MIN");
        }

        public ISelectFields<T> GroupConcat(string fieldName, string separator, string asAlias = null)
        {
            string separatorPart = string.Empty;
            // A null or empty separator leaves the argument out, giving "GROUP_CONCAT(name)";
            // otherwise a string literal of the separator follows ", ".
            if (!string.IsNullOrEmpty(separator))
            {
                separatorPart = ", " + Helper.ApplyLiteral<string>(separator);
            }
            // This overload places fieldName as given, while the alias-qualified overload passes
            // it through Helper.ApplyFieldAlias.
            _tokens.Add(Helper.ApplyAsAlias("GROUP_CONCAT(" + fieldName + separatorPart + ")", asAlias));
            return this;
        }

        public ISelectFields<T> GroupConcat(string fieldAlias, string fieldName, string separator, string asAlias)
        {
            string separatorPart = string.Empty;
            if (!string.IsNullOrEmpty(separator))
            {
                separatorPart = ", " + Helper.ApplyLiteral<string>(separator);
            }
            _tokens.Add(Helper.ApplyAsAlias("GROUP_CONCAT(" + Helper.ApplyFieldAlias(fieldName, fieldAlias) + separatorPart + ")", asAlias));
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> GroupConcat(string separator)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "GROUP_CONCAT", separator);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Substr(int start, int length)
        {
            // SUBSTR receives start and then length as its extra arguments, in that order.
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "SUBSTR", start, length);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Trim(string chars = null)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "TRIM", chars);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Ltrim(string chars = null)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "LTRIM", chars);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Rtrim(string chars = null)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "RTRIM", chars);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Length()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "LENGTH");
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Replace(string pattern, string replacement)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "REPLACE", pattern, replacement);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Upper()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "UPPER");
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Lower()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "LOWER");
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Instr(string substr)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "INSTR", substr);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Coalesce(params string[] expressions)
        {
            // The params array is turned into object[] by Helper.ToObjectArray for the parameter
            // builder's argument list.
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "COALESCE", Helper.ToObjectArray<string>(expressions));
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> IfNull(string rightExpression)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "IFNULL", rightExpression);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> NullIf(string rightExpression)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "NULLIF", rightExpression);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Date(params string[] modifiers)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "DATE", Helper.ToObjectArray<string>(modifiers));
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Time(params string[] modifiers)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "TIME", Helper.ToObjectArray<string>(modifiers));
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> DateTime(params string[] modifiers)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "DATETIME", Helper.ToObjectArray<string>(modifiers));
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Strftime(string format, params string[] modifiers)
        {
            // The format must be the first argument, so it is inserted at index 0 ahead of the
            // modifiers: format "fmt" with modifiers "m1", "m2" gives the list "fmt", "m1", "m2".
            List<object> paramsList = new List<object>(Helper.ToObjectArray<string>(modifiers));
            paramsList.Insert(0, format);
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "STRFTIME", paramsList.ToArray());
        }

        public ISelectFields<T> JulianDay(string asAlias = null)
        {
            // JulianDay and Random take no field and are appended as complete tokens with empty
            // parentheses.
            _tokens.Add(Helper.ApplyAsAlias("JulianDay()", asAlias));
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Abs()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "Abs");
        }

        public ISelectFields<T> Random(string asAlias = null)
        {
            _tokens.Add(	Helper.ApplyAsAlias("Random()", asAlias));
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Round(int precision)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "Round", precision);
        }

        public ISelectFields<T> Batch(string fieldAlias, params string[] fieldNames)
        {
            // Every name gets the same table alias and no AS alias; an empty fieldNames array adds
            // nothing.
            foreach (string fieldName in fieldNames)
            {
                _tokens.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias));
            }
            return this;
        }

        public ISelectFields<T> Field(string fieldName, string asAlias = null)
        {
            // The field name is used as given, with only the optional AS alias applied.
            _tokens.Add(Helper.ApplyAsAlias(fieldName, asAlias));
            return this;
        }

        public ISelectFields<T> Field(string fieldAlias, string fieldName, string asAlias)
        {
            _tokens.Add(Helper.ApplyAsAlias(Helper.ApplyFieldAlias(fieldName, fieldAlias), asAlias));
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Expr()
        {
            // Passes null as the function name to the parameter builder.
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, null);
        }

        // SELECT CASE fieldName
        //  WHEN some_literal THEN x1
        //  WHEN some_other_literal THEN x2
        //  ELSE default value
        // END AS result
        //
        // This method can return up to an SQLite table column called "result"
        public ISelectCaseWhenThen<ISelectFields<T>, K> Case<K>(string fieldAlias, string fieldName, string asAlias)
        {
            return new SelectCaseWhenThen<ISelectFields<T>, K>(this, fieldName, fieldAlias, asAlias);
        }

        // SELECT CASE fieldName
        //  WHEN some_literal THEN x1
        //  WHEN some_other_literal THEN x2
        //  ELSE default value
        // END AS result
        //
        // Where result is optional (specified with asAlias), default column name is fieldName
        public ISelectCaseWhenThen<ISelectFields<T>, K> Case<K>(string fieldName, string asAlias = null)
        {
            return new SelectCaseWhenThen<ISelectFields<T>, K>(this, fieldName, null, asAlias);
        }

        public T End()
        {
            // Sends the runtime type of this builder and a copied array of the tokens; calling End
            // again would send every token collected so far a second time.
            _parent.ApplySelectFields(this.GetType(), _tokens.ToArray());
            return _parent;
        }

        private void Apply(string command, string fieldName, string fieldAlias, string asAlias)
        {
            // Builds "COMMAND(aliasedField)" and then applies the AS alias; for example "SUM" on
            // field "price" with asAlias "total" becomes SUM(price) under the alias total.
            _tokens.Add(Helper.ApplyAsAlias(command + "(" + Helper.ApplyFieldAlias(fieldName, fieldAlias) + ")", asAlias));
        }

        public void ApplyCaseWhenThen(Type sender, string token, string asAlias)
        {
            // Case builders report here and function parameter builders report to the next method;
            // both append their token with the AS alias they carry.
            _tokens.Add(Helper.ApplyAsAlias(token, asAlias));
        }

        public void ApplySqliteFunction(Type sender, string token, string asAlias)
        {
            _tokens.Add(Helper.ApplyAsAlias(token, asAlias));
        }
    }
}
