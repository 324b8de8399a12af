/*
 * Completes a SQLite function argument. Each Set method turns a field name or a typed value into
 * text and passes it, with its AS alias, through the virtual Apply before returning the parent.
 * The base Apply forwards the text unchanged to the parent's ApplySqliteFunction, and subclasses
 * override Apply to wrap it in a function call first.
 */
using System;
namespace BrataRen.Framework.Services.SQLite
{
    public class SqliteFunctionParams<T> : ISqliteFunctionParams<T>
        where T: ISqliteFunctionParamsDelegate
    {
        protected T _parent;

        public SqliteFunctionParams(T parent)
        {
            _parent = parent;
        }

        public T SetField(string fieldAlias, string fieldName, string asAlias)
        {
            // Field arguments are written as names, aliased when a table alias is given, and are
            // not quoted.
            Apply(Helper.ApplyFieldAlias(fieldName, fieldAlias), asAlias);
            return _parent;
        }

        public T SetField(string fieldName, string asAlias = null)
        {
            Apply(fieldName, asAlias);
            return _parent;
        }

        public T SetExpr(string value, string asAlias = null)
        {
            // Values, unlike fields, go through Helper.ApplyLiteral for their type before they
            // reach Apply.
            Apply(Helper.ApplyLiteral<string>(value), asAlias);
            return _parent;
        }

        public T SetExpr(int value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<int>(value), asAlias);
            return _parent;
        }

        public T SetExpr(float value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<float>(value), asAlias);
            return _parent;
        }

        public T SetExpr(double value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<double>(value), asAlias);
            return _parent;
        }

        public T SetExpr(bool value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<bool>(value), asAlias);
            return _parent;
        }

        public T SetExpr(DateTime value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<DateTime>(value), asAlias);
            return _parent;
        }

        protected virtual void Apply(string token, string asAlias)
        {
            // The runtime type of this builder is passed as sender along with the token and alias.
            _parent.ApplySqliteFunction(base.GetType(), token, asAlias);
        }
    }
}
