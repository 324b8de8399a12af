/*
 * Demonstrates the fluent SqliteQueryBuilder against an example database. Each public method
 * builds one SELECT and passes it to ExecResult, covering plain selects, aliases, ordering,
 * limits, joins, aggregates, grouping, subqueries and unions. ExecResult logs the generated SQL
 * followed by the rows as a padded text table. The constructor makes sure a copy of the bundled
 * example database exists in Application.persistentDataPath as Example.db, then opens it through a
 * schema named Example.
 */
using System.Text;
using System.IO;
using UnityEngine;

namespace BrataRen.Framework.Services.SQLite.Example {

    public class SqliteQueryExample {

        private SqliteDatabase _database;

        public SqliteQueryExample() {
            // Initialize the database instance.
            //
            // Copy the example database to the persistent data path,
            // if it doesn't already exist.
            //
            string destination = Application.persistentDataPath + Path.DirectorySeparatorChar + "Example" + ".db";
            // The copy is made only when Example.db is absent, so an existing copy is kept across
            // runs. The source path is relative, so it resolves against the process working
            // directory, which is the project folder in the Unity editor.
            if (!File.Exists(destination)) {
                string file = "Assets/Vendor/brataren/sqlite-unity/Example/Example.sqlite";
                File.Copy(file, destination);
            }
            SqliteSchema schema = new SqliteSchema( "Example" );
            _database = new SqliteDatabase( schema );
        }

        /// <summary>
        /// Runs every example in order. A query that throws inside the database call is logged, and
        /// the next example still runs.
        /// </summary>
        public void RunAll() {
            SimpleSelect();
            SimpleSelectWithFields();
            SimpleSelectWithFieldsOrderBy();
            SelectWithFieldsAndAlias();
            SelectWithFieldsAndAliasAndOrderByEmail();
            SelectWithFieldsAndAliasAndOrderByEmailAndLimit();
            SelectJoinAndLimit();
            SelectJoinAndLimitAndOrderByRandom();
            SelectCount();
            SelectLastUserId();
            SelectGroupAndHaving();
            SelectInSubQuery();
            SelectUnion();
        }

        public void SimpleSelect()
        {
            // No field list is given here; ExecResult prints the builder's generated SQL first,
            // which shows what this default produces.
            ExecResult(
                new SqliteQueryBuilder().Select("user")
            );
        }

        public void SimpleSelectWithFields()
        {
            ExecResult(
                new SqliteQueryBuilder().Select("user")
                .Fields("id", "email")
            );
        }
        public void SimpleSelectWithFieldsOrderBy()
        {
            ExecResult(
                new SqliteQueryBuilder().Select("user")
                .Fields("id", "email")
                .OrderBy("email", OrderType.ASC)
            );
        }

        public void SelectWithFieldsAndAlias()
        {
            // Fields() with no arguments starts a field list that End() closes, and Batch adds id
            // and email both under the alias u.
            ExecResult(
                new SqliteQueryBuilder().Select("user", "u")
                .Fields()
                .Batch("u", "id", "email")
                .End()
            );
        }

        public void SelectWithFieldsAndAliasAndOrderByEmail()
        {
            ExecResult(
                new SqliteQueryBuilder().Select("user", "u")
                .Fields()
                .Batch("u", "id", "email")
                .End()
                .OrderBy()
                .Asc("u", "email")
                .Desc("u", "id")
                .End()
             );
        }

        public void SelectWithFieldsAndAliasAndOrderByEmailAndLimit()
        {
            ExecResult(
                new SqliteQueryBuilder().Select("user", "u")
                .Fields()
                .Batch("u", "id", "email")
                .End()
                .OrderBy()
                .Asc("u", "email")
                .Desc("u", "id")
                .End()
                .Limit(5, 5)
             );
        }

        public void SelectJoinAndLimit()
        {
            // The user table is joined twice, under aliases u and ru, so one result row carries
            // both the referenced user's email and the referer's email. Each join's Expr and
            // Equals pair gives its join condition.
            ExecResult(
                new SqliteQueryBuilder().Select("referer", "r")
                .Fields()
                .Field("ru", "email", "referer")
                .Field("u", "email", "referenced")
                .Expr().IfNull("r", "inserted_at").SetExpr("N/A", "dateline").End()
                .End()
                .LeftJoin("user", "u").Expr("r", "user_id").Equals("u", "id").End()
                .LeftJoin("user", "ru").Expr("r", "referer_id").Equals("ru", "id").End()
                .Limit(5, 5)
             );
        }

        public void SelectJoinAndLimitAndOrderByRandom()
        {
            // Same query as SelectJoinAndLimit, with random ordering added before the limit.
            ExecResult(
                new SqliteQueryBuilder().Select("referer", "r")
                .Fields()
                .Field("ru", "email", "referer")
                .Field("u", "email", "referenced")
                .Expr().IfNull("r", "inserted_at").SetExpr("N/A", "dateline").End()
                .End()
                .LeftJoin("user", "u").Expr("r", "user_id").Equals("u", "id").End()
                .LeftJoin("user", "ru").Expr("r", "referer_id").Equals("ru", "id").End()
                .OrderBy().Random().End()
                .Limit(5, 5)
             );
        }

