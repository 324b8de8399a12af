namespace BrataRen.Framework.Services.SQLite
{
	using System.Collections.Generic;

	/// <summary>
	/// Represents a single row from a sqlite query
	/// </summary>
	public class SqliteQueryResultRow
	{
		public readonly Dictionary<SqliteField, object> fields = new Dictionary<SqliteField, object>();

		public SqliteQueryResultRow()
		{
		}
	}

	/// <summary>
	/// SqliteQueryResult - the return value from a sqlite query
	/// </summary>
	public class SqliteQueryResult
	{
		public readonly List<SqliteQueryResultRow> rows = new List<SqliteQueryResultRow>();
	}
}
