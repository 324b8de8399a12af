/*
 * Tests the SQLite layer at three levels. The shipped example programs run against a fresh
 * persistentDataPath, with console output captured and checked. SqliteQueryBuilder chains are
 * rendered through GetCommandText and compared with exact SQL text: quoting, AND/OR grouping,
 * sub-selects, clause order and culture-independent numbers. SqliteDatabase is driven through the
 * calls SqlitePrefsAdapter makes: create, replace, query, delete, close and delete the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using BrataRen.Framework.Services.SQLite;
using BrataRen.Framework.Services.SQLite.Example;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SqliteTests
{
    /// <summary>
    /// Points Application.persistentDataPath at a new, unique temp folder; the database files, such
    /// as _Test.db at 905, are created there.
    /// </summary>
    static string FreshDataFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "sqlite-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Application.persistentDataPath = folder;
        return folder;
    }

    static string Sql(ISqliteCommandBuilder builder)
    {
        return builder.GetCommandText();
    }

    // J28: the example copies the shipped database and prints the result of each of its 13 queries.
    [Fact]
    public void J28_QueryExampleRunsAllQueriesAgainstTheShippedDatabase()
    {
        FreshDataFolder();
        // Console output is redirected to capture what the example prints. The finally block
        // restores it even if RunAll throws.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        try
        {
            Console.SetOut(output);
            new SqliteQueryExample().RunAll();
        }
        finally
        {
            Console.SetOut(console);
        }

        string text = output.ToString();
        // The text is split on the dashed separator line (dashes, a space, then \n). Skip(1) drops
        // the text before the first separator, which leaves one block per query, 13 in all.
        var blocks = Regex.Split(text, "-------------------------------------------------------- \n").Skip(1).ToList();
        Assert.Equal(13, blocks.Count);
        Assert.DoesNotContain(" ERROR:", text);
        Assert.DoesNotContain("No result found", text);
        // The user_count column header, its underline of '=' and the value 12.
        Assert.Matches(@"user_count\s+=+\s+12\s", text);
        Assert.Contains("SELECT * FROM stats WHERE user_id IN (SELECT id FROM user LIMIT 5)", text);
        Assert.Contains("SELECT * FROM stats WHERE user_id = 1 UNION SELECT * FROM stats WHERE user_id = 2", text);
    }

    // J28: the inspector-driven example inserts, queries, deletes and closes as its flags ask.
    [Fact]
    public void InspectorExampleInsertsQueriesDeletesAndCloses()
    {
        StandIns.Engine.Reset(FreshDataFolder());
        var go = new GameObject("SQLiteExample");
        // The object is inactive while its fields are filled, and Unity delays Awake until
        // SetActive(true).
        go.SetActive(false);
        var example = go.AddComponent<SQLiteExample>();
        example._databaseName = "Inspector";
        // The table is "score", keyed by the string field "name", with an int field "points".
        example._tableDefinition = new SqliteTable("score", "name", SqliteFieldType.String);
        example._tableDefinition.AddField("points", SqliteFieldType.Int);
        example._rowData = new List<UpdateRow>();
        foreach (var entry in new[] { ("ada", 3), ("ben", 5) })
            example._rowData.Add(new UpdateRow { fields = new List<UpdateField> {
                new UpdateField { fieldName = "name", fieldType = SqliteFieldType.String, stringValue = entry.Item1 },
                new UpdateField { fieldName = "points", fieldType = SqliteFieldType.Int, intValue = entry.Item2 } } });
        // Descending by points, so ben (5) comes before ada (3) and is row [0] in the check at
        // 799.
        example._query = new SqliteQuery("score") { orderByFieldName = "points", orderType = SqliteOrderType.Descending };

        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            go.SetActive(true);
            // The flags are only read during a frame, so each group of flags is followed by one
            // Engine.Frame.
            example._doInsertRows = true;
            example._doQuery = true;
            StandIns.Engine.Frame();
            Assert.Contains("Query result: found 2 rows", output.ToString());
            Assert.Contains(" [0] name=name, type=String, value=ben", output.ToString());

            example._deleteFromTable = "score";
            // Deletes the row whose key "name" is "ben", so the next query finds only ada's row.
            example._deleteIndex = new UpdateField { fieldName = "name", fieldType = SqliteFieldType.String, stringValue = "ben" };
            example._deleteRow = true;
            example._doQuery = true;
            StandIns.Engine.Frame();
            Assert.Contains("Query result: found 1 rows", output.ToString());

            // The close flag is set and run twice. The output must show the close message, and
            // Errors must stay empty after the second, repeated close.
            example._doCloseConnection = true;
            StandIns.Engine.Frame();
            example._doCloseConnection = true;
            StandIns.Engine.Frame();
            Assert.Contains("Closed the database connection.", output.ToString());
            Assert.Empty(StandIns.Engine.Errors);
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    [Fact]
    public void WhereScopeJoinsItsPredicatesAndGroupsAsCalled()
    {
        // Select with a null second argument writes no alias, unlike Select("t", "u") at 865. The
        // quote in "it's" is doubled in the literal.
        Assert.Equal("SELECT key FROM KeyValuePair WHERE key = 'it''s'",
            Sql(new SqliteQueryBuilder().Select("KeyValuePair", null).Fields("key")
                .Where().Expr("key").Equals("it's").End()));

        // Predicates in one scope are joined with AND. EqualsOr().GreaterThan gives >=, and
        // Not().Equals gives !=. And() and Or() each open a parenthesised group that the next
        // End() closes; Or() puts OR before its group. The last End() closes the WHERE itself.
        Assert.Equal("SELECT * FROM t WHERE a = 1 AND b >= 2 AND (c < 3 AND d != 4) OR (e = 5 OR f IS NULL)",
            Sql(new SqliteQueryBuilder().Select("t")
                .Where().Expr("a").Equals(1).Expr("b").EqualsOr().GreaterThan(2)
                .And().Expr("c").LowerThan(3).Expr("d").Not().Equals(4).End()
                .Or().Expr("e").Equals(5).Expr("f").EqualsToNull().End()
                .End()));

        // Not() inverts IN, LIKE, GLOB and BETWEEN as it does the comparisons
        Assert.Equal("SELECT * FROM t WHERE a NOT IN (1, 2) AND b NOT LIKE 'x%' AND c NOT GLOB 'y*' AND d NOT BETWEEN 1 AND 9 AND e IN ('p', 'q')",
            Sql(new SqliteQueryBuilder().Select("t")
                .Where().Expr("a").Not().In(1, 2).Expr("b").Not().Like("x%").Expr("c").Not().Glob("y*")
                .Expr("d").Not().Between(1, 9).Expr("e").In("p", "q").End()));

        // The raw strings given to Where are ANDed inside one group. A second Where() scope adds
        // its own parenthesised group, joined with AND.
        Assert.Equal("SELECT * FROM t WHERE (a = 1 AND b = 2) AND (c = 3)",
            Sql(new SqliteQueryBuilder().Select("t").Where("a = 1", "b = 2").Where().Expr("c").Equals(3).End()));
    }

    [Fact]
    public void SubSelectsNameTheirFieldOnceWhereverTheyStand()
    {
        // The field "uid" appears once, before IN. The first End() closes the inner WHERE, the
        // second the sub-select, and the third the outer WHERE.
        Assert.Equal("SELECT * FROM s WHERE uid IN (SELECT id FROM u WHERE id > 3)",
            Sql(new SqliteQueryBuilder().Select("s")
                .Where().Expr("uid").In().Select("u").Fields("id").Where().Expr("id").GreaterThan(3).End().End()
                .End()));

        // Expr("s", "uid") qualifies the field as s.uid, and the And() group puts parentheses
        // around the whole IN clause.
        Assert.Equal("SELECT * FROM s WHERE a = 1 AND (s.uid IN (SELECT id FROM u))",
            Sql(new SqliteQueryBuilder().Select("s")
                .Where().Expr("a").Equals(1).And().Expr("s", "uid").In().Select("u").Fields("id").End().End()
                .End()));

        Assert.Equal("SELECT * FROM s WHERE EXISTS (SELECT * FROM u WHERE u.id = s.uid)",
            Sql(new SqliteQueryBuilder().Select("s").Where().Exists().Select("u").Where("u.id = s.uid").End().End()));
    }

    [Fact]
    public void GroupHavingOrderAndLimitComeOutInSqlOrder()
    {
        // Count("id", "n") gives COUNT(id) AS n. Substr(1, 3) with SetField("name", "p") gives
        // SUBSTR(name, 1, 3) AS p. Strftime with SetField("d") adds no alias. The join's
        // Equals("u", "vid") becomes ON (v.id = u.vid). Limit(10, 20) gives LIMIT 10 OFFSET 20.
        Assert.Equal("SELECT g, COUNT(id) AS n, SUBSTR(name, 1, 3) AS p, STRFTIME('%Y', d) FROM t u LEFT JOIN v ON (v.id = u.vid) "
                + "GROUP BY g, u.h HAVING COUNT(id) IS NOT NULL AND SUM(x) > 3 ORDER BY u.g DESC, n ASC LIMIT 10 OFFSET 20",
            Sql(new SqliteQueryBuilder().Select("t", "u")
                .Fields().Field("g").Count("id", "n").Substr(1, 3).SetField("name", "p").Strftime("%Y").SetField("d").End()
                .LeftJoin("v", null).Expr("v", "id").Equals("u", "vid").End()
                .GroupBy().SetField("g").SetField("u", "h").End()
                .Having().Count("id").Not().EqualsToNull().Sum("x").GreaterThan(3).End()
                .OrderBy().Desc("u", "g").Asc("n").End()
                .Limit(10, 20)));

        // With one argument, Limit writes no OFFSET.
        Assert.Equal("SELECT * FROM t LIMIT 5", Sql(new SqliteQueryBuilder().Select("t").Limit(5)));
    }

    [Fact]
    public void LiteralsKeepADecimalPointInEveryCulture()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        try
        {
            // de-DE uses a comma as the decimal separator, yet the SQL must read 1.5 and 0.25; 2.0
            // is written as 2.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal("SELECT * FROM t WHERE f > 1.5 AND g IN (0.25, 2)",
                Sql(new SqliteQueryBuilder().Select("t").Where().Expr("f").GreaterThan(1.5f).Expr("g").In(0.25, 2.0).End()));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    // The calls SqlitePrefsAdapter makes: a table with nullable fields, rows replaced (null values
    // included), read back by key through the builder, deleted, and the connection closed twice.
    [Fact]
    public void DatabaseStoresReadsAndDeletesRows()
    {
        string folder = FreshDataFolder();
        SqliteTable table = new SqliteTable("KeyValuePair", "key", SqliteFieldType.String);
        // The third argument of AddField makes the field nullable, which the null stringValue at
        // 907 relies on.
        table.AddField("intValue", SqliteFieldType.Int, true);
        table.AddField("floatValue", SqliteFieldType.Float, true);
        table.AddField("stringValue", SqliteFieldType.String, true);
        var db = new SqliteDatabase(new SqliteSchema("_Test", table));
        // Building the database creates the file <name>.db in the data folder.
        Assert.True(File.Exists(Path.Combine(folder, "_Test.db")));

        // Each Replace call returns the number of rows written: 1 here, 2 below. Each row gives
        // only some of the fields.
        Assert.Equal(1, db.ReplaceRowInTable("KeyValuePair", new List<SqliteField> {
            new SqliteField("key", SqliteFieldType.String, "a"),
            new SqliteField("intValue", SqliteFieldType.Int, 7),
            new SqliteField("stringValue", SqliteFieldType.String, null) }));
        Assert.Equal(2, db.ReplaceRowsInTable("KeyValuePair", new List<List<SqliteField>> {
            new List<SqliteField> { new SqliteField("key", SqliteFieldType.String, "b"), new SqliteField("floatValue", SqliteFieldType.Float, 0.5f) },
            new List<SqliteField> { new SqliteField("key", SqliteFieldType.String, "c"), new SqliteField("stringValue", SqliteFieldType.String, "x") } }));

        SqliteQueryResult result = db.Query(new SqliteQueryBuilder().Select("KeyValuePair", null)
            .Where().Expr("key").Equals("a").End());
        Assert.Single(result.rows);
        var fields = result.rows[0].fields.ToDictionary(f => f.Key.name, f => f.Value);
        // SQLite returns the integer as a long (7L) and the NULL as DBNull.Value, but the field's
        // type still reads Int.
        Assert.Equal(7L, fields["intValue"]);
        Assert.Equal(DBNull.Value, fields["stringValue"]);
        Assert.Equal(SqliteFieldType.Int, result.rows[0].fields.Keys.First(f => f.name == "intValue").type);

        // Deleting by the key field removes one row, "b", so the later query lists only "a" and
        // "c".
        Assert.Equal(1, db.DeleteRowInTable("KeyValuePair", new SqliteField("key", SqliteFieldType.String, "b")));
        Assert.Equal(new object[] { "a", "c" },
            db.Query(new SqliteQueryBuilder().Select("KeyValuePair", null).Fields("key")).rows.Select(r => r.fields.First().Value).ToArray());

        // Both calls to TryCloseConnection return true, even the second one on an already closed
        // connection. After closing, Query returns null.
        Assert.True(db.TryCloseConnection());
        Assert.True(db.TryCloseConnection());
        Assert.Null(db.Query("SELECT 1"));
        // The database is named without its ".db" extension, as at 904.
        SqliteUtilities.DeleteDatabaseFile("_Test");
        Assert.False(File.Exists(Path.Combine(folder, "_Test.db")));
    }

    // A copy of a schema (SqliteDatabase keeps one) holds each field of its table once; a copy of a
    // schema field, whose value is unset, is made as well.
    [Fact]
    public void CopiesOfASchemaAndOfAnUnsetFieldHoldWhatTheyCopy()
    {
        SqliteTable table = new SqliteTable("KeyValuePair", "key", SqliteFieldType.String);
        table.AddField("intValue", SqliteFieldType.Int, true);
        // Copies a schema that was itself made from the table. The copied table must still list
        // "key" and "intValue" once each, in that order.
        SqliteTable copy = new SqliteSchema(new SqliteSchema("_Test", table)).tables[0];
        Assert.Equal(new[] { "key", "intValue" }, copy.fields.Select(f => f.name));
        // A copy of a schema field has a null value, since the schema sets none.
        Assert.Null(new SqliteField(copy.GetField("intValue")).value);
    }
}
