/*
 * Stores typed preferences as rows of one SQLite table, one row per prefixed key, holding a type
 * code, one typed value column, a timestamp and a revision. Every setter funnels into SetValue and
 * every getter into GetValue, and both first check that the generic type matches the DataType
 * passed in. GetValue reads the stored type code, boxes the raw column value as that type and runs
 * a TypeConverter when the caller asked for a different type. An in-memory DataStatsCollector
 * mirrors each value set or read per key and logs a critical message when a later read disagrees
 * with it. MigrateFrom copies every key of another adapter through the object indexers.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using System.ComponentModel;
using BrataRen.Framework;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.SQLite;

namespace BrataRen.Framework.Services.Database
{
	/// <summary>
	/// Sqlite prefs adapter.
	/// 
	/// This is the format we use to store Data into Sqlite database.
	/// 
	/// key <string> | type: <int->DataType> | stringValue <string>, intValue <int>, boolValue <boolean>, floatValue <float> | updatedAt <int> | revision <int> 
	/// 
	/// * updatedAt is the utc timestamp of the last update of a record.
	/// * DataType list : Int, Float, String, Bool, Long 
	/// </summary>
	public class SqlitePrefsAdapter : IDataStoreAdapter, IDataStoreAdapterMigration {
		const string DB_NAME = "_PlayerPrefs";
		const string TABLE_NAME = "KeyValuePair";

		const string KEY_FLOAT_KEYS = "database_float_Keys";
		const string KEY_INT_KEYS = "database_int_Keys";
		const string KEY_STRING_KEYS = "database_string_Keys";
		const string KEY_BOOL_KEYS = "database_bool_Keys";
		const string KEY_LONG_KEYS = "database_long_Keys";

		/// <summary>
		/// Migration marker key for database.
		/// This value will be set to true when a migration is completed.
		/// </summary>
		const string MIGRATION_COMPLETED_KEY = "_migration_completed";

		/// <summary>
		/// Written into the revision column of every row and copied into each stats record, and
		/// nothing in this class changes it.
		/// </summary>
		int REVISION = 1;

		/// <summary>
		/// Prepended to every key by GetKey, so adapters with different prefixes share the one
		/// table while GetKeys keeps them apart.
		/// </summary>
		string _prefix;
		string[] _keys = null;
		SqliteDatabase	_sqliteDatabase;

		readonly Dictionary<Type, String> KEYSTORAGE_KEYS = new Dictionary<Type, string> {
			{typeof(float), KEY_FLOAT_KEYS},
			{typeof(int), KEY_INT_KEYS},
			{typeof(string), KEY_STRING_KEYS},
			{typeof(bool), KEY_BOOL_KEYS},
			{typeof(long), KEY_LONG_KEYS},
		};

		private EventBroadcaster<object> _broadcaster = new EventBroadcaster<object>();
		private LogWriter _logger = GGLogger.GetLogWriter(typeof(SqlitePrefsAdapter));

		/// <summary>
		/// _dataStatsCollector must be assigned before any get or set, because SetValue and
		/// GetValue call it unconditionally.
		/// </summary>
		public SqlitePrefsAdapter (string prefix="") {
			_prefix = prefix;
			InitDatabase ();
			_dataStatsCollector = new DataStatsCollector(this);
		}

		void InitDatabase ()
		{
			// Only one of the four value columns is filled per row (see SetValue), so they are
			// added with the flag true while type, updatedAt and revision, which every write
			// fills, are added with false.
			SqliteTable table = new SqliteTable (TABLE_NAME, "key", SqliteFieldType.String);
			table.AddField ("type", SqliteFieldType.Int, false);
			table.AddField ("stringValue", SqliteFieldType.String, true);
			table.AddField ("intValue", SqliteFieldType.Int, true);
			table.AddField ("boolValue", SqliteFieldType.Int, true);
			table.AddField ("floatValue", SqliteFieldType.Float, true);
			table.AddField ("updatedAt", SqliteFieldType.Int, false);
			table.AddField ("revision", SqliteFieldType.Int, false);

			_sqliteDatabase = new SqliteDatabase (new SqliteSchema (DB_NAME, table));
		}

		string GetKey (object key)
		{
			// ToString makes the key type irrelevant: with prefix "p_", both 5 and "5" map to the
			// row "p_5".
			return _prefix + key.ToString ();
		}

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="valueToSet">Value to set.</param>
		/// <param name="flush">If set to true, the prefs value should be flushed after set</param>
		void SetValue<T> (object key, T valueToSet, bool flush, DataType dataType) {
			// Throws ArgumentException before anything is written when T and dataType disagree.
			CheckForCorrectDataType<T> (dataType);

			// Whole seconds since the Unix epoch: 90 seconds past 1970-01-01 is 900,000,000 ticks,
			// divided by TicksPerSecond gives 90.
			long epochTimestamp = (System.DateTime.UtcNow.Ticks - new System.DateTime (1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;
			// Int and Long share the intValue column, so only the type column tells them apart on
			// read.
			_sqliteDatabase.ReplaceRowInTable (TABLE_NAME,
				new List<SqliteField> () {
					new SqliteField ("key", SqliteFieldType.String, GetKey (key)),
					new SqliteField ("type", SqliteFieldType.Int, (int)dataType),
					new SqliteField (GetFieldName(dataType), ConvertDataTypeToSqliteFieldType (dataType), valueToSet),
					new SqliteField ("updatedAt", SqliteFieldType.Int, (int)epochTimestamp),
					new SqliteField ("revision", SqliteFieldType.Int, REVISION)
				}
			);

			// The collector records the value only after the database write has returned.
			_dataStatsCollector.SetValue (key, valueToSet, dataType);
		}

		public void SetFloat (object key, float valueToSet, bool flush = false) {
			SetValue (key, valueToSet, flush, DataType.Float);
		}

		public void SetLong (object key, long valueToSet, bool flush = false) {
			SetValue (key, valueToSet, flush, DataType.Long);
		}

		public void SetInt (object key, int valueToSet, bool flush = false) {
			SetValue (key, valueToSet, flush, DataType.Int);
		}

		public void SetString (object key, string valueToSet, bool flush = false) {
			SetValue (key, valueToSet, flush, DataType.String);
		}

		public void SetBool (object key, bool valueToSet, bool flush = false) {
			SetValue (key, valueToSet, flush, DataType.Bool);
		}

		public void Remove (object key) {
			// Only the table row is deleted, and any entry the stats collector holds for the key
			// stays.
			_sqliteDatabase.DeleteRowInTable (TABLE_NAME, new SqliteField ("key", SqliteFieldType.String, GetKey (key)));	
		}

		/// <summary>
		/// Deletes all values from the database.
		/// </summary>
		public void DeleteAll () {
			// The statement has no WHERE clause, so rows written under every prefix are removed,
			// not only this adapter's.
			_sqliteDatabase.Query ("DELETE FROM " + TABLE_NAME);
		}

		public object[] GetKeys () {
			SqliteQueryResult queryResult = _sqliteDatabase.Query  (
				new SqliteQueryBuilder ().Select (TABLE_NAME, null).Fields("key")
			);

			List<object> keys = new List<object> ();
			if (queryResult.rows.Count > 0) {
				for (int i = 0; i < queryResult.rows.Count; i++) {
					// The query selects only the "key" column, so the first field of each row is
					// the key.
					KeyValuePair<SqliteField, object> field = queryResult.rows [i].fields.First ();
					string keyName = (string)field.Value;
					if (!string.IsNullOrEmpty (_prefix)) {
						// keys of other prefixes (or none) in the shared table are not this adapter's
						if (!keyName.StartsWith (_prefix)) {
							continue;
						}
						// With prefix "p_", a stored "p_score" is returned as "score", so the
						// result can be passed straight back to the getters and setters.
						keyName = keyName.Substring (_prefix.Length);
					}
					_logger.Debug ("Getting Key Name: " + keyName);
					keys.Add (keyName);
				}
			}

			return keys.ToArray ();
		}

		/// <summary>
		/// Every setter writes to the database immediately, and this class holds no pending writes
		/// to persist.
		/// </summary>
		public void PersistData () {
			// do nothing
		}

		public bool HasKey (object key) {
			SqliteQueryResult result = _sqliteDatabase.Query (
				new SqliteQueryBuilder ().Select (TABLE_NAME, null).Fields ("key")
					.Where ().Expr ("key").Equals (GetKey (key)).End ()
			);

			// Any matching row, whatever its type or value, counts as present.
			return result.rows.Count > 0 ? true : false;
		}	

		/// <summary>
		/// Returns def when no row exists; otherwise the row's own type code decides which column
		/// is read. Example: a row of type String holding "42" read with GetInt takes the converter
		/// branch, and Int32Converter turns it into 42.
		/// </summary>
		T GetValue<T> (object key, T def, DataType dataType) {
			CheckForCorrectDataType<T> (dataType);

			SqliteQueryResult result = _sqliteDatabase.Query  (
				new SqliteQueryBuilder ().Select (TABLE_NAME, null)
					.Where ().Expr ("key").Equals (GetKey (key)).End ()
			);

			object rawValue = null;
			object value = null;
			Type currentType = null;
			string sqlFieldName = null;
			// Stays Int only when no row is found, and is then passed to the collector unused.
			DataType valueType = DataType.Int;
			
			T finalValue = def;
			if (result.rows.Count > 0) {
				SqliteQueryResultRow row = result.rows [0];
				// Going through ToString and int.Parse reads the type code whatever boxed integer
				// type the query returns.
				valueType = (DataType)int.Parse (GetSqliteFieldValue (row, "type").ToString ());
				sqlFieldName = GetFieldName (valueType);
				rawValue = GetSqliteFieldValue (row, sqlFieldName);

				value = GetSqliteBoxedValue (rawValue, valueType);

				// DataType.Object (the indexer) skips conversion and returns the value boxed as
				// its stored type.
				if (dataType != DataType.Object && valueType != dataType) {
					currentType = GetFieldType (valueType);
					TypeConverter converter = TypeDescriptor.GetConverter (typeof(T));

					if (!converter.CanConvertFrom (currentType)) {
						_logger.Critical ("Prefs key '" + key.ToString () + "' cannot be converted to " + typeof(T) + " from " + currentType + ".");
					} else {
						try {
							// A failing conversion, e.g. "abc" to int, is caught and logged, and
							// def is returned.
							finalValue = (T)converter.ConvertFrom (value);
						} catch (Exception e) {
							_logger.Critical ("Converter failed.");
							UnityEngine.Debug.LogException (e);
						}
					}
				} else {
					// The unboxing cast holds because T matches dataType, which here equals the
					// stored type that GetSqliteBoxedValue produced.
					finalValue = (T)value;
				}
			}

			// Called for misses too; the collector ignores keys it was never given through
			// SetValue.
			_dataStatsCollector.GetValue (key, def, dataType, finalValue, rawValue, value, currentType, valueType, sqlFieldName);

			return finalValue;
		}
			
		/// <summary>
		/// Turns a raw column value into the C# type of dataType: Bool maps 0 to false and any
		/// other number to true, Long is a direct unboxing cast so the raw value has to be a boxed
		/// long, and String or Object pass through unchanged.
		/// </summary>
		object GetSqliteBoxedValue (object value, DataType dataType) {
			object result;

			switch (dataType) {

			case DataType.Int:
				result = Convert.ToInt32 (value);
				break;

			case DataType.Long:
				result = (long)value;
				break;

			case DataType.Float:
				// SQLite gives a REAL back as a double
				result = Convert.ToSingle (value);
				break;

			case DataType.Bool:
				result = Convert.ToInt32 (value) == 0 ? false : true;
				break;

			default:
				result = value;
				break;
			}

			return result;
		}

		/// <summary>
		/// A linear search by column name that returns null when the row lacks the column.
		/// </summary>
		object GetSqliteFieldValue (SqliteQueryResultRow row, string fieldName) {
			foreach (KeyValuePair<SqliteField, object> kvp in row.fields) {
				if (kvp.Key.name == fieldName) {
					return row.fields [kvp.Key];
				}
			}

			return null;
		}

		public float GetFloat (object key, float def) {
			return GetValue <float> (key, def, DataType.Float);
		}

		public long GetLong (object key, long def) {
			return GetValue<long> (key, def, DataType.Long);
		}

		public int GetInt (object key, int def) {
			return GetValue<int> (key, def, DataType.Int);
		}

		public string GetString (object key, string def) {
			return GetValue<string> (key, def, DataType.String);
		}

		public bool GetBool (object key, bool def) {
			return GetValue<bool> (key, def, DataType.Bool);
		}

		public void MigrateFrom (IDataStoreAdapter dataStoreAdapter, bool force = false) {
			// The marker is read from and later written to the source adapter, not this one; force
			// ignores it.
			if (dataStoreAdapter.HasKey (MIGRATION_COMPLETED_KEY) && !force) {
				_logger.Warning ("This adapter already migrated.");
				return;
			}

			object[] keys = dataStoreAdapter.GetKeys ();
			// An empty source returns without setting the marker, so a later call tries again.
			if (keys.Length == 0) {
				_logger.Warning ("There is no data to migrate from: " + dataStoreAdapter.ToString ());
				return;
			}

			_logger.Debug ("Starting migration process: " + dataStoreAdapter.ToString ());
			foreach (object key in keys) {
				// Reads through the source's object indexer with a null default, and the setter
				// indexer here then picks the typed setter from the value's runtime type.
				this[key] = dataStoreAdapter[key, null];  
			}

			// mark as complete
			_logger.Debug ("Marking adapter as migrated.");
			// Set only after every key is copied, so a run that stops part way repeats on the next
			// call.
			dataStoreAdapter.SetBool (MIGRATION_COMPLETED_KEY, true);
			dataStoreAdapter.PersistData ();
		}

		public object this [object key, object defaultValue] {
			get {
				// Example: a row of type Bool with boolValue 1 comes back as a boxed true.
				return GetValue<object> (key, defaultValue, DataType.Object);
			}
		}

		public object this [object key] {
			set {
				// Checked in this order, so a boxed int goes to SetInt and only a boxed long to
				// SetLong.
				if (value is int) {
					SetInt (key, (int)value);
				} else if (value is float) {
					SetFloat (key, (float)value);
				} else if (value is bool) {
					SetBool (key, (bool)value);
				} else if (value is long) {
					SetLong (key, (long)value);
				} else {
					// Null is stored as a null string, and any other type, such as a double, fails
					// the string cast with InvalidCastException.
					SetString (key, (string)value); //set string by default
				}
			}
		}

		public EventBroadcaster<object> Broadcaster { get { return _broadcaster; } }

		/// <summary>
		/// Converts the given DataType to a valid SqliteFieldType.
		/// </summary>
		/// <returns>The DataType to SqliteFieldType.</returns>
		/// <param name="dataType">DataType.</param>
		SqliteFieldType ConvertDataTypeToSqliteFieldType (DataType dataType) {
			// Bool and Long are stored in integer columns, and Object or an unknown type falls
			// back to String after a debug log.
			switch (dataType) {

			case DataType.Int:
			case DataType.Bool:
			case DataType.Long:
				return SqliteFieldType.Int;

			case DataType.Float:
				return SqliteFieldType.Float;

			case DataType.String:
				return SqliteFieldType.String;

			default:
				_logger.Debug ("DataType is not known for SqlFieldType: " + dataType.ToString ());
				return SqliteFieldType.String;
			}

		}

		string GetFieldName (DataType dataType) {
			switch (dataType) {
			case DataType.Int:
			case DataType.Long:
				return "intValue";
			case DataType.Bool:
				return "boolValue";
			case DataType.Float:
				return "floatValue";
			case DataType.String:
				return "stringValue";

			default:
				_logger.Warning ("DataType is not known for field name: " + dataType.ToString ());
				return "stringValue";
			}
		}

		/// <summary>
		/// Gets the type of the field.
		/// </summary>
		/// <returns>The field type.</returns>
		/// <param name="dataType">DataType.</param>
		Type GetFieldType (DataType dataType) {
			// Used only to tell the TypeConverter which type the stored value has.
			switch (dataType) {
			
			case DataType.Int:
				return typeof(int);

			case DataType.Long:
				return typeof(long);

			case DataType.Bool:
				return typeof(bool);

			case DataType.Float:
				return typeof(float);

			case DataType.String:
				return typeof(string);

			default:
				_logger.Warning ("DataType is not known for field type: " + dataType.ToString ());
				return typeof(string);
			}
		}

		/// <summary>
		/// Example: GetValue&lt;int&gt; with DataType.Long throws, while DataType.Object demands T
		/// to be object.
		/// </summary>
		void CheckForCorrectDataType<T> (DataType dataType) {
			bool typed = false;
			
			switch (dataType) {

			case DataType.Int:
				typed = typeof(T) == typeof(int);
				break;
			case DataType.Long:
				typed = typeof(T) == typeof(long);
				break;
			case DataType.Float:
				typed = typeof(T) == typeof(float);
				break;
			case DataType.Bool:
				typed = typeof(T) == typeof(bool);
				break;
			case DataType.String:
				typed = typeof(T) == typeof(string);
				break;
			case DataType.Object:
				typed = typeof(T) == typeof(object);
				break;
			}
			
			if (!typed) {
				throw new ArgumentException ("Invalid T generic type for DataType: " + dataType);
			}
		}

		/// <summary>
		/// The numeric values are what the type column stores (Int 0, Float 1, String 2, Bool 3,
		/// Long 4), so reordering them changes the meaning of existing rows.
		/// </summary>
		protected enum DataType {
			Int,
			Float,
			String,
			Bool,
			Long,
			Object
		}

		protected readonly DataStatsCollector _dataStatsCollector;

		/// <summary>
		/// One snapshot per key of the value last set or read, what it was boxed to and which
		/// column holds it.
		/// </summary>
		protected class DataCollection
		{
			public DataCollection ()
			{
			}

			public object key;
			public object value;
			public System.Type valueType;
			public SqlitePrefsAdapter.DataType dataType;
			public string sqliteFieldName;
			public SqliteFieldType sqliteFieldType;
			public object filteredValue;
			public System.Type filteredValueType;
			public int revision;

			public void Dump (SqlitePrefsAdapter adapter)
			{
			}
		}

		/// <summary>
		/// Keeps its records in memory only, keyed by the caller's unprefixed key object, so int 5
		/// and string "5" are separate entries even though they share one table row.
		/// </summary>
		protected class DataStatsCollector
		{
			public DataStatsCollector (SqlitePrefsAdapter adapter)
			{
				_adapter = adapter;
			}

			private SqlitePrefsAdapter _adapter;
			private Dictionary<object, DataCollection> _storage = new Dictionary<object, DataCollection> ();

			/// <summary>
			/// forGetRequest only suppresses the debug messages, and the record is filled the same
			/// way either way.
			/// </summary>
			public void SetValue<T> (object key, T valueToSet, SqlitePrefsAdapter.DataType dataType, bool forGetRequest=false)
			{
				DataCollection dataCollection;
				if (!_storage.ContainsKey (key)) {
					dataCollection = new DataCollection ();
					_storage[key] = dataCollection;

					if (!forGetRequest) {
						Debug ("Setting value for Key (FIRST TIME): " + key);
					}
				} else {
					dataCollection = _storage[key];

					if (!forGetRequest) {
						Debug ("Setting value for Key: " + key);
					}
				}

				// The filtered value is the set value after the same boxing a read applies, so a
				// later read can be compared with it.
				object sqliteValue = _adapter.GetSqliteBoxedValue (valueToSet, dataType);
				dataCollection.key = key;
				dataCollection.value = valueToSet;
				dataCollection.valueType = typeof(T);
				dataCollection.dataType = dataType;
				dataCollection.sqliteFieldName = _adapter.GetFieldName (dataType);
				dataCollection.sqliteFieldType = _adapter.ConvertDataTypeToSqliteFieldType (dataType);
				dataCollection.filteredValue = sqliteValue;
				dataCollection.filteredValueType = sqliteValue != null ? sqliteValue.GetType () : null;
				dataCollection.revision = _adapter.REVISION;

				dataCollection.Dump (_adapter);
			}

			public DataCollection GetDataCollection (object key)
			{
				if (!_storage.ContainsKey (key)) {
					return null;
				}

				return _storage[key];
			}

			public void GetValue<T> (object key, T defaultValue, SqlitePrefsAdapter.DataType dataType, 
			                         T finalValue, object rawValue, object value, System.Type currentType, SqlitePrefsAdapter.DataType valueType, string sqlFieldName)
			{
				if (!_storage.ContainsKey (key)) {
					return;
				}

				DataCollection dataCollection = _storage[key];
				// A read with a different requested type than the last set is logged as critical,
				// after the record takes on what the database returned.
				if (dataType != DataType.Object && dataCollection.dataType != dataType) {
					UpdateCollection (dataCollection, rawValue, value, currentType, valueType, sqlFieldName);
					Error ("Value Data Type is not matching with the database value for Key: " + key + " Requested DataType: " + dataType);
					dataCollection.Dump (_adapter);
					return;
				}

				// Values are compared only when their type implements IComparable: e.g. after
				// SetInt(k, 5), a read that returns 7 gives a nonzero CompareTo and is logged.
				if (dataCollection.filteredValueType != null && dataCollection.filteredValueType.GetInterfaces().Contains(typeof(IComparable))) {
					IComparable dataBaseValue = (IComparable)dataCollection.filteredValue;
					IComparable inGameValue = (IComparable)finalValue;

					if (dataBaseValue.CompareTo(inGameValue) != 0) {
						UpdateCollection (dataCollection, rawValue, value, currentType, valueType, sqlFieldName);
						Error ("Value is not matching with the database value for Key: " + key + " FinalValue: " + finalValue + " FinalValueType: " + (finalValue == null ? "NULL" : finalValue.GetType().ToString()) + " -> CompareValue: " + dataBaseValue);
						dataCollection.Dump (_adapter);
						return;
					}
				}
				
				// A matching read still refreshes the record with the database's view of the
				// value.
				UpdateCollection (dataCollection, rawValue, value, currentType, valueType, sqlFieldName);
			}

			/// <summary>
			/// value takes the raw column value and filteredValue the boxed one, while
			/// sqliteFieldType and revision keep what the last SetValue stored.
			/// </summary>
			private void UpdateCollection (DataCollection dataCollection, object rawValue, object value, System.Type currentType, SqlitePrefsAdapter.DataType valueType, string sqlFieldName)
			{
				dataCollection.filteredValue = value;
				dataCollection.filteredValueType = value == null ? null : value.GetType();
				dataCollection.value = rawValue;
				dataCollection.valueType = rawValue == null ? null : rawValue.GetType();
				dataCollection.dataType = valueType;
				dataCollection.sqliteFieldName = sqlFieldName;
			}

			void Debug (string message)
			{
				_adapter._logger.Debug ("[DataStatsCollector]: " + message);
			}

			void Error (string message)
			{
				_adapter._logger.Critical ("[DataStatsCollector]: " + message);
			}
		}
	}
}
