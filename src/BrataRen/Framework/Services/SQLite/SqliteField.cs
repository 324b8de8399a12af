namespace BrataRen.Framework.Services.SQLite
{
	using System;
	using UnityEngine;
	
	/// <summary>
	/// Helper class for use with SqliteDatabase and SqliteTable
	///
	/// This allows us to put field names alongside their proper native sqlite types, so we can at least
	/// do some runtime type checking
	/// </summary>
	[Serializable]
	public class SqliteField
	{
		public string name;
		public SqliteFieldType type;
		public object value;

		public SqliteField(string n, SqliteFieldType t, object v = null)
		{
			this.name = n;
			this.type = t;
			this.value = v;
		}

		public SqliteField(string n, string t, object v = null)
		{
			this.name = n;
			this.type = GetFieldTypeFromNativeType(t);
			this.value = v;
		}

		public SqliteField(SqliteField copyField)
		{
			this.name = copyField.name.ToString();
			this.type = copyField.type;
			// an unset value (null) is copied as it is
			switch (copyField.value == null ? SqliteFieldType.Undefined : copyField.type)
			{
				case SqliteFieldType.String:
					this.value = copyField.GetStringValue();
					break;
				case SqliteFieldType.Int:
					this.value = copyField.GetIntValue();
					break;
				case SqliteFieldType.Float:
					this.value = copyField.GetFloatValue();
					break;
				default:
					this.value = copyField.value;
					break;
			}
		}

		/// <summary>
		/// Get the native type as a string that can be used in a schema declaration
		/// </summary>
		public string sqliteNativeType => GetNativeTypeFromFieldType(this.type);

		/// <summary>
		/// Get the value as a string
		/// </summary>
		/// <returns>string containing the value</returns>
		public string GetStringValue()
		{
			return this.value.ToString();
		}

		public int GetIntValue()
		{
			return (int)(this.value);
		}

		public float GetFloatValue()
		{
			return (float)(this.value);
		}
		
		/// <summary>
		/// map our type enums to strings sqlite can use in schemas
		/// </summary>
		/// <param name="type">SqliteFieldType</param>
		/// <returns>native type as a string</returns>
		private static string GetNativeTypeFromFieldType(SqliteFieldType type)
		{
			switch (type)
			{
				case SqliteFieldType.Int: return "INTEGER";
				case SqliteFieldType.Float: return "REAL";
				case SqliteFieldType.String: return "TEXT";
			}
			Debug.LogError("[SQLITE] Tried to get undefined SQLite field type=" + type);
			return "UNDEFINED";
		}

		/// <summary>
		/// map our sqlite native type strings to our enums.
		/// </summary>
		/// <param name="t">sqlite native type.  Must be one of: "INTEGER", "REAL", "TEXT"</param>
		/// <returns>SqliteFieldType</returns>
		private static SqliteFieldType GetFieldTypeFromNativeType(string t)
		{
			switch (t)
			{
				case "INTEGER": return SqliteFieldType.Int;
				case "REAL": return SqliteFieldType.Float;
				case "TEXT": return SqliteFieldType.String;
			}
			Debug.LogError("[SQLITE] Tried to get undefined SQLite field type=" + t);
			return SqliteFieldType.Undefined;
		}
	}
}
