/*
 * Function parameter builder that places its value as the second argument of a two-argument
 * function applied to a fixed field. It replaces the base Apply step, so every Set call inherited
 * from SqliteFunctionParams ends here.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public class SqliteAggregateFunctionParamsScopeNullOpr<T> : SqliteFunctionParams<T>, ISqliteAggregateFunctionsScope<T>, ISqliteFunctionParams<T>
        where T: ISqliteFunctionParamsDelegate
    {
        protected string _nullOpr;

        // We need these guys to apply the field/fieldAlias
        // to the expression parameter (if present)
        protected string _fieldName;
        protected string _fieldAlias;

        public SqliteAggregateFunctionParamsScopeNullOpr(T parent, string nullOpr, string fieldName, string fieldAlias = null)
            : base(parent)
        {
            _nullOpr = nullOpr;
            _fieldName = fieldName;
            _fieldAlias = fieldAlias;
        }

        protected override void Apply(string token, string asAlias)
        {
            // With nullOpr "IFNULL", field "price" and SetField("other"), the parent receives
            // "IFNULL(price, other)" together with the asAlias given to SetField.
            _parent.ApplySqliteFunction(base.GetType(), _nullOpr + "(" + Helper.ApplyFieldAlias(_fieldName, _fieldAlias) + ", " + token + ")", asAlias);
        }
    }
}
