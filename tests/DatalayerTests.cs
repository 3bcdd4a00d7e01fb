/*
 * Checks the data layer against two back ends: DalnetiaDatabase with DalnetiaQuery, and
 * ODBCDatabase with ODBCQuery. The SQLInsert, SQLUpdate and SQLSelect builders turn field lists
 * into statement text, which ExecuteSQL and Select then run. Each test creates its own randomly
 * named table, so runs never collide on existing tables. The DalnetiaDatabase tests run their
 * bodies through FreshDomain.Run. Failures are read from LastError, which holds the last failure
 * and is cleared again by a successful call.
 */
using System;
using System.IO;
using Datalayer;
using Xunit;

namespace Backend.Tests
{
    /// <summary>App.config names the dBase folder testdata\dbase (below the test's folder); odbc.ini the DSN ODBCTest (PostgreSQL).</summary>
    public class DatalayerTests
    {
        /// <summary>
        /// The folder must exist before DalnetiaDatabase opens it; CreateDirectory does nothing if
        /// it is already there.
        /// </summary>
        public DatalayerTests()
        {
            Directory.CreateDirectory(Path.Combine("testdata", "dbase"));
        }

        private static string NewTable()
        {
            // "T" plus the first 8 hex digits of a new GUID, e.g. T1a2b3c4d, gives a 9-character
            // name that starts with a letter. It is a valid unquoted identifier that does not
            // clash with tables left by earlier runs.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void DalnetiaDatabase_executes_statements_and_reports_errors()
        {
            FreshDomain.Run(DalnetiaDatabase_body);
        }

        private static void DalnetiaDatabase_body()
        {
            var db = new DalnetiaDatabase();
            // A fresh database starts with an empty LastError.
            Assert.Equal("", db.LastError);
            var table = NewTable();
            Assert.True(db.ExecuteSQL("CREATE TABLE " + table + " (NR DOUBLE, NAME VARCHAR(20))"));
            Assert.True(db.ExecuteSQL("INSERT INTO " + table + " VALUES (1, 'a')"));
            // A failing statement returns false and sets LastError to a message that starts with
            // "DalnetiaDatabase: " and names the missing table.
            Assert.False(db.ExecuteSQL("INSERT INTO FEHLT VALUES (1)"));
            Assert.StartsWith("DalnetiaDatabase: ", db.LastError);
            Assert.Contains("FEHLT", db.LastError);
            // The next successful statement resets LastError to "".
            Assert.True(db.ExecuteSQL("DELETE FROM " + table));
            Assert.Equal("", db.LastError);
            db.Close();
        }

        [Fact]
        public void DalnetiaQuery_inserts_updates_and_selects_through_the_builders()
        {
            FreshDomain.Run(DalnetiaQuery_body);
        }

        private static void DalnetiaQuery_body()
        {
            var db = new DalnetiaDatabase();
            var table = NewTable();
            // The table mixes text, number, logical and date columns, so every builder value type
            // is written and read back.
            db.ExecuteSQL("CREATE TABLE " + table + " (NR VARCHAR(10), NAME VARCHAR(40), MENGE DOUBLE, PREIS DOUBLE, AKTIV LOGICAL, AM DATE)");
            var q = new DalnetiaQuery(db);
            foreach (var nr in new[] { "1", "2" })
            {
                var ins = new SQLInsert { Table = table };
                ins.AddField("NR", nr);
                // The apostrophe checks that text values survive quoting inside the INSERT.
                ins.AddField("NAME", "O'Brien Söhne " + nr);
                ins.AddField("MENGE", 3);
                ins.AddField("PREIS", 2.5);
                // AKTIV is true only for row "1", so the two rows can be told apart by the logical
                // column after sorting.
                ins.AddField("AKTIV", nr == "1");
                ins.AddField("AM", new DateTime(2025, 12, 24));
                Assert.True(q.Insert(ins));
            }
            // Where is copied into the statement as given, so only row "2" gets MENGE 7.
            var upd = new SQLUpdate { Table = table, Where = "NR = '2'" };
            upd.AddField("MENGE", 7);
            Assert.True(q.Update(upd));

            var sel = new SQLSelect { Table = table };
            // Select fields are added with a null value; only their names go into the column list.
            sel.AddField("NR", null);
            sel.AddField("NAME", null);
            sel.AddField("MENGE", null);
            sel.AddField("AKTIV", null);
            sel.AddField("AM", null);
            // Descending NR puts row "2" first, so the first record shows the update.
            sel.OrderBy = "NR DESC";
            // Select runs the builder's text. On success Rowset stands on the first row, and Count
            // gives the number of rows.
            Assert.True(q.Select(sel.ToString()));
            Assert.Equal(2, q.Rowset.Count());
            Assert.Equal("O'Brien Söhne 2", q.Rowset.Fields["NAME"]);
            Assert.Equal(7.0, Convert.ToDouble(q.Rowset.Fields["MENGE"]));
            Assert.Equal((object)false, q.Rowset.Fields["AKTIV"]);
            // Next moves on and returns true. At the last row it returns false and stays put, so
            // Fields still reads row "1".
            Assert.True(q.Rowset.Next());
            Assert.Equal((object)true, q.Rowset.Fields["AKTIV"]);
            Assert.Equal((object)new DateTime(2025, 12, 24), q.Rowset.Fields["AM"]);
            Assert.False(q.Rowset.Next());
            Assert.Equal("1", q.Rowset.Fields["NR"]);

            // A query matching no row returns false but leaves LastError empty, unlike a failing
            // query. LastError is therefore what separates "no rows" from an error.
            sel.Where = "NR = '9'";
            Assert.False(q.Select(sel.ToString()));
            Assert.Equal("", q.LastError);
            Assert.False(q.Select("SELECT * FROM FEHLT"));
            Assert.Contains("FEHLT", q.LastError);
            // Timestamp returns exactly 12 digits.
            Assert.Matches("^[0-9]{12}$", q.Timestamp());
            db.Close();
        }

        [Fact]
        public void SQL_builders_format_each_value_type()
        {
            var date = new DateTime(2026, 12, 1, 8, 30, 0);
            var ins = new SQLInsert { Table = "ART" };
            ins.AddField("A", "it's");
            ins.AddField("B", 1234.5);
            ins.AddField("C", 42);
            ins.AddField("D", true);
            ins.AddField("E", date);
            ins.AddField("F", 9.95m);
            ins.AddField("G", null);
            // Each type has its own format. Text goes in single quotes with inner quotes doubled,
            // double and decimal get a point and four places, int stays as is, and bool becomes
            // True. DateTime is quoted as yyyy-MM-dd HH:mm:ss and null becomes NULL. Columns and
            // values are joined by commas without spaces.
            Assert.Equal("INSERT INTO ART (A,B,C,D,E,F,G) VALUES ('it''s',1234.5000,42,True,'2026-12-01 08:30:00',9.9500,NULL)", ins.ToString());
            var upd = new SQLUpdate { Table = "ART", Where = "C = 42" };
            upd.AddField("A", "x");
            upd.AddField("B", 0.12345);
            upd.AddField("E", date);
            upd.AddField("F", 9.95m);
            upd.AddField("G", null);
            // With four decimal places, 0.12345 is rounded to 0.1235.
            Assert.Equal("UPDATE ART SET A='x',B=0.1235,E='2026-12-01 08:30:00',F=9.9500,G=NULL WHERE C = 42", upd.ToString());
            var sel = new SQLSelect { Table = "ART", Where = "C = 1", OrderBy = "B DESC" };
            sel.AddField("A", null);
            sel.AddField("B", null);
            // WHERE and ORDER BY follow the comma-joined field list as given.
            Assert.Equal("SELECT A,B FROM ART WHERE C = 1 ORDER BY B DESC", sel.ToString());
        }

        [Fact]
        public void ODBCDatabase_and_ODBCQuery_work_on_the_DSN()
        {
            var db = new ODBCDatabase();
            // LastError starts empty, as with DalnetiaDatabase.
            Assert.Equal("", db.LastError);
            var table = NewTable();
            Assert.True(db.ExecuteSQL("CREATE TABLE " + table + " (NR INTEGER, NAME VARCHAR(20), AKTIV BOOLEAN, AM DATE)"));
            // A raw statement and a builder statement fill the same table, so the builder's True
            // and quoted date text must also be accepted by PostgreSQL.
            Assert.True(db.ExecuteSQL("INSERT INTO " + table + " VALUES (1, 'Huber', False, NULL)"));
            var ins = new SQLInsert { Table = table };
            ins.AddField("NR", 2);
            ins.AddField("NAME", "Grüber & Söhne");
            ins.AddField("AKTIV", true);
            ins.AddField("AM", new DateTime(2025, 12, 24));
            Assert.True(db.ExecuteSQL(ins.ToString()));
            var q = new ODBCQuery(db);
            // Ordering by NR puts the raw row first and the builder row second.
            Assert.True(q.Select("SELECT NAME, AKTIV, AM FROM " + table + " ORDER BY NR"));
            Assert.Equal(2, q.Rowset.Count());
            Assert.Equal("Huber", q.Rowset.Fields["NAME"]);
            Assert.True(q.Rowset.Next());
            Assert.Equal("Grüber & Söhne", q.Rowset.Fields["NAME"]);
            // Booleans and dates come back as bool and DateTime objects, not text.
            Assert.Equal((object)true, q.Rowset.Fields["AKTIV"]);
            Assert.Equal((object)new DateTime(2025, 12, 24), q.Rowset.Fields["AM"]);
            Assert.False(db.ExecuteSQL("SELEC 1"));
            // The server's message is passed through into LastError.
            Assert.Contains("syntax error", db.LastError);
            Assert.False(q.Select("SELECT * FROM FEHLT"));
            // PostgreSQL folds the unquoted name FEHLT to lower case, so its error says "fehlt"
            // and the check ignores case.
            Assert.Contains("fehlt", q.LastError, StringComparison.OrdinalIgnoreCase);
            db.Close();
        }
    }
}
