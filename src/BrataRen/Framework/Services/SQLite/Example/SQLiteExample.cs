/*
 * Lets the SQLite service be tried from the Unity Inspector. Awake builds a database wrapper from
 * _databaseName and one table definition. Each frame, Update copies the connection state into a
 * field and checks boolean fields used as buttons, running the matching action once. The actions
 * turn the editable UpdateRow and UpdateField data into SqliteField lists and ask the database to
 * open or close its connection, replace rows, delete a row or run a query, logging the outcome.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.SQLite.Example {

    /// <summary>
    /// Inspector-editable value: only the member selected by fieldType is read, and the other two
    /// are ignored.
    /// </summary>
    [System.Serializable]
    public struct UpdateField {

        public string fieldName;
        public SqliteFieldType fieldType;
        public string stringValue;
        public int intValue;
        public float floatValue;

        /// <summary>
        /// Boxes the selected value. An unhandled fieldType logs an error and returns null, which
        /// callers pass on as the field's value.
        /// </summary>
        public object GetValue() {
            switch (fieldType) {
                case SqliteFieldType.String: {
                    return stringValue;
                } case SqliteFieldType.Int: {
                    return intValue;
                } case SqliteFieldType.Float: {
                    return floatValue;
                } default: {
                    Debug.LogErrorFormat("[SQLITE] field {0} has unhandled field type: {1}", fieldName, fieldType);
                    return null;
                }
            }
        }
    }

    public class SQLiteExample : MonoBehaviour {

        /// <summary>
        /// Read only in Awake, so toggling it at runtime has no effect.
        /// </summary>
        public bool _deleteDatabaseOnAwake;

        [Header("Database Schema")]
        public string _databaseName;
        public SqliteTable _tableDefinition;

        [Header("Update Rows")]
        public List<UpdateRow> _rowData;
        public bool _prepareNewRow;
        public bool _doInsertRows;

        [Header("Delete Row")]
        public string _deleteFromTable;
        public UpdateField _deleteIndex;
        public bool _deleteRow;

        [Header("Query Database")]
        public SqliteQuery _query;
        public bool _doQuery;

        [Header("Database Connection")]
        public bool _doOpenConnection;
        public bool _doCloseConnection;
        /// <summary>
        /// Overwritten on every Update, so Inspector edits to it do not stick.
        /// </summary>
        public System.Data.ConnectionState _connectionState;

        private SqliteDatabase _database;

        private void Awake() {

            Debug.Log("SQLite version: " + SqliteUtilities.GetSqliteVersion());
            
            // The file is removed before the schema and database wrapper are built from the same
            // name.
            if ( _deleteDatabaseOnAwake ) {
                SqliteUtilities.DeleteDatabaseFile(_databaseName);
            }
            
            var schema = new SqliteSchema(_databaseName, _tableDefinition);
            _database = new SqliteDatabase(schema);
        }

        /// <summary>
        /// The flag fields act as one-shot buttons, each cleared before its action runs. They are
        /// handled in a fixed order (open, close, prepare, insert, delete, query), so setting open
        /// and close in the same frame opens and then closes.
        /// </summary>
        private void Update() {

            _connectionState = _database.GetConnectionState();
            
            if ( _doOpenConnection ) {
                _doOpenConnection = false;
                DoOpenConnection();
            }
            
            if ( _doCloseConnection ) {
                _doCloseConnection = false;
                DoCloseConnection();
            }

            if ( _prepareNewRow ) {
                _prepareNewRow = false;
                DoPrepareNewRow();
            }

            // The bulk insert flag takes precedence. Only when it is off are per-row flags served,
            // and then only the first flagged row per frame; the rest wait for later frames.
            if ( _doInsertRows ) {
                _doInsertRows = false;
                DoUpdateRows();
            } else {

                for (int i=0; i<_rowData.Count; i++) {

                    UpdateRow row = _rowData[i];

                    if ( row.doInsertRow ) {
                        row.doInsertRow = false;
                        // The cleared flag is stored back into the list before the insert, so the
                        // request is not repeated next frame.
                        _rowData[i] = row;
                        DoUpdateRow(row);
                        break;
                    }

                }
                    
            }

            if ( _deleteRow ) {
                _deleteRow = false;
                DoDeleteRow();
            }

            if ( _doQuery ) {
                _doQuery = false;
                DoQuery();
            }
        }

        private void DoOpenConnection() {
            _database.OpenConnection();
            Debug.Log("Opened the database connection.");
        }

        private void DoCloseConnection() {
            if ( _database.TryCloseConnection() ) {
                Debug.Log("Closed the database connection.");
            } else {
                Debug.LogWarning("Failed to close the database connection!");
            }
        }

        /// <summary>
        /// The new row gets one UpdateField per column of the table definition, named after that
        /// column. Its type and values stay at their defaults until edited in the Inspector.
        /// </summary>
        private void DoPrepareNewRow() {
            var row = new UpdateRow();
            row.fields = new List<UpdateField>();

            foreach (SqliteField field in _tableDefinition.fields) {
                row.fields.Add(
                    new UpdateField() {
                        fieldName = field.name
                    }
                );
            }

            _rowData.Add(row);
        }

        private void DoUpdateRows() {
            var data = new List<List<SqliteField>>();

            // Every listed row goes into a single ReplaceRowsInTable call, with its fields in the
            // order they appear in the row.
            foreach (UpdateRow row in _rowData) {

                var rowData = new List<SqliteField>();

                foreach (UpdateField field in row.fields) {
                    rowData.Add(new SqliteField(field.fieldName, field.fieldType, field.GetValue()));
                }

                data.Add(rowData);
            }

            _database.ReplaceRowsInTable(_tableDefinition.name, data);
        }

        private void DoUpdateRow(UpdateRow row) {

            var fields = new List<SqliteField>();

            foreach ( UpdateField field in row.fields ) {
                fields.Add(
                    new SqliteField(field.fieldName, field.fieldType, field.GetValue())
                );
            }

            _database.ReplaceRowInTable(_tableDefinition.name, fields);
        }

        private void DoDeleteRow() {
            // Uses _deleteFromTable rather than the defined table's name, together with the single
            // field built from _deleteIndex.
            _database.DeleteRowInTable(
                _deleteFromTable,
                new SqliteField(
                    _deleteIndex.fieldName,
                    _deleteIndex.fieldType,
                    _deleteIndex.GetValue()
                )
            );
        }

        private void DoQuery() {
            SqliteQueryResult result = _database.QueryTable(_query);
            // A null result is reported as a failed query. Otherwise each field of each row is
            // logged with its row index, name, type and value.
            if (result != null) {
                Debug.LogFormat("Query result: found {0} rows", result.rows.Count);
                for (int i=0; i<result.rows.Count; i++) {
                    SqliteQueryResultRow row = result.rows[i];
                    foreach (var kvp in row.fields) {
                        Debug.LogFormat(" [{0}] name={1}, type={2}, value={3}",
                                i,
                                kvp.Key.name,
                                kvp.Key.type,
                                kvp.Value);
                    }
                }
            } else {
                Debug.LogError("Query failed!");
            }
        }

    }
}
