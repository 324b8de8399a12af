namespace BrataRen.Framework.Services.SQLite
{
	using System;
	using System.Text;

	/// <summary>
	/// Sql query builder: represents a Sql SELECT statement, returning all fields, possibly sorted, possibly limited.
	/// </summary>
	[Serializable]
	public struct SqliteQuery: ISqliteCommandBuilder
	{
		public string tableName;
		public string orderByFieldName;
		public SqliteOrderType orderType;
		public int limit;
		public string condition;

		public SqliteQuery(string tblName)
		{
			this.tableName = tblName;
			this.orderByFieldName = string.Empty;
			this.orderType = SqliteOrderType.Ascending;
			this.limit = 0;
			this.condition = null;
		}
		/// <summary>
		/// Get sql text order type
		/// </summary>
		public string sqliteOrderType
		{
			get
			{
				switch (this.orderType)
				{
					case SqliteOrderType.Ascending: return "ASC";
					case SqliteOrderType.Descending: return "DESC";
					default: return "UNDEFINED";
				}
			}
		}

		/// <summary>
		/// Get sql text string containing a valid query statement.
		/// </summary>
		public string GetCommandText()
		{
			StringBuilder builder = new StringBuilder(string.Format("SELECT * FROM {0}", this.tableName));
			if (!string.IsNullOrEmpty(condition))
			{
				builder.AppendFormat(" WHERE {0}", condition);
			}
			if (!string.IsNullOrEmpty(this.orderByFieldName))
			{
				builder.AppendFormat(" ORDER BY {0} {1}", this.orderByFieldName, this.sqliteOrderType);
			}
			if (this.limit > 0)
			{
				builder.AppendFormat(" LIMIT {0}", this.limit);
			}
			builder.Append(";");
			return builder.ToString();
		}
	}
}
