namespace BrataRen.Framework.Services.SQLite
{
    using System.Collections.Generic;
    using UnityEngine;
	using System;

    /// <summary>
    /// Represents the schema for a Sqlite database file.  This can be used to create tables and validate data
    /// as it is committed and ready by this class.  A schema must be created at app startup using code, as
    /// this class is not serializable/prefab friendly at this time due to potential infinite recursion
    /// when a reference is added to a table.
    /// </summary>
    [Serializable]
    public class SqliteSchema
    {
        // keep the name of this database, since we need this to find the corresponding database file
        // without requiring the calling function to supply it for us later.  We don't want to introduce
        // additional complexity by requiring all external entry points into this component to include
        // the db file name with every operation, which would result in us having to recheck them in
        // every overload.  This allows us to keep a singleton in our main class, yet still support
        // multiple bindable Sqlite schemas that store data completely independently of each other.
        public string databaseName;

        // we keep an internal copy of every table in the schema so we can also validate data commits
        // and allow for other table level abstractions as needed
        public readonly List<SqliteTable> tables = new List<SqliteTable>();

        public SqliteSchema() { }

        public SqliteSchema(string dbName)
        {
            this.databaseName = dbName;
        }

        public SqliteSchema(string dbName, SqliteTable table)
        {
            this.databaseName = dbName;
            this.AddTable(table);
        }

        public SqliteSchema(SqliteSchema copySchema)
        {
            this.databaseName = copySchema.databaseName;
            foreach (SqliteTable table in copySchema.tables)
            {
                AddTable(new SqliteTable(table));
            }
        }

        /// <summary>
        /// Add a table to this schema.
        /// </summary>
        public void AddTable(SqliteTable table)
        {
            this.tables.Add(table);
        }

        /// <summary>
        /// Retrieve a table based on its name.  Returns null if the table cannot be found.
        /// </summary>
        /// <param name="tableName">name of the table to look up.</param>
        public SqliteTable GetTable(string tableName)
        {
            foreach(SqliteTable table in this.tables)
            {
                if (table.name == tableName)
                {
                    return table;
                }
            }
            return null;
        }

        /// <summary>
        /// Get a list of command strings that are used to create the table(s) in this schema.
        /// </summary>
        /// <returns>one create command per table</returns>
        public List<string> GetCreateCommands()
        {
            List<string> commands = new List<string>();
            foreach (SqliteTable table in this.tables)
            {
                commands.Add(table.GetCreateCommand());
            }
            return commands;
        }
    }
}
