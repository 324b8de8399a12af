using System;
namespace BrataRen.Framework.Services.SQLite
{
    /**
     * Entry point of the fluent query builder:
     * <code>new SqliteQueryBuilder().Select("user").Where().Expr("id").Equals(1).End()</code>.
     * The statement renders itself with GetCommandText(), before or after its End().
     */
    public class SqliteQueryBuilder : ISelect
    {
        private string _commandText;

        public ISubSelect<ISelect> Select(string tableName, string asAlias = null)
        {
            return new SqliteSubQueryBuilder<ISelect>(this, null, null, null).Select(tableName, asAlias);
        }

        public ISubSelect<ISelect> Union()
        {
            return new SqliteSubQueryBuilder<ISelect>(this, "UNION", null, null);
        }

        public void ApplySubSelect(Type sender, string query)
        {
            _commandText = _commandText == null ? query : _commandText + " " + query;
        }

        public string GetCommandText()
        {
            return _commandText;
        }
    }
}
