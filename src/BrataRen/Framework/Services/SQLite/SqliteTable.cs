namespace BrataRen.Framework.Services.SQLite
{
	using System.Collections.Generic;
	using System.Text;

	/// <summary>
	/// Represents the schema of a single sqlite table.  The first field is always the primary key.
	/// An external reference to this schema can be used to add rows of data to the table in a type
	/// safe manner, and for instantiating the underlying sqlite table if needed, as it contains the
	/// required commands to do so.
	/// </summary>
	[System.Serializable]
	public class SqliteTable
	{
		// the name of the sqlite table
		public string name;

		// keep a reference to the primary key field for use when creating the table and validating
		// delete requests
		public SqliteField primaryKey;

		// keep each field with its type, so we can perform type checking when adding new data.
		public List<SqliteField> fields;

		// fields that do not include a not null designator. we otherwise always assume that these
		// fields are declared not null.  note that the primary key is always assumed to be
		// non-nullable.
		public List<string> nullables;

		public SqliteTable(string tableName, string primaryKeyName, SqliteFieldType primaryKeyType)
		{
			this.name = tableName;
			this.primaryKey = new SqliteField(primaryKeyName, primaryKeyType);
			this.fields = new List<SqliteField> { primaryKey };
			this.nullables = new List<string>();
		}

		public SqliteTable(SqliteTable copyTable)
		{
			this.name = copyTable.name;
			this.primaryKey = new SqliteField(copyTable.primaryKey.name, copyTable.primaryKey.type);
			this.fields = new List<SqliteField> { primaryKey };
			this.nullables = new List<string>();
			foreach (SqliteField field in copyTable.fields)
			{
				// the primary key is already the first field
				if (field.name != copyTable.primaryKey.name)
				{
					AddField(field.name, field.type, copyTable.nullables != null && copyTable.nullables.Contains(field.name));
				}
			}
		}

		/// <summary>
		/// Add a field to the schema.  This also adds an entry to the type lookup table, which can be
		/// used to validate the type of a field in this table before committing it to the database.
		/// </summary>
		/// <param name="fieldName">name of the field to add</param>
		/// <param name="fieldType">sqlite native type for the field to add</param>
		/// <param name="isNullable">field(s) are non-nullable unless specifically marked as such</param>
		public void AddField(string fieldName, SqliteFieldType fieldType, bool isNullable = false)
		{
			this.fields.Add(new SqliteField(fieldName, fieldType));
			if (isNullable)
			{
				this.nullables.Add(fieldName);
			}
		}

		/// <summary>
		/// Retrieve a field from this table based on its name.  Returns null if the field cannot be found.
		/// </summary>
		/// <param name="fieldName">name of the field to look up.</param>
		public SqliteField GetField(string fieldName)
		{
			foreach (SqliteField field in this.fields)
			{
				if (field.name == fieldName)
				{
					return field;
				}
			}
			return null;
		}

		/// <summary>
		/// Get a string that can be used to create this table in a sqlite database.
		/// </summary>
		public string GetCreateCommand()
		{
			StringBuilder command = new StringBuilder("CREATE TABLE IF NOT EXISTS ");
			command.AppendFormat("'{0}' ('{1}' {2} PRIMARY KEY", this.name, this.primaryKey.name, this.primaryKey.sqliteNativeType);
			foreach (SqliteField field in this.fields)
			{
				if (field.name != primaryKey.name)
				{
					command.AppendFormat(", '{0}' {1} {2}", field.name, field.sqliteNativeType, (nullables.Contains(field.name) ? "NULL" : "NOT NULL"));
				}
			}
			command.Append(");");
			return command.ToString();
		}

		/// <summary>
		/// Validate a row of data against this table's schema.
		/// </summary>
		/// <param name="validateFields">the fields to validate.</param>
		public string ValidateSchema(List<SqliteField> validateFields)
		{
			foreach (SqliteField entry in validateFields)
			{
				if (entry == null)
				{
					return string.Format("[SQLITE] schema validation failed in table {0}", this.name);
				}

				// retrieve the field from our schema
				SqliteField schemaField = GetField(entry.name);
				if (schemaField == null)
				{
					return string.Format("[SQLITE] schema validation failed in table {0}: field {1} not found", this.name, entry.name);
				}

				// validate the field's type -- no need to check for null since types are non-optional enums
				if (schemaField.type != entry.type)
				{
					return string.Format("[SQLITE] type {0} for field {1} in table {2} does not match expected type {3}", entry.type, entry.name, this.name, schemaField.type);
				}
			}
			return null;
		}

		/// <summary>
		/// Validate a key value pair that will be used to delete a row in a table.
		/// </summary>
		/// <param name="index">key field name/value pair</param>
		/// <returns>null if valid, otherwise the reason of the failure</returns>
		public string ValidatePrimaryKey(SqliteField index)
		{
			if (index.name != primaryKey.name)
			{
				return string.Format("[SQLITE] schema validation failed in table {0}: index {1} does not match primary key {2}", this.name, index.name, this.primaryKey.name);
			}
			if (index.type != primaryKey.type)
			{
				return string.Format("[SQLITE] schema validation failed in table {0}: index type {1} does not match primary key type {2}", this.name, index.type, this.primaryKey.type);
			}
			return null;
		}
	}
}
