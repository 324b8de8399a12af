/*
 * Renders one SQLite function call for a SELECT field list. The argument set through this builder
 * or a nested IFNULL/NULLIF scope goes first, followed by the constructor's extra arguments turned
 * into literals. The result is handed to the parent's ApplySqliteFunction.
 */
using System;
using System.Collections.Generic;
namespace BrataRen.Framework.Services.SQLite
{
    /**
     * The argument of one SQLite function in a SELECT field list, like
     * <code>SUBSTR(field, 1, 3)</code>. The field or literal set here goes first,
     * the function's own arguments follow (STRFTIME takes its format first).
     * IfNull/NullIf wrap the argument in <code>IFNULL(field, value)</code>.
     */
    public class SqliteAggregateFunctionParams<T> : SqliteFunctionParams<T>, ISqliteAggregateFunctionParams<T>
        where T : ISqliteFunctionParamsDelegate
    {
        private readonly string _functionName;
        private readonly object[] _args;

        // The IFNULL/NULLIF argument, applied on End()
        private string _token;
        private string _asAlias;

        public SqliteAggregateFunctionParams(T parent, string functionName, params object[] args)
            : base(parent)
        {
            _functionName = functionName;
            // A caller that passes an explicit null for the params array gets an empty argument
            // list.
            _args = args ?? new object[0];
        }

        public ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> IfNull(string leftValueFieldName)
        {
            // The nested scope gets this builder as its parent, so its result comes back through
            // ApplySqliteFunction. The scope takes the field name before the alias.
            return new SqliteAggregateFunctionParamsScopeNullOpr<ISqliteAggregateFunctionParams<T>>(this, "IFNULL", leftValueFieldName);
        }

        public ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> IfNull(string leftValueFieldAlias, string leftValueFieldName)
        {
            return new SqliteAggregateFunctionParamsScopeNullOpr<ISqliteAggregateFunctionParams<T>>(this, "IFNULL", leftValueFieldName, leftValueFieldAlias);
        }

        public ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> NullIf(string leftValueFieldName)
        {
            return new SqliteAggregateFunctionParamsScopeNullOpr<ISqliteAggregateFunctionParams<T>>(this, "NULLIF", leftValueFieldName);
        }

        public ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> NullIf(string leftValueFieldAlias, string leftValueFieldName)
        {
            return new SqliteAggregateFunctionParamsScopeNullOpr<ISqliteAggregateFunctionParams<T>>(this, "NULLIF", leftValueFieldName, leftValueFieldAlias);
        }

        public T End()
        {
            // Uses the token and alias stored by ApplySqliteFunction. If that was never called,
            // both are null and the call renders with only the constructor arguments.
            Apply(_token, _asAlias);
            return _parent;
        }

        public void ApplySqliteFunction(Type sender, string token, string asAlias)
        {
            // Only the last nested result is kept; an earlier one is overwritten.
            _token = token;
            _asAlias = asAlias;
        }

        protected override void Apply(string token, string asAlias)
        {
            // With no function name, the token is forwarded unchanged, acting as a plain
            // pass-through.
            if (_functionName == null)
            {
                _parent.ApplySqliteFunction(GetType(), token, asAlias);
                return;
            }

            List<string> arguments = new List<string>();
            if (token != null)
            {
                arguments.Add(token);
            }
            for (int i = 0; i < _args.Length; i++)
            {
                // Null arguments are dropped entirely and do not leave an empty slot.
                if (_args[i] == null)
                {
                    continue;
                }
                // Example: STRFTIME with args {"%Y"} and token "created" moves the format literal
                // in front, giving STRFTIME(format, created).
                if (i == 0 && _functionName == "STRFTIME")
                {
                    // strftime(format, timestring, modifier, ...)
                    arguments.Insert(0, Helper.ApplyLiteral<object>(_args[i]));
                    continue;
                }
                arguments.Add(Helper.ApplyLiteral<object>(_args[i]));
            }
            // Example: SUBSTR with token "name" and args {1, 3} renders "SUBSTR(name, 1, 3)", with
            // each number formatted by Helper.ApplyLiteral.
            _parent.ApplySqliteFunction(GetType(), _functionName + "(" + string.Join(", ", arguments.ToArray()) + ")", asAlias);
        }
    }
}
