/*
 * Pairs a function-argument setter, whose calls return the parent T, with the delegate interface a
 * parent implements to receive a function token and an alias.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISqliteFunctionParamsDelegate
    {
        void ApplySqliteFunction(System.Type sender, string token, string asAlias);
    }

    public interface ISqliteFunctionParams<T>
    {
        T SetField(string fieldName, string asAlias = null);
        T SetField(string fieldAlias, string fieldName, string asAlias);

        /// <summary>
        /// The SetExpr overload is chosen by static type: SetExpr(1) binds int, SetExpr(1.5) binds
        /// double and SetExpr(1.5f) binds float.
        /// </summary>
        T SetExpr(string value, string asAlias = null);
        T SetExpr(int value, string asAlias = null);
        T SetExpr(float value, string asAlias = null);
        T SetExpr(double value, string asAlias = null);
        T SetExpr(bool value, string asAlias = null);
        T SetExpr(System.DateTime value, string asAlias = null);
    }
}
