namespace BrataRen.Framework.Services.SQLite
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Text;

	using Mono.Data.Sqlite;

	using UnityEngine;

	/// <summary>
	/// Base class for dealing with internal sqlite database access.
	/// </summary>
	public class SqliteDatabase
	{
		/// <summary>
		/// Whether to enable validation of schemas when creating rows in tables.
		/// Used for development purposes only.
		/// </summary>
		public static bool EnableSchemaValidation = false;

		private string _connectionString;
		private SqliteConnection _connection;
		private SqliteSchema _schema;

		public SqliteDatabase(SqliteSchema schema)
		{
			_connectionString = SqliteUtilities.GetConnectionString(schema.databaseName);
			_schema = new SqliteSchema(schema);
			OpenConnection();
			CreateSchema(schema);
		}

		public SqliteConnection Connection => _connection;

		/// <summary>
		/// Get connection state for debugging
		/// </summary>
		/// <returns>ConnectionState</returns>
		public ConnectionState GetConnectionState()
		{
			if (_connection != null)
			{
				return _connection.State;
			}
			return ConnectionState.Closed;
		}

		/// <summary>
		/// Are we connected?
		/// </summary>
		/// <returns>True if database connection is open</returns>
		public bool IsConnectionOpen()
		{
			if (_connection == null || _connection.State == ConnectionState.Closed)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Open connection - called by constructor so shouldn't need to call user.
		/// </summary>
		public void OpenConnection()
		{
			// Connect to database
			_connection = new SqliteConnection(_connectionString);
			_connection.Open();

			Debug.Log("[SQLITE] opened connection to database: " + _connectionString);
		}

		/// <summary>
		/// Try closing connection cleanly, but only if it's not in use
		/// </summary>
		/// <returns>true if the connection is closed now</returns>
		public bool TryCloseConnection()
		{
			// the connection is null once closed
			if (   _connection == null
				|| _connection.State == ConnectionState.Open
				|| _connection.State == ConnectionState.Broken)
			{
				CloseConnectionImmediately();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Close connection unconditionally
		/// </summary>
		public void CloseConnectionImmediately()
		{
			if (!IsConnectionOpen())
			{
				return;
			}

			_connection.Close();
			_connection.Dispose();
			_connection = null;
		}

		/// <summary>
		/// Execute query.  Must test for null and rows.Count after calling.
		/// </summary>
		/// <param name="query">unity sqlite database query string</param>
		/// <returns>The query results (null or empty results if no results).</returns>
		public SqliteQueryResult Query(string query)
		{
			SqliteQueryResult results = new SqliteQueryResult();
			if (!IsConnectionOpen())
			{
				return null;
			}

			using (SqliteCommand command = _connection.CreateCommand())
			{
				command.CommandType = CommandType.Text;
				command.CommandText = query;

				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						SqliteQueryResultRow row = new SqliteQueryResultRow();
						for (int i = 0; i < reader.FieldCount; i++)
						{
							string name = reader.GetName(i);
							string nativeType = reader.GetDataTypeName(i);
							object value = reader.GetValue(i);
							SqliteField field = new SqliteField(name, nativeType);
							row.fields[field] = value;
						}
						results.rows.Add(row);
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Execute query using a query builder.  Must test for null and rows.Count after calling.
		/// </summary>
		/// <param name="builder">command builder</param>
		/// <returns>The query results (null or empty results if no results).</returns>
		public SqliteQueryResult Query(ISqliteCommandBuilder builder)
		{
			return Query(builder.GetCommandText());
		}

		/// <summary>
		/// Execute query using a query builder.  Must test for null and rows.Count after calling.
		/// </summary>
		/// <param name="builder">command builder</param>
		/// <returns>The query results (null or empty results if no results).</returns>
		public SqliteQueryResult QueryTable(ISqliteCommandBuilder builder)
		{
			return Query(builder.GetCommandText());
		}

		/// <summary>
		/// Insert row of data into table.
		/// </summary>
		/// <param name="tableName">name of table</param>
		/// <param name="row">dictionary containing the data to commit</param>
		/// <returns>Number of rows inserted/replaced or -1 if fails</returns>
		public int ReplaceRowInTable(string tableName, List<SqliteField> row)
		{
			if (!IsConnectionOpen())
			{
				Debug.LogErrorFormat("[SQLITE] tried to replace row in table {0} but database connection is closed", tableName);
				return -1;
			}

			if (row == null || row.Count == 0)
			{
				Debug.LogErrorFormat("[SQLITE] tried to replace row in table {0} but no data was provided", tableName);
				return -1;
			}

			// validate row schema if enabled -- note this should be disabled in production builds
			if (EnableSchemaValidation)
			{
				string reason = ValidateSchemaTable(tableName, row);
				if (!string.IsNullOrEmpty(reason))
				{
					Debug.LogError("[SQLITE] INSERT OR REPLACE single row failed -- validation error: " + reason);
					return -1;
				}
			}

			using (SqliteCommand command = _connection.CreateCommand())
			{
				// prepare the command to be executed
				StringBuilder statement = new StringBuilder(string.Format("INSERT OR REPLACE INTO {0} (", tableName));
				statement.Append(row[0].name);
				for (int i = 1; i < row.Count; i++)
				{
					statement.AppendFormat(", {0}", row[i].name);
				}
				statement.AppendFormat(") VALUES (@{0}", row[0].name);
				for (int i = 1; i < row.Count; i++)
				{
					statement.AppendFormat(", @{0}", row[i].name);
				}
				statement.Append(");");

				// add the values as parameters for the command to be executed
				foreach (SqliteField field in row)
				{
					command.Parameters.AddWithValue(field.name, field.value);
				}

				// try to execute the command
				try
				{
					command.CommandType = CommandType.Text;
					command.CommandText = statement.ToString();
					int rows = command.ExecuteNonQuery();
					if (rows != 1)
					{
						Debug.LogErrorFormat("[SQLITE] Tried to update a row in table {0} but got unexpected result={1}", tableName, rows);
						return -1;
					}

					return rows;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Debug.LogError("[SQLITE] INSERT command failed, reason=" + e.Message + ", command=" + statement);
					return -1;
				}
			}
		}

		/// <summary>
		/// Insert 1 or more rows of data into table.  Uses BEGIN..COMMIT (faster when multiple rows being inserted).
		/// </summary>
		/// <param name="tableName">name of table</param>
		/// <param name="rows">list of rows containing the data to commit</param>
		/// <returns>Number of rows inserted/replaced or -1 if fails</returns>
		public int ReplaceRowsInTable(string tableName, List<List<SqliteField>> rows)
		{
			if (!IsConnectionOpen())
			{
				Debug.LogErrorFormat("[SQLITE] tried to replace rows in table {0} but database connection is closed", tableName);
				return -1;
			}

			if (rows.Count == 0)
			{
				Debug.LogErrorFormat("[SQLITE] tried to replace rows in table {0} but no data was provided", tableName);
				return -1;
			}

			if (rows.Count == 1)
			{
				return ReplaceRowInTable(tableName, rows[0]);
			}

			// validate row schema if enabled -- note this should be disabled in production builds
			if (EnableSchemaValidation)
			{

				foreach (List<SqliteField> row in rows)
				{
					string reason = ValidateSchemaTable(tableName, row);
					if (!string.IsNullOrEmpty(reason))
					{
						Debug.LogError("[SQLITE] INSERT OR REPLACE multiple rows failed -- validation error: " + reason);
						return -1;
					}
				}
			}

			SqliteTransaction transaction = null;
			bool failed = false;
			try
			{
				// start the transaction
				transaction = _connection.BeginTransaction();

				// for each row, try to insert or replace the row in the table
				for (int i = 0; i < rows.Count; i++)
				{
					List<SqliteField> row = rows[i];
					int rowsInserted = ReplaceRowInTable(tableName, row);
					if (rowsInserted != 1)
					{
						failed = true;
						break;
					}
				}

				// finish the transaction
				if (!failed)
				{
					transaction.Commit();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Debug.LogError("SQLITE] INSERT OR REPLACE multiple rows failed with exception: " + e.Message);
				failed = true;
			}

			// roll back the transaction on failure
			if (failed)
			{
				if (transaction != null)
				{
					try
					{
						Debug.LogError("[SQLITE] Transaction failed -- rolling back");
						transaction.Rollback();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						Debug.LogError("[SQLITE] Rollback failed with exception: " + e.Message);
					}
					finally
					{
						transaction.Dispose();
					}
				}
				return -1;
			}
			transaction.Dispose();

			return rows.Count;
		}

		/// <summary>
		/// Delete a row from a table
		/// </summary>
		/// <param name="tableName">name of table</param>
		/// <param name="index">Key field name/value pair</param>
		/// <returns>Number of rows deleted (0 of it did not exist in table), or -1 if error</returns>
		public int DeleteRowInTable(string tableName, SqliteField index)
		{
			if (!IsConnectionOpen())
			{
				Debug.LogErrorFormat("[SQLITE] tried to delete rows in table {0} but database connection is closed", tableName);
				return -1;
			}

			if (index.value == null)
			{
				Debug.LogWarningFormat("[SQLITE]  tried to delete rows in table {0} but no data was provided", tableName);
				return -1;
			}

			// validate row schema if enabled -- note this should be disabled in production builds
			if (EnableSchemaValidation)
			{
				string reason = ValidateSchemaPrimaryKey(tableName, index);
				if (!string.IsNullOrEmpty(reason))
				{
					Debug.LogError("[SQLITE] DELETE command failed -- validation error: " + reason);
					return -1;
				}
			}

			using (SqliteCommand command = _connection.CreateCommand())
			{
				// prepare the command to be executed
				string statement = string.Format("DELETE FROM {0} WHERE {1} = @{2};", tableName, index.name, index.name);
				command.Parameters.AddWithValue(index.name, index.value);

				// try to execute the command
				command.CommandType = CommandType.Text;
				command.CommandText = statement;
				try
				{
					int rowsDeleted = command.ExecuteNonQuery();
					if (rowsDeleted != 1 && rowsDeleted != 0)
					{
						Debug.LogErrorFormat("[SQLITE] Tried to DELETE a row in table {0} but got unexpected result={1}", tableName, rowsDeleted);
						return -1;
					}

					return rowsDeleted;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Debug.LogError("[SQLITE] DELETE command failed, reason='" + e.Message + "', command=" + statement);
					return -1;
				}
			}
		}

		private void CreateSchema(SqliteSchema schema)
		{
			List<string> commands = schema.GetCreateCommands();
			foreach (string command in commands)
			{
				using (SqliteCommand dbCmd = _connection.CreateCommand())
				{
					dbCmd.CommandType = CommandType.Text;
					dbCmd.CommandText = command;
					dbCmd.ExecuteNonQuery();
				}
			}
		}

		private string ValidateSchemaTable(string tableName, List<SqliteField> fields)
		{
			SqliteTable table = _schema.GetTable(tableName);
			if (table == null)
			{
				return string.Format("[SQLITE] schema validation failed: table {0} not found in database {1}", tableName, _schema.databaseName);
			}
			else
			{
				return table.ValidateSchema(fields);
			}
		}

		private string ValidateSchemaPrimaryKey(string tableName, SqliteField index)
		{
			SqliteTable table = _schema.GetTable(tableName);
			if (table == null)
			{
				return string.Format("[SQLITE] schema validation failed: table {0} not found in database {1}", tableName, _schema.databaseName);
			}
			else
			{
				return table.ValidatePrimaryKey(index);
			}
		}
	}
}
