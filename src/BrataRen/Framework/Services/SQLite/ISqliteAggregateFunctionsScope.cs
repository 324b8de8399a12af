/*
 * The argument scope opened by IfNull/NullIf inside a function call.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISqliteAggregateFunctionsScope<T> : ISqliteFunctionParams<T>
        where T : ISqliteFunctionParamsDelegate
    {
    }
}
