namespace BrataRen.Framework.Services.SQLite
{
	using System.IO;
	using Mono.Data.Sqlite;
	using UnityEngine;

	/// <summary>
	/// Wrapper class for the Unity Mono Sqlite functions we have a copy of in the Plugins folder.
	/// </summary>
	public static class SqliteUtilities
	{
		public static string GetSqliteVersion()
		{
			return SqliteConnection.SQLiteVersion;
		}

		/// <summary>
		/// Builds a database connection string for a database file at a given path
		/// </summary>
		/// <param name="dbName">name of the database to connect to</param>
		/// <returns>the connection string</returns>
		public static string GetConnectionString(string dbName)
		{ 
			return "URI=file:" + SqliteUtilities.GetPathToDatabaseFile(dbName);
		}

		/// <summary>
		/// Returns the absolute pathname to the sqlite database file for the given db name
		/// </summary>
		public static string GetPathToDatabaseFile(string dbName)
		{
			return Application.persistentDataPath + Path.DirectorySeparatorChar + dbName + ".db";
		}

    	/// <summary>
    	/// Delete the database file and hope that nobody is still connected.
    	/// </summary>
		/// <param name="dbName">name of the database to delete</param>
    	public static void DeleteDatabaseFile(string dbName)
    	{
    		var fileName = GetPathToDatabaseFile(dbName);
    		if (File.Exists(fileName))
    		{
    			File.Delete(fileName);
    			Debug.LogWarning("[SQLITE] deleted database file: " + fileName);
    		}
    		else
    		{
    			Debug.Log("[SQLITE] database file does not exist: " + fileName);
    		}
    	}
	}
}
