/*
 * Scope for the arguments of one SQLite function call, opened from a parent T. Through
 * ISqliteFunctionParams<T>, SetField and SetExpr return the parent directly, as End() does. IfNull
 * and NullIf instead open a further scope whose type argument is this scope, so that chain comes
 * back here.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISqliteAggregateFunctionParams<T> : ISqliteFunctionParamsDelegate, ISqliteFunctionParams<T> where T : ISqliteFunctionParamsDelegate
    {
        ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> IfNull(string leftValueFieldName);
        ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> IfNull(string leftValueFieldAlias, string leftValueFieldName);
        ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> NullIf(string leftValueFieldName);
        ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> NullIf(string leftValueFieldAlias, string leftValueFieldName);

        T End();
    }
}
