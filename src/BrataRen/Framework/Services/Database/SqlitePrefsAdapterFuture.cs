/*
 * Adds a fixed adapter name and a way to describe a key's tracked state to the base SQLite
 * preferences store, which runs with no key prefix. It reads from the stats collector only, so the
 * details come from the last set or read made through this instance.
 */
using System.Collections.Generic;
using UnityEngine;
using BrataRen.Framework;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.SQLite;

namespace BrataRen.Framework.Services.Database
{
	public class SqlitePrefsAdapterFuture : SqlitePrefsAdapter, IDataStoreAdapterFuture
	{
		public SqlitePrefsAdapterFuture () : base ()
		{

		}

		#region IDataStoreAdapterFuture implementation

		public string Name { get { return "Sqlite"; } }

		public void FillPayloadForKey (object forKey, Dictionary<string, string> payload)
		{
			// The lookup uses the caller's unprefixed key object, so it has to equal the one used
			// when setting.
			DataCollection data = _dataStatsCollector.GetDataCollection (forKey);
			if (data == null) {
				// When nothing is tracked, only "data" is set, and other entries already in the
				// dictionary are left as they are.
				payload ["data"] = "N/A";
				return;
			}

			payload ["data"] = (data.value == null ? "NULL" : data.value.ToString ());
			payload ["data_type"] = (data.valueType == null ? "NULL" : data.valueType.ToString ());
			payload ["sqlite_field_name"] = data.sqliteFieldName;
			payload ["sqlite_field_type"] = data.sqliteFieldType.ToString();
			payload ["data_revision"] = data.revision.ToString ();
		}

		#endregion


	}
}
