/*
 * Runs a small text command language over plain files, where each database is a folder under the
 * application's startup directory and each table is a .fdb file inside it. QueryExecution splits a
 * query on spaces and picks a folder or file method by the first word. It passes the static
 * DataBase field, which USE sets, as the target database. A table file's first line is its header,
 * wrapped in ├ and ┤ with │ between field names, and every later line is one record wrapped in └
 * and ┘. Insert and update build records through BuildRecord, while delete and update rewrite the
 * whole file through a .tmp copy. Select loads the file into a DataTable, which a DataView then
 * filters and narrows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Data;

///<summary> FFDB - File Folder Data Base
///</summary>
namespace FFDB
{
    partial class clsFFDB
    {
        /// <summary>
        /// Name of the database folder in use. UseDB sets it, and DropDB clears it when that folder
        /// is dropped. While it is null, the table methods return false (SelectRecord returns null)
        /// and LIST TABLES shows a warning.
        /// </summary>
        public static string DataBase = null;

        /// <summary>
        /// Returns a bool for most commands and a DataTable for LIST and SELECT. It returns null
        /// when the second word is not recognised or LIST TABLES runs with no database in use.
        /// Keywords are matched case-sensitively and by token position, so lists such as (a,b) must
        /// contain no spaces to stay one token.
        /// </summary>
        public static object QueryExecution(string query)
        {
            object SonuÇ = null;

            // RemoveEmptyEntries makes a run of spaces act as one separator, so "USE  shop" still
            // yields [USE, shop].
            string[] commands = query.Split(new char[] { ' ' },
                StringSplitOptions.RemoveEmptyEntries);
            switch (commands[0])
            {
                case "CREATE":
                    
                    // For CREATE TABLE t (id,name), the fourth token (id,name) becomes id,name,
                    // which CreateTable turns into the header ├id│name┤.
                    if (commands[1] == "DATABASE")
                        SonuÇ = CreateDB(commands[2]);
                    else if (commands[1] == "TABLE")
                        SonuÇ = CreateTable(commands[2], DataBase, StringArrayToString(
                            commands[3].Split(new char[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries)));
                    break;
                case "DROP":
                    if (commands[1] == "DATABASE")
                        SonuÇ = DropDB(commands[2]);
                    else if (commands[1] == "TABLE")
                        SonuÇ = DropTable(commands[2], DataBase);
                    break;
                case "USE":
                    SonuÇ = UseDB(commands[1]);
                    break;
                case "LIST":
                    if (commands[1] == "DATABASES")
                        SonuÇ = ListDB();
                    else if (commands[1] == "TABLES")
                        if (DataBase != null)
                            SonuÇ = ListTables(DataBase);
                        else
                            MessageBox.Show("DATABASE NOT IN USE" + System.Environment.NewLine +
                                "SELECT THE DATABASE, THEN EXECUTE THIS QUERY", "FFDB",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case "DELETE":
                    // DELETE FROM t WHERE id=3 has five tokens. A shorter form such as DELETE FROM
                    // t takes the else branch and removes every record while keeping the header.
                    if (commands.Length >= 5)
                    {
                        // The +6 skips WHERE and the one space after it. Splitting the rest on =
                        // gives the field and value, so id=3 becomes [id, 3] and the condition
                        // must be written as one field=value token.
                        string[] target = query.Substring(query.LastIndexOf("WHERE") + 6).Split('=');
                        SonuÇ = DeleteRecord(commands[2], DataBase, target[0], target[1]);
                    }
                    else
                        SonuÇ = DeleteRecord(commands[2], DataBase);
                    break;
                case "INSERT":
                    // The +7 skips VALUES and one space. Splitting on brackets, commas and quotes
                    // drops the quote marks, so ('Ann','7') yields [Ann, 7]. A space between
                    // values, as in ('Ann', '7'), survives as a piece of its own.
                    string[] values = query.Substring(query.LastIndexOf("VALUES") + 7)
                    .Split(new char[] { '(', ',', ')', '\'' }, StringSplitOptions.RemoveEmptyEntries);
                    // In INSERT INTO t (name,id) VALUES (...) the fifth token is VALUES. In INSERT
                    // INTO t VALUES (...) it is not, so fields is null and the values follow
                    // header order.
                    if (commands[4] == "VALUES")
                    {
                        string[] fields = commands[3].Split(new char[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries);
                        SonuÇ = InsertRecord(commands[2], DataBase, StringArrayToString(values), StringArrayToString(fields));
                    }
                    else
                        SonuÇ = InsertRecord(commands[2], DataBase, StringArrayToString(values), null);
                    break;
                case "UPDATE":
                    // This split keeps empty entries, so ('x','y') joins to ,,x,,,y,, and
                    // BuildRecord later drops the empty pieces when it splits on commas.
                    string[] uValues = query.Substring(query.LastIndexOf("VALUES") + 7).
                        Split(new char[] { '(', ',', ')', '\'' });
                    // The condition is found by text search rather than token position. The table
                    // name is the second token, and the fifth token is VALUES only when a column
                    // list stands fourth.
                    if (query.LastIndexOf("WHERE") > -1) // ***WHERE***
                    {
                        string[] uTarget = query.Substring(query.LastIndexOf("WHERE") + 6).Split('=');
                        if (commands[4] == "VALUES")
                        {
                            string[] uFields = commands[3].Split(new char[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries);
                            SonuÇ = UpdateRecord(commands[1], DataBase, StringArrayToString(uValues),
                                StringArrayToString(uFields), uTarget[0], uTarget[1]);
                        }
                        else
                        {
                            SonuÇ = UpdateRecord(commands[1], DataBase, StringArrayToString(uValues),
                                null, uTarget[0], uTarget[1]);
                        }


                    }
                    else // !WHERE
                    {
                        if (commands[4] == "VALUES")
                        {
                            string[] uFields = commands[3].Split(new char[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries);
                            SonuÇ = UpdateRecord(commands[1], DataBase, StringArrayToString(uValues),
                                StringArrayToString(uFields), null, null);
                        }
                        else
                        {
                            // With neither WHERE nor a column list, every record gets the given
                            // values in header order.
                            SonuÇ = UpdateRecord(commands[1], DataBase, StringArrayToString(uValues)
                                , null, null, null);
                        }
                    }


                    break;
                case "SELECT":
                    // The whole query text is passed on because its WHERE part is used unchanged
                    // as a DataView filter.
                    SonuÇ = SelectFilter(query, DataBase);
                    break;
                default:
                    // An unrecognised first word returns false, the same value the file methods
                    // use for failure.
                    SonuÇ = false;
                    break;
            }
            return SonuÇ;
        }
        /// <summary>
        /// Joins with commas and no trailing comma, so [a, b, c] gives a,b,c, and an empty array
        /// gives an empty string. The callers split on commas again, so a value that contains a
        /// comma would come apart.
        /// </summary>
        public static string StringArrayToString(string[] strArray)
        {
            string SonuÇ = "";
            for (int a = 0; a < strArray.Length; a++)
            {
                SonuÇ += strArray[a];
                if (a < strArray.Length - 1)
                    SonuÇ += ",";
            }
            return SonuÇ;
        }
        public static DataTable SelectFilter(string unmodifiedQuery, string dbName)
        {
            // Expects SELECT cols FROM t [WHERE expr]. The table is the fourth token, and a sixth
            // token means a filter is present.
            string[] rawCommands = unmodifiedQuery.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            DataTable dtSonuÇ = SelectRecord(rawCommands[3], dbName);
            DataView dvSonuÇ = new DataView(dtSonuÇ);
            if (rawCommands.Length >= 6)
            {
                // The text after WHERE is a DataView RowFilter expression, so string values need
                // quotes, as in name='Ann'.
                dvSonuÇ.RowFilter = unmodifiedQuery.Substring(unmodifiedQuery.LastIndexOf("WHERE") + 6);
                dtSonuÇ = dvSonuÇ.ToTable();
            }
            // The view still carries the filter, so this projection keeps only matching rows. A
            // list like name,id must have no spaces, and it picks the columns in that order.
            if (rawCommands[1] != "*")
                dtSonuÇ = dvSonuÇ.ToTable(false, rawCommands[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            return dtSonuÇ;
        }
        //---------------DataBase------------------//
        public static bool CreateDB(string dbName)
        {
            // False means a folder with this name already exists under Application.StartupPath.
            if (Directory.Exists(Application.StartupPath + "\\" + dbName))
                return false;

            Directory.CreateDirectory(Application.StartupPath + "\\" + dbName);
            return true;
        }
        public static bool DropDB(string dbName)
        {
            if (!Directory.Exists(Application.StartupPath + "\\" + dbName))
                return false;

            // Deletes the folder with all its table files. The in-use name is then cleared so
            // later table commands return false.
            Directory.Delete(Application.StartupPath + "\\" + dbName, true);
            if (DataBase == dbName)
                DataBase = null;
            return true;
        }
        /// <summary>
        /// Lists every subfolder of the startup directory as a database, whether or not CreateDB
        /// made it, one row per folder in a single string column.
        /// </summary>
        public static DataTable ListDB()
        {
            DirectoryInfo di = new DirectoryInfo(Application.StartupPath);
            DataTable dtSonuÇ = new DataTable();
            dtSonuÇ.Columns.Add(new DataColumn("DATABASES_IN_FFDB", typeof(string)));

            foreach (DirectoryInfo d in di.GetDirectories())
            {

                object[] itemArray = new object[1];
                itemArray[0] = d.Name;
                DataRow drSonuÇ = dtSonuÇ.NewRow();
                drSonuÇ.ItemArray = itemArray;
                dtSonuÇ.Rows.Add(drSonuÇ);
            }
            return dtSonuÇ;
        }
        /// <summary>
        /// Matches the name exactly against existing subfolders, so case must agree. With no match,
        /// DataBase is left as it was and a warning box is shown.
        /// </summary>
        public static bool UseDB(string dbName)
        {
            bool SonuÇ = false;
            DirectoryInfo di = new DirectoryInfo(Application.StartupPath);
            foreach (DirectoryInfo d in di.GetDirectories())
            {
                if (dbName == d.Name)
                {
                    DataBase = d.Name;
                    SonuÇ = true;
                    break;
                }
                else
                    SonuÇ = false;
            }
            if(!SonuÇ)
                MessageBox.Show(dbName + " DATABASE is Not Exist!",
                    "FFDB", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            return SonuÇ;
        }

        //---------------Table------------------//
        public static DataTable ListTables(string dbName)
        {
            // Every .fdb file in the database folder counts as a table, and its name before .fdb
            // fills one row.
            DirectoryInfo di = new DirectoryInfo(Application.StartupPath +
                "\\" + dbName);
            DataTable dtSonuÇ = new DataTable();
            dtSonuÇ.Columns.Add(new DataColumn("TABLES_IN_" + dbName + "_DATABASE",
                typeof(string)));

            foreach (FileInfo f in di.GetFiles("*.fdb"))
            {
                object[] itemArray = new object[1];
                itemArray[0] = f.Name.Split(
                    new string[] { ".fdb" }, StringSplitOptions.RemoveEmptyEntries)[0];
                DataRow drSonuÇ = dtSonuÇ.NewRow();
                drSonuÇ.ItemArray = itemArray;
                dtSonuÇ.Rows.Add(drSonuÇ);
            }
            return dtSonuÇ;
        }
        /// <summary>
        /// False when no database is in use or the table exists. Otherwise it writes only the
        /// header, so fields id,name become ├id│name┤ with no records.
        /// </summary>
        public static bool CreateTable(string tblName, string dbName, string fields)
        {
            if (dbName == null || File.Exists(Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".fdb"))
                return false;

            File.WriteAllText(Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".fdb", "├" + fields.Replace(',', '│') + "┤");
            return true;
        }
        public static bool DropTable(string tblName, string dbName)
        {
            if (dbName == null || !File.Exists(Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".fdb"))
                return false;

            File.Delete(Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".fdb");
            return true;
        }
        /// <summary>
        /// With no condition, only the header is copied and the table is emptied. With one, each
        /// record whose trimmed value in the named column equals the trimmed cValue is left out.
        /// Kept lines go to a .tmp file that then replaces the .fdb.
        /// </summary>
        public static bool DeleteRecord(string tblName, string dbName, string cField = null, string cValue = null)
        {
            if (dbName == null || !File.Exists(Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".fdb"))
                return false;

            FileStream fs = new FileStream(Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".fdb", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite
                , 10000, FileOptions.Asynchronous);
            FileStream fs2 = new FileStream(Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".tmp", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite
                , 10000, FileOptions.Asynchronous);
            StreamWriter sw = new StreamWriter(fs2);
            StreamReader sr = new StreamReader(fs);

            fs2.Seek(0, SeekOrigin.End);

            string line = sr.ReadLine();
            string[] fields = line.Split(new char[] { '├', '┤', '│' },
                StringSplitOptions.RemoveEmptyEntries);
            // The header is written with no line end and each kept record is preceded by one,
            // which matches the layout InsertRecord appends to.
            sw.Write(line);

            if (cField != null || cValue != null)
            {
                // Position of the condition column in the header, used to pick the same position
                // from each record's pieces.
                int fieldIndex = Array.IndexOf(fields, cField);
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    // Record pieces line up with header names because empty values are stored as
                    // ■. An empty piece would be removed by RemoveEmptyEntries and shift the
                    // columns.
                    string[] fieldValues = line.Split(new char[] { '└', '┘', '│' },
                        StringSplitOptions.RemoveEmptyEntries);

                    if (fieldValues[fieldIndex].Trim() == cValue.Trim())
                        continue;
                    else
                        sw.Write(sw.NewLine + line);
                }

            }
            // Both streams are closed before the copy overwrites the .fdb and the .tmp is deleted.
            sw.Close();
            sr.Close();
            fs.Close();
            fs2.Close();
            File.Copy(Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".tmp", Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".fdb", true);
            File.Delete(Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".tmp");
            return true;
        }
        /// <summary>
        /// Appends one record built against the header line, and any header field not given gets ■.
        /// </summary>
        public static bool InsertRecord(string tblName, string dbName, string values, string fields)
        {
            string path = Application.StartupPath + @"\" + dbName + @"\" + tblName + ".fdb";
            if (dbName == null || !File.Exists(path))
                return false;

            string[] header = File.ReadAllLines(path)[0].Split(new char[] { '├', '┤', '│' },
                StringSplitOptions.RemoveEmptyEntries);
            // For header [id,name,age], fields name,id and values Ann,7, BuildRecord gives
            // └7│Ann│■┘.
            File.AppendAllText(path, Environment.NewLine + BuildRecord(header, values, fields, null));
            return true;
        }
        /// <summary>
        /// Rewrites every record when cField is null, or only those whose trimmed value in cField
        /// equals the trimmed cValue. Fields left out of the given list keep their old values.
        /// </summary>
        public static bool UpdateRecord(string tblName, string dbName, string values, string fields, string cField, string cValue)
        {
            string path = Application.StartupPath + @"\" + dbName + @"\" + tblName;
            if (dbName == null || !File.Exists(path + ".fdb"))
                return false;

            string[] lines = File.ReadAllLines(path + ".fdb");
            string[] header = lines[0].Split(new char[] { '├', '┤', '│' },
                StringSplitOptions.RemoveEmptyEntries);
            // This is -1 when cField is null, but the null check below short-circuits before the
            // index is used.
            int fieldIndex = Array.IndexOf(header, cField);
            for (int i = 1; i < lines.Length; i++)
            {
                string[] fieldValues = lines[i].Split(new char[] { '└', '┘', '│' },
                    StringSplitOptions.RemoveEmptyEntries);
                if (cField == null || fieldValues[fieldIndex].Trim() == cValue.Trim())
                    lines[i] = BuildRecord(header, values, fields, fieldValues);
            }
            // The whole file is written to .tmp and copied over the .fdb, the same replace step
            // DeleteRecord uses.
            File.WriteAllText(path + ".tmp", string.Join(Environment.NewLine, lines));
            File.Copy(path + ".tmp", path + ".fdb", true);
            File.Delete(path + ".tmp");
            return true;
        }
        // values: the non-empty pieces, one for each of fields (or of header when fields is null);
        // a header field with no value keeps its old one, or gets ■ in a new record.
        static string BuildRecord(string[] header, string values, string fields, string[] oldValues)
        {
            // On update with header [id,name], fields name, values Bob and old values [7, Ann], id
            // is not among the names and keeps 7, while name takes Bob, giving └7│Bob┘.
            string[] valueArray = values.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] names = fields == null ? header : fields.Split(',');
            string[] record = new string[header.Length];
            for (int i = 0; i < header.Length; i++)
            {
                int v = Array.IndexOf(names, header[i]);
                record[i] = v > -1 ? valueArray[v] : oldValues == null ? "■" : oldValues[i];
            }
            return "└" + string.Join("│", record) + "┘";
        }
        /// <summary>
        /// Loads a whole table into a DataTable with one string column per header name and turns ■
        /// back into an empty string. Returns null when no database is in use or the file is
        /// missing.
        /// </summary>
        public static DataTable SelectRecord(string tblName, string dbName)
        {
            if (dbName == null || !File.Exists(Application.StartupPath + @"\" + dbName + @"\" +
                tblName + ".fdb"))
                return null;

            FileStream fs = new FileStream(
                Application.StartupPath + @"\" + dbName + @"\" + tblName + ".fdb",
                FileMode.Open, FileAccess.Read, FileShare.Read, 10000, FileOptions.Asynchronous);

            StreamReader sr = new StreamReader(fs);
            string[] fields = sr.ReadLine().Split(new char[] { '├', '┤', '│' },
                StringSplitOptions.RemoveEmptyEntries);

            DataTable SonuÇ = new DataTable();

            for (int i = 0; i < fields.Length; i++)
            {
                SonuÇ.Columns.Add(new System.Data.DataColumn(fields[i], typeof(string)));
            }

            object[] itemArray = new object[fields.Length];
            while (!sr.EndOfStream)
            {
                string[] values = sr.ReadLine().Split(new char[] { '└', '┘', '│' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < fields.Length; i++)
                {
                    if (values[i] != "■")
                        itemArray[i] = values[i];
                    else
                        itemArray[i] = "";
                }
                DataRow drSonuÇ = SonuÇ.NewRow();
                drSonuÇ.ItemArray = itemArray;
                SonuÇ.Rows.Add(drSonuÇ);
            }
            sr.Close();
            fs.Close();
            return SonuÇ;
        }
    }
}

/// <summary>
/// Static map from string keys to int values. The field has no initializer, so it is null until
/// some code assigns it.
/// </summary>
class CounterRegistry
{
    internal static Dictionary<string, int> Entries;
}
