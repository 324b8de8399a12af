// Stand-in for Mono.Data.Sqlite, the SQLite provider the engine ships with: a thin shim that hands
// every call the game makes on to the Microsoft.Data.Sqlite package. It minds where the two differ:
// Mono's "URI=file:<path>" connection string, parameters whose value is null (bound as NULL),
// the static SQLiteVersion, and no connection pooling (Close releases the database file).
using System;
using System.Data;
using Microsoft.Data.Sqlite;
using M = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// Only IDisposable here; Mono's SqliteConnection is a DbConnection, so code typed against
    /// DbConnection or IDbConnection won't take this one.
    /// </summary>
    public class SqliteConnection : IDisposable
    {
        readonly M.SqliteConnection inner;

        public SqliteConnection(string connectionString)
        {
            inner = new M.SqliteConnection(ToMicrosoftConnectionString(connectionString));
        }

        public static string SQLiteVersion
        {
            get { using (var connection = new M.SqliteConnection()) return connection.ServerVersion; }
        }

        public ConnectionState State { get { return inner.State; } }
        public void Open() { inner.Open(); }
        public void Close() { inner.Close(); }
        public void Dispose() { inner.Dispose(); }
        public SqliteCommand CreateCommand() { return new SqliteCommand(inner.CreateCommand()); }
        public SqliteTransaction BeginTransaction() { return new SqliteTransaction(inner.BeginTransaction()); }

        // "URI=file:/path/x.db;Version=3" -> "Data Source=/path/x.db;Pooling=False"
        static string ToMicrosoftConnectionString(string connectionString)
        {
            var builder = new SqliteConnectionStringBuilder();
            // Microsoft's builder throws ArgumentException on a keyword it doesn't know, so a key
            // Mono accepts but Microsoft.Data.Sqlite lacks fails here instead of being taken.
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string key = part.Substring(0, eq).Trim().ToLowerInvariant();
                string value = part.Substring(eq + 1).Trim();
                if (key == "uri")
                    builder.DataSource = value.StartsWith("file:") ? value.Substring("file:".Length) : value;
                else if (key == "version")
                    continue; // Mono's file format version, always 3
                else
                    builder[key] = value;
            }
            builder.Pooling = false;
            return builder.ToString();
        }
    }

    public class SqliteCommand : IDisposable
    {
        readonly M.SqliteCommand inner;
        readonly SqliteParameterCollection parameters;

        internal SqliteCommand(M.SqliteCommand inner)
        {
            this.inner = inner;
            parameters = new SqliteParameterCollection(inner.Parameters);
        }

        public CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public string CommandText { get { return inner.CommandText; } set { inner.CommandText = value; } }
        public SqliteParameterCollection Parameters { get { return parameters; } }
        public SqliteDataReader ExecuteReader() { return new SqliteDataReader(inner.ExecuteReader()); }
        public int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }
        public void Dispose() { inner.Dispose(); }
    }

    /// <summary>
    /// Only AddWithValue exists here; Mono's collection is a full DbParameterCollection with Add,
    /// Clear and indexers.
    /// </summary>
    public class SqliteParameterCollection
    {
        readonly M.SqliteParameterCollection inner;

        internal SqliteParameterCollection(M.SqliteParameterCollection inner) { this.inner = inner; }

        // Mono binds a null value as NULL; Microsoft.Data.Sqlite wants DBNull.Value for that.
        public void AddWithValue(string parameterName, object value)
        {
            inner.AddWithValue(parameterName, value ?? DBNull.Value);
        }
    }

    public class SqliteDataReader : IDisposable
    {
        readonly M.SqliteDataReader inner;

        internal SqliteDataReader(M.SqliteDataReader inner) { this.inner = inner; }

        public int FieldCount { get { return inner.FieldCount; } }
        public bool Read() { return inner.Read(); }
        public string GetName(int i) { return inner.GetName(i); }
        public string GetDataTypeName(int i) { return inner.GetDataTypeName(i); }
        public object GetValue(int i) { return inner.GetValue(i); }
        public void Dispose() { inner.Dispose(); }
    }

    public class SqliteTransaction : IDisposable
    {
        readonly M.SqliteTransaction inner;

        internal SqliteTransaction(M.SqliteTransaction inner) { this.inner = inner; }

        public void Commit() { inner.Commit(); }
        public void Rollback() { inner.Rollback(); }
        public void Dispose() { inner.Dispose(); }
    }
}