        public void SelectCount() 
        {
            // Count, and Max in the next example, take the column first and then the alias for the
            // result column.
            ExecResult( 
                new SqliteQueryBuilder().Select("user")
                .Fields()
                .Count("id", "user_count")
                .End()
             );
        }

        public void SelectLastUserId()
        {
            ExecResult(
                new SqliteQueryBuilder().Select("user")
                .Fields()
                .Max("id", "last_user_id")
                .End()
             );
        }

        public void SelectGroupAndHaving()
        {
            // Groups stats by user_id and keeps the groups whose summed play_count is above 9000,
            // ordered largest first. The sum is aliased with the column's own name, which is what
            // Having and OrderBy refer to.
            ExecResult(
                new SqliteQueryBuilder().Select("stats")
                .Fields()
                .Field("user_id")
                .Sum("play_count", "play_count")
                .End()
                .GroupBy("user_id")
                .Having().Expr("play_count").GreaterThan(9000).End()
                .OrderBy("play_count", OrderType.DESC)
             );
        }

        public void SelectInSubQuery()
        {
            // The Select inside In() is a subquery: its End returns to the Where condition, and
            // the final End closes that condition.
            ExecResult(
                new SqliteQueryBuilder().Select("stats")
                .Where().Expr("user_id")
                .In().Select("user").Fields("id").Limit(5, 0).End()
                .End()
            );
        }

        public void SelectUnion()
        {
            // Where takes raw SQL text here, and Union appends a second SELECT whose End returns
            // to the first.
            ExecResult(
                new SqliteQueryBuilder().Select("stats")
                .Where("user_id = 1")
                .Union().Select("stats").Where("user_id = 2").End()
            );
        }

        /// <summary>
        /// Output layout is a separator, the SQL text and a dashed rule. After that comes either
        /// the error text, a no-result line, or a header with an underline of = followed by one
        /// line per row.
        /// </summary>
        private void ExecResult(ISelect builder)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("======================================================== \n");
            strBuilder.Append(" \n");
            strBuilder.Append(builder.GetCommandText() + "\n");
            strBuilder.Append("-------------------------------------------------------- \n");
            strBuilder.Append(" \n");

            SqliteQueryResult result = null;
            try {
                // GetCommandText is called before the try, so only exceptions from running the
                // query are caught. The exception message is added to the output and result stays
                // null.
                result = _database.Query(builder);
            } catch (System.Exception e) {
                strBuilder.Append(" ERROR: " + e.Message+"\n");
            }

            if (result == null) {
                // Query failed, the error is already in the output
            } else if (result.rows.Count == 0) {
                strBuilder.Append(" ~ No result found ~ \n");
            } else {
                // The header comes from the first row's fields only: one line of field names, then
                // an underline of = padded to the same column widths.
                bool headerAdded = false;
                for (int index = 0; index < result.rows.Count; index++)
                {

                    SqliteQueryResultRow row = result.rows[index];
                    if ( ! headerAdded )
                    {
                        StringBuilder headerLine = new StringBuilder(" ");
                        foreach (var field in row.fields) {
                            headerLine.Append(AdjustPadding(field.Key, field.Key.name));
                        }
                        headerLine.Append("\n");
                        foreach (var field in row.fields) {
                            headerLine.Append(AdjustPadding(field.Key, "=", '='));
                        }
                        headerLine.Append("\n");
                        strBuilder.Append(headerLine.ToString());
                        headerAdded = true;
                    }

                    StringBuilder builderLine = new StringBuilder(" ");
                    foreach (var field in row.fields) {
                        builderLine.Append(AdjustPadding(field.Key, field.Value.ToString()));
                    }
                    strBuilder.Append(builderLine.ToString()+"\n");
                }
            }

            strBuilder.Append(" \n");
            strBuilder.Append("======================================================== \n\n\n");

            // Everything goes out in one Debug.Log call, so each example appears as a single
            // console entry.
            Debug.Log(strBuilder.ToString());
        }

        /// <summary>
        /// Column width is 15 characters for non-string fields and 60 for string fields, plus
        /// spacing (5 by default). For example, an Int field id pads to 20 characters and a String
        /// field email to 65. PadRight never truncates, so longer text pushes the later columns to
        /// the right.
        /// </summary>
        private string AdjustPadding(SqliteField field, string str, char padding=' ', int spacing=5)
        {
            int resolvedSpacing = 15;
            if (field.type == SqliteFieldType.String) {
                resolvedSpacing = 60;
            }
            return str.PadRight(resolvedSpacing + spacing, padding);
        }
    }
}
