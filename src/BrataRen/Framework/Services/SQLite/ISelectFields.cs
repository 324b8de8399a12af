/*
 * Declares the fluent builder for a SELECT field list, typed by its parent builder T and returning
 * to it through End(). Most calls return this builder so they can be chained. Function calls that
 * take no field argument instead return an ISqliteAggregateFunctionParams scope over this builder,
 * and that scope's own End() comes back here. The interface inherits
 * ISqliteFunctionParamsDelegate, which is what lets it meet that scope's type constraint, so every
 * function scope can nest under it.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISelectFields<T> : IParental, ISelectCaseWhenThenDelegate, ISqliteFunctionParamsDelegate where T : ISelectFieldsDelegate
    {
        /// <summary>
        /// With two string arguments C# binds to this overload, not to the three-string one, which
        /// has no default; Count("id", "n") sets fieldName to "id" and asAlias to "n".
        /// </summary>
        ISelectFields<T> Count(string fieldName, string asAlias = null);
        ISelectFields<T> Count(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Count();

        ISelectFields<T> Sum(string fieldName, string asAlias = null);
        ISelectFields<T> Sum(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Sum();

        ISelectFields<T> Distinct(string fieldName, string asAlias = null);
        ISelectFields<T> Distinct(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Distinct();

        ISelectFields<T> Avg(string fieldName, string asAlias = null);
        ISelectFields<T> Avg(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Avg();

        ISelectFields<T> Max(string fieldName, string asAlias = null);
        ISelectFields<T> Max(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Max();

        ISelectFields<T> Min(string fieldName, string asAlias = null);
        ISelectFields<T> Min(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Min();

        /// <summary>
        /// Three strings bind here in the same way: GroupConcat("a", ",", "x") gives fieldName "a",
        /// separator "," and asAlias "x", so the four-string form is needed to pass fieldAlias.
        /// </summary>
        ISelectFields<T> GroupConcat(string fieldName, string separator, string asAlias = null);
        ISelectFields<T> GroupConcat(string fieldAlias, string fieldName, string separator, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> GroupConcat(string separator);

        ISqliteAggregateFunctionParams<ISelectFields<T>> Substr(int start, int length);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Trim(string chars = null);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Ltrim(string chars = null);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Rtrim(string chars = null);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Length();
        ISqliteAggregateFunctionParams<ISelectFields<T>> Replace(string pattern, string replacement);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Upper();
        ISqliteAggregateFunctionParams<ISelectFields<T>> Lower();
        ISqliteAggregateFunctionParams<ISelectFields<T>> Instr(string substr);
        /// <summary>
        /// The params array may be empty, since C# allows Coalesce() to be called with no
        /// arguments.
        /// </summary>
        ISqliteAggregateFunctionParams<ISelectFields<T>> Coalesce(params string[] expressions);
        ISqliteAggregateFunctionParams<ISelectFields<T>> IfNull(string rightExpression);
        ISqliteAggregateFunctionParams<ISelectFields<T>> NullIf(string rightExpression);

        ISqliteAggregateFunctionParams<ISelectFields<T>> Date(params string[] modifiers);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Time(params string[] modifiers);
        ISqliteAggregateFunctionParams<ISelectFields<T>> DateTime(params string[] modifiers);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Strftime(string format, params string[] modifiers);
        /// <summary>
        /// Unlike the other date functions, JulianDay and Random take only an alias and return this
        /// builder directly, opening no parameter scope.
        /// </summary>
        ISelectFields<T> JulianDay(string asAlias = null);

        ISqliteAggregateFunctionParams<ISelectFields<T>> Abs();
        ISelectFields<T> Random(string asAlias = null);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Round(int precision);

        ISelectFields<T> Batch(string fieldAlias, params string[] fieldNames);

        /// <summary>
        /// The K type argument is passed unchanged to the returned case scope.
        /// </summary>
        ISelectCaseWhenThen<ISelectFields<T>, K> Case<K>(string fieldAlias, string fieldName, string asAlias);
        ISelectCaseWhenThen<ISelectFields<T>, K> Case<K>(string fieldName, string asAlias = null);

        ISelectFields<T> Field(string fieldName, string asAlias = null);
        ISelectFields<T> Field(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Expr();

        T End();
    }
}
