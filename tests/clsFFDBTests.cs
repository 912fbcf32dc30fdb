/*
 * Runs query strings through clsFFDB.QueryExecution and checks the result: true or false for
 * commands, a DataTable for LIST and SELECT, and null for a SELECT that cannot run. The database
 * in use is held in the static clsFFDB.DataBase. Each test that needs a database uses its own
 * name, drops it first and drops it again at the end.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace FFDB
{
    // All tests share the static clsFFDB.DataBase, so they stay in one class (xunit runs it serially).
    public class clsFFDBTests
    {
        /// <summary>
        /// Returns object because results differ: a bool, a DataTable, or null.
        /// </summary>
        static object Q(string query) => clsFFDB.QueryExecution(query);

        // Makes database db, uses it, and fills table t with (1,Ali Veli,20) and (2,Ayse,"").
        static void Fill(string db)
        {
            // The result is ignored because the database may not exist yet. Dropping it first lets
            // the CREATE below return true even after an earlier run stopped partway.
            Q("DROP DATABASE " + db);
            Assert.Equal(true, Q("CREATE DATABASE " + db));
            Assert.Equal(true, Q("USE " + db));
            Assert.Equal(true, Q("CREATE TABLE t (a,b,c)"));
            Assert.Equal(true, Q("INSERT INTO t VALUES (1,'Ali Veli',20)"));
            // This row sets only a and b, so c stays empty, and Rows renders it as "2,Ayse,;".
            Assert.Equal(true, Q("INSERT INTO t (a,b) VALUES (2,'Ayse')"));
        }

        /// <summary>
        /// Turns a table into text by joining each row's values with commas and ending each row
        /// with ";". Two rows give "1,Ali Veli,20;2,Ayse,;", and a table with no rows gives "".
        /// </summary>
        static string Rows(object table)
        {
            string SonuÇ = "";
            foreach (DataRow row in ((DataTable)table).Rows)
                SonuÇ += string.Join(",", row.ItemArray) + ";";
            return SonuÇ;
        }

        [Fact]
        public void CreateListUseAndDropDatabase()
        {
            Q("DROP DATABASE tdb1");
            Assert.Equal(true, Q("CREATE DATABASE tdb1"));
            Assert.Equal(false, Q("CREATE DATABASE tdb1"));
            Assert.Contains("tdb1;", Rows(Q("LIST DATABASES")));
            Assert.Equal(true, Q("USE tdb1"));
            Assert.Equal("tdb1", clsFFDB.DataBase);
            Assert.Equal(true, Q("DROP DATABASE tdb1"));
            // Once the database in use has been dropped, a table cannot be created, so dropping
            // the current database leaves none usable.
            Assert.Equal(false, Q("CREATE TABLE t (a)"));
            Assert.Equal(false, Q("DROP DATABASE tdb1"));
            Assert.DoesNotContain("tdb1;", Rows(Q("LIST DATABASES")));
        }

        [Fact]
        public void CreateListAndDropTable()
        {
            Q("DROP DATABASE tdb2");
            Q("CREATE DATABASE tdb2");
            Q("USE tdb2");
            Assert.Equal(true, Q("CREATE TABLE t (a,b,c)"));
            Assert.Equal(false, Q("CREATE TABLE t (a,b,c)"));
            Assert.Equal("t;", Rows(Q("LIST TABLES")));
            // A SELECT on an empty table still returns a DataTable that carries columns a, b and c
            // but no rows.
            DataTable empty = (DataTable)Q("SELECT * FROM t");
            Assert.Equal("a,b,c", string.Join(",", empty.Columns[0], empty.Columns[1], empty.Columns[2]));
            Assert.Equal(0, empty.Rows.Count);
            Assert.Equal(true, Q("DROP TABLE t"));
            Assert.Equal(false, Q("DROP TABLE t"));
            Assert.Equal("", Rows(Q("LIST TABLES")));
            Q("DROP DATABASE tdb2");

            // With no database in use, a table in the program's own folder is left alone.
            string appTable = AppDomain.CurrentDomain.BaseDirectory + "t.fdb";
            File.WriteAllText(appTable, "├a┤");
            // With no database in use, every command below is expected to fail or return null, and
            // the table file in the program folder must keep its content.
            clsFFDB.DataBase = null;
            Assert.Equal(false, Q("INSERT INTO t VALUES (1)"));
            Assert.Equal(false, Q("UPDATE t SET VALUES (2)"));
            Assert.Equal(false, Q("DELETE FROM t"));
            Assert.Null(Q("SELECT * FROM t"));
            Assert.Equal(false, Q("DROP TABLE t"));
            Assert.Equal("├a┤", File.ReadAllText(appTable));
            File.Delete(appTable);
        }

        [Fact]
        public void InsertAndSelect()
        {
            Fill("tdb3");
            Assert.Equal("1,Ali Veli,20;2,Ayse,;", Rows(Q("SELECT * FROM t")));
            // Only rows whose b equals the quoted value are returned, with just columns b and c,
            // in that order.
            Assert.Equal("Ali Veli,20;", Rows(Q("SELECT b,c FROM t WHERE b='Ali Veli'")));
            Assert.Equal(false, Q("INSERT INTO none VALUES (1,2,3)"));
            Q("DROP DATABASE tdb3");
        }

        [Fact]
        public void UpdateWithFieldsAndWhereChangesOnlyThoseAndWithoutChangesAll()
        {
            Fill("tdb4");
            // Only b and c change, and only in rows where a is 2; row 1 stays as it was.
            Assert.Equal(true, Q("UPDATE t SET (b,c) VALUES ('Can Su',30) WHERE a=2"));
            Assert.Equal("1,Ali Veli,20;2,Can Su,30;", Rows(Q("SELECT * FROM t")));
            // With no field list and no WHERE, every row is overwritten with all three values.
            Assert.Equal(true, Q("UPDATE t SET VALUES (5,'Su',40)"));
            Assert.Equal("5,Su,40;5,Su,40;", Rows(Q("SELECT * FROM t")));
            Assert.Equal(false, Q("UPDATE none SET VALUES (1,2,3)"));
            Q("DROP DATABASE tdb4");
        }

        [Fact]
        public void DeleteWithWhereAndAll()
        {
            Fill("tdb5");
            // The WHERE value has no quotes but still matches "Ali Veli", space included.
            Assert.Equal(true, Q("DELETE FROM t WHERE b=Ali Veli"));
            Assert.Equal("2,Ayse,;", Rows(Q("SELECT * FROM t")));
            Assert.Equal(true, Q("DELETE FROM t"));
            Assert.Equal("", Rows(Q("SELECT * FROM t")));
            Q("DROP DATABASE tdb5");
        }

        [Fact]
        public void UnknownCommandGivesFalse()
        {
            Assert.Equal(false, Q("FOO BAR"));
        }
    }
}
