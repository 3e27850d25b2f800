/*
 * Writes a SQLite database, or chosen tables from it, as a SQL script, and runs such a script back
 * in. DumpToWriter drives the dump: it checks the connection and picks database and table names.
 * For each table it writes the stored CREATE statement and one INSERT per row, then views, indexes
 * and triggers read from sqlite_master. Bits of the Options field, together with the base class's
 * IncludeSchema, IncludeData, IncludeDrop and IncludeHeader settings, choose which parts appear.
 * Names pass through SQLiteUtils quoting, and SupportsSchema chooses QuoteName over QuoteIfNeed.
 */
namespace Devart.Data.SQLite
{
    using Devart.Common;
    using Devart.Common.Devart.Data.SQLite1141465;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Data;
    using System.IO;
    using System.Text;

    [DesignerSerializer("Devart.Data.SQLite.Design.SQLiteDumpSerializer, Devart.Data.SQLite.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"), ToolboxItem(true), LocalizedDescription("DbDump_Description"), Designer("Devart.Data.SQLite.Design.SQLiteDumpDesigner, Devart.Data.SQLite.Design"), DesignTimeVisible(true)]
    internal class SQLiteDump : DbDump
    {
        /// <summary>
        /// Bit set that picks the dump parts: in DumpToWriter ReadOnly gates tables, ReadWrite
        /// views, Create indexes and Uri triggers, while None writes nothing at all.
        /// </summary>
        private OpenFlags options = OpenFlags.ReadOnly;
        private string databaseName = "main";

        /// <summary>
        /// Defaults to tables only; views, indexes and triggers stay out until their flags are
        /// added to Options.
        /// </summary>
        public SQLiteDump()
        {
            this.options = OpenFlags.ReadOnly;
        }

        /// <summary>
        /// Rejects a null connection up front, after the parameterless constructor has set the
        /// default Options.
        /// </summary>
        public SQLiteDump(SQLiteConnection connection) : this()
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            this.Connection = connection;
        }

        /// <summary>
        /// Typed view of the base connection; the cast throws if the base holds a connection of
        /// another type.
        /// </summary>
        public new SQLiteConnection Connection
        {
            get
            {
                return (SQLiteConnection) base.Connection;
            }
            set
            {
                base.Connection = value;
            }
        }

        /// <summary>
        /// Null is stored as the empty string, so the getter never returns null and an empty name
        /// selects all databases.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return this.databaseName;
            }
            set
            {
                if (value == null)
                {
                    this.databaseName = "";
                }
                else
                {
                    this.databaseName = value;
                }
            }
        }

        public override string OutputPrefix
        {
            get
            {
                return base.OutputPrefix;
            }
            set
            {
                base.OutputPrefix = value;
            }
        }

        public override string OutputSuffix
        {
            get
            {
                return base.OutputSuffix;
            }
            set
            {
                base.OutputSuffix = value;
            }
        }

        public OpenFlags Options
        {
            get
            {
                return this.options;
            }
            set
            {
                this.options = value;
            }
        }

        /// <summary>
        /// UTF-16 when the connection reports UTF-16, otherwise the system default encoding, which
        /// is also used when no connection is set.
        /// </summary>
        protected override Encoding ScriptEncoding
        {
            get
            {
                if ((this.Connection != null) && this.Connection.GetUtf16())
                {
                    return Encoding.Unicode;
                }
                return Encoding.Default;
            }
        }

        /// <summary>
        /// Writes the whole dump; CheckConnection runs before anything is written.
        /// </summary>
        protected override void DumpToWriter(TextWriter writer)
        {
            this.CheckConnection();
            // With Options equal to None nothing is written, not even the header.
            if (this.Options != OpenFlags.None)
            {
                if (this.IncludeHeader())
                {
                    this.DumpHeader(writer);
                }
                string[] databaseNames = string.IsNullOrEmpty(this.databaseName) ? this.GetDatabaseNames() : new string[] { this.databaseName };
                // Schemas already given an ATTACH statement, so each schema is attached at most
                // once.
                ArrayList list = new ArrayList();
                List<string> formattedTableNames = new List<string>();
                // With no explicit table list, every table of every chosen database is taken,
                // already in quoted db.table form from GetTableNames.
                if (this.TablesList.Count == 0)
                {
                    foreach (string name in databaseNames)
                    {
                        formattedTableNames.AddRange(this.GetTableNames(name));
                    }
                }
                else
                {
                    foreach (string tableName in this.TablesList)
                    {
                        formattedTableNames.Add(tableName);
                    }
                    // User-given names are quoted part by part to match the form GetTableNames
                    // produces, e.g. aux.orders becomes QuoteName(aux) + "." + QuoteName(orders)
                    // and a bare orders becomes QuoteName(orders); only the first two
                    // dot-separated parts are kept. Without SupportsSchema the names stay as
                    // given.
                    if (this.SupportsSchema())
                    {
                        int index = 0;
                        while (index < formattedTableNames.Count)
                        {
                            string[] parts = formattedTableNames[index].Split(new char[] { '.' });
                            if (parts.Length <= 1)
                            {
                                formattedTableNames[index] = SQLiteUtils.QuoteName(formattedTableNames[index]);
                            }
                            else
                            {
                                formattedTableNames[index] = SQLiteUtils.QuoteName(parts[0]) + "." + SQLiteUtils.QuoteName(parts[1]);
                            }
                            index++;
                        }
                    }
                }
                // Each name is split back into schema and table and unquoted before it is used in
                // schema lookups and statements.
                if ((this.Options & OpenFlags.ReadOnly) == OpenFlags.ReadOnly)
                {
                    int position = 0;
                    while (position < formattedTableNames.Count)
                    {
                        string table = formattedTableNames[position];
                        if (table != "")
                        {
                            string schema;
                            string fullName = table;
                            char[] separator = new char[] { '.' };
                            string[] nameParts = fullName.Split(separator);
                            // A name without a dot takes DatabaseName as its schema; if that is
                            // empty too, the schema becomes main below.
                            if (nameParts.Length <= 1)
                            {
                                schema = this.databaseName;
                            }
                            else
                            {
                                schema = SQLiteUtils.UnQuoteName(nameParts[0]);
                                table = nameParts[1];
                            }
                            table = SQLiteUtils.UnQuoteName(table);
                            if (SQLiteUtils.StringIsNullOrEmpty(schema))
                            {
                                schema = "main";
                            }
                            // Structure is written before data, so each CREATE TABLE precedes its
                            // INSERTs in the script.
                            if (this.IncludeSchema())
                            {
                                // When drops are off, a schema gets its ATTACH line the first time
                                // it appears; DumpAttach itself writes nothing for main.
                                if (!this.IncludeDrop() && !list.Contains(schema))
                                {
                                    list.Add(schema);
                                    this.DumpAttach(schema, writer);
                                }
                                this.DumpTableStructure(schema, table, writer);
                                writer.Write('\n');
                            }
                            if (this.IncludeData())
                            {
                                this.DumpTableData(schema, table, writer);
                            }
                        }
                        position++;
                    }
                }
                // Views, indexes and triggers follow all tables, so the tables they refer to are
                // created earlier in the script. Views are taken per database without regard to
                // the table list, while indexes and triggers are filtered by it.
                if (this.IncludeSchema() && ((this.Options & OpenFlags.ReadWrite) == OpenFlags.ReadWrite))
                {
                    this.DumpViews(writer, databaseNames);
                }
                if (this.IncludeSchema() && ((this.Options & OpenFlags.Create) == OpenFlags.Create))
                {
                    this.DumpIndexes(writer, databaseNames, formattedTableNames);
                }
                if (this.IncludeSchema() && ((this.Options & OpenFlags.Uri) == OpenFlags.Uri))
                {
                    this.DumpTriggers(writer, databaseNames, formattedTableNames);
                }
            }
        }

        /// <summary>
        /// Emits the stored CREATE VIEW text of each non-system view in each database, optionally
        /// preceded by DROP VIEW IF EXISTS. The database name is bracket-quoted with ] doubled, so
        /// my]db becomes [my]]db].
        /// </summary>
        private void DumpViews(TextWriter writer, string[] databaseNames)
        {
            foreach (string database in databaseNames)
            {
                using (SQLiteCommand command = new SQLiteCommand("", this.Connection))
                {
                    command.CommandText = "SELECT tbl_name, sql FROM [" + database.Replace("]", "]]") + "].sqlite_master WHERE [type] LIKE 'view' AND tbl_name NOT LIKE 'sqlite_%'";
                    using (SQLiteDataReader reader = command.ExecuteSQLiteReader())
                    {
                        while (reader.Read())
                        {
                            string viewName = reader.GetString(0);
                            if (this.IncludeDrop())
                            {
                                writer.Write("DROP VIEW IF EXISTS ");
                                if (this.SupportsSchema())
                                {
                                    writer.Write(SQLiteUtils.QuoteName(database) + "." + SQLiteUtils.QuoteName(viewName));
                                }
                                else
                                {
                                    writer.Write(SQLiteUtils.QuoteIfNeed(database) + "." + SQLiteUtils.QuoteIfNeed(viewName));
                                }
                                writer.Write(";\n");
                            }
                            writer.Write(reader.GetString(1));
                            writer.Write(";\n");
                            writer.Write("\n");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like DumpViews but for indexes, and only for indexes whose table is in the dumped
        /// list. The query drops rows with null sql, which sqlite_master holds for automatically
        /// created indexes.
        /// </summary>
        private void DumpIndexes(TextWriter writer, string[] databaseNames, List<string> tableNames)
        {
            foreach (string database in databaseNames)
            {
                using (SQLiteCommand command = new SQLiteCommand("", this.Connection))
                {
                    command.CommandText = "SELECT name, tbl_name, sql FROM [" + database.Replace("]", "]]") + "].sqlite_master WHERE [type] LIKE 'index' AND tbl_name NOT LIKE 'sqlite_%' AND sql IS NOT NULL";
                    using (SQLiteDataReader reader = command.ExecuteSQLiteReader())
                    {
                        while (reader.Read())
                        {
                            string indexName = reader.GetString(0);
                            string item = reader.GetString(1);
                            // The owning table counts as dumped if the list holds it bare,
                            // double-quoted, as db.table or as "db"."table"; for table t in main,
                            // a list entry "main"."t" matches the fourth form.
                            if ((!tableNames.Contains(item) && !tableNames.Contains("\"" + item + "\"")) && !tableNames.Contains(database + "." + item) && !tableNames.Contains(string.Concat(new object[] { "\"", database, "\".\"", item, "\"" })))
                            {
                                continue;
                            }
                            if (this.IncludeDrop())
                            {
                                writer.Write("DROP INDEX IF EXISTS ");
                                if (this.SupportsSchema())
                                {
                                    writer.Write(SQLiteUtils.QuoteName(database) + "." + SQLiteUtils.QuoteName(indexName));
                                }
                                else
                                {
                                    writer.Write(SQLiteUtils.QuoteIfNeed(database) + "." + SQLiteUtils.QuoteIfNeed(indexName));
                                }
                                writer.Write(";\n");
                            }
                            writer.Write(reader.GetString(2));
                            writer.Write(";\n");
                            writer.Write("\n");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same selection and output as DumpIndexes but for triggers; this query has no sql IS NOT
        /// NULL filter.
        /// </summary>
        private void DumpTriggers(TextWriter writer, string[] databaseNames, List<string> tableNames)
        {
            foreach (string database in databaseNames)
            {
                using (SQLiteCommand command = new SQLiteCommand("", this.Connection))
                {
                    command.CommandText = "SELECT name, tbl_name, sql FROM [" + database.Replace("]", "]]") + "].sqlite_master WHERE [type] LIKE 'trigger' AND tbl_name NOT LIKE 'sqlite_%'";
                    using (SQLiteDataReader reader = command.ExecuteSQLiteReader())
                    {
                        while (reader.Read())
                        {
                            string triggerName = reader.GetString(0);
                            string item = reader.GetString(1);
                            // Same four-spelling match against the dumped table list as in
                            // DumpIndexes.
                            if ((!tableNames.Contains(item) && !tableNames.Contains("\"" + item + "\"")) && !tableNames.Contains(database + "." + item) && !tableNames.Contains(string.Concat(new object[] { "\"", database, "\".\"", item, "\"" })))
                            {
                                continue;
                            }
                            if (this.IncludeDrop())
                            {
                                writer.Write("DROP TRIGGER IF EXISTS ");
                                if (this.SupportsSchema())
                                {
                                    writer.Write(SQLiteUtils.QuoteName(database) + "." + SQLiteUtils.QuoteName(triggerName));
                                }
                                else
                                {
                                    writer.Write(SQLiteUtils.QuoteIfNeed(database) + "." + SQLiteUtils.QuoteIfNeed(triggerName));
                                }
                                writer.Write(";\n");
                            }
                            writer.Write(reader.GetString(2));
                            writer.Write(";\n");
                            writer.Write("\n");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dumps the rows of a SELECT passed in tableName as INSERTs. The text is parsed and
        /// rejected with InvalidOperationException if it reads more than one table, then executed
        /// as rebuilt by the parser. The first parsed table's schema and name become the INSERT
        /// target.
        /// </summary>
        protected override void WriteQueryData(TextWriter writer, string tableName)
        {
            this.CheckConnection();
            SelectStatement2 interpretator = SelectStatement2.Parse(tableName, Devart.Common.ConnectionOptions.All);
            if (interpretator.GetTableHashtable().Count > 1)
            {
                throw new InvalidOperationException(ErrorMessages.GetString("QueryShouldSelectDataFromOneTable"));
            }
            using (SQLiteCommand command = new SQLiteCommand(interpretator.ToString(), this.Connection))
            using (SQLiteDataReader reader = command.ExecuteSQLiteReader())
            {
                this.WriteInserts(reader, interpretator.GetTableHashtable().GetByIndex(0).GetSchemaName(), interpretator.GetTableHashtable().GetByIndex(0).GetTableName(), writer);
            }
        }

        /// <summary>
        /// Loads the script text from the reader into a SQLiteScript bound to this dump's
        /// connection and executes it. The script object is disposed afterwards, while the
        /// connection stays with the dump.
        /// </summary>
        protected override void RunScript(TextReader reader)
        {
            this.CheckConnection();
            using (SQLiteScript script = new SQLiteScript())
            {
                script.Connection = this.Connection;
                script.LoadReader(reader);
                script.Execute();
            }
        }

        private int GetWriterLength(TextWriter writer)
        {
            if (writer is StringWriter)
            {
                return ((StringWriter) writer).GetStringBuilder().Length;
            }
            if (writer is StreamWriter)
            {
                return (int) ((StreamWriter) writer).BaseStream.Length;
            }
            return 0;
        }

        private string[] GetDatabaseNames()
        {
            ArrayList arrayList = new ArrayList();
            using (SQLiteCommand command = this.Connection.CreateSQLiteCommand())
            {
                command.CommandText = "PRAGMA database_list";
                SQLiteDataReader reader = command.ExecuteSQLiteReader();
                while (reader.Read())
                {
                    arrayList.Add(reader.GetString(1));
                }
                reader.Close();
            }
            string[] array = new string[arrayList.Count];
            arrayList.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Lists the non-system tables of one database as db.table strings, with each part quoted
        /// by QuoteName when SupportsSchema holds and by QuoteIfNeed otherwise. DumpToWriter later
        /// splits these strings on the dot.
        /// </summary>
        private List<string> GetTableNames(string database)
        {
            List<string> list = new List<string>();
            using (SQLiteCommand command = this.Connection.CreateSQLiteCommand())
            {
                command.CommandText = "SELECT tbl_name FROM [" + database.Replace("]", "]]") + "].sqlite_master WHERE [type] LIKE 'table' AND tbl_name NOT LIKE 'sqlite_%'";
                using (SQLiteDataReader reader = command.ExecuteSQLiteReader())
                {
                    while (reader.Read())
                    {
                        string name = this.SupportsSchema() ? SQLiteUtils.QuoteName(database) : SQLiteUtils.QuoteIfNeed(database);
                        name = name + ".";
                        name += this.SupportsSchema() ? SQLiteUtils.QuoteName(reader.GetString(0)) : SQLiteUtils.QuoteIfNeed(reader.GetString(0));
                        list.Add(name);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// For a schema other than main, compared case-insensitively, looks up the schema's file in
        /// the catalogs collection and writes ATTACH DATABASE with that file under the schema's
        /// name. The file is used only when exactly one catalog row matches and its Description is
        /// non-empty; otherwise no ATTACH is written.
        /// </summary>
        private void DumpAttach(string database, TextWriter writer)
        {
            if (string.Compare(database, "main", true) != 0)
            {
                DataTable schema = this.Connection.GetSchema("catalogs", new string[] { database });
                string fileName = null;
                if (schema.Rows.Count == 1)
                {
                    fileName = schema.Rows[0]["Description"] as string;
                }
                if (this.IncludeDrop())
                {
                    writer.Write("DETACH DATABASE ");
                    if (this.SupportsSchema())
                    {
                        writer.Write(SQLiteUtils.QuoteName(database));
                    }
                    else
                    {
                        writer.Write(SQLiteUtils.QuoteIfNeed(database));
                    }
                    writer.Write("\n");
                }
                if (!SQLiteUtils.StringIsNullOrEmpty(fileName))
                {
                    writer.Write("ATTACH DATABASE \"" + fileName + "\" AS ");
                    if (this.SupportsSchema())
                    {
                        writer.Write(SQLiteUtils.QuoteName(database));
                    }
                    else
                    {
                        writer.Write(SQLiteUtils.QuoteIfNeed(database));
                    }
                    writer.Write(";\n");
                }
            }
        }

        /// <summary>
        /// Writes the stored CREATE TABLE text from the tables schema collection, optionally
        /// preceded by DROP TABLE IF EXISTS; when the lookup does not return exactly one row,
        /// nothing is written.
        /// </summary>
        private void DumpTableStructure(string database, string tableName, TextWriter writer)
        {
            DataTable schema = this.Connection.GetSchema("tables", new string[] { database, tableName });
            if (schema.Rows.Count == 1)
            {
                if (this.IncludeDrop())
                {
                    writer.Write("DROP TABLE IF EXISTS ");
                    if (this.SupportsSchema())
                    {
                        writer.Write(SQLiteUtils.QuoteName(database) + "." + SQLiteUtils.QuoteName(tableName));
                    }
                    else
                    {
                        writer.Write(SQLiteUtils.QuoteIfNeed(database) + "." + SQLiteUtils.QuoteIfNeed(tableName));
                    }
                    writer.Write(";\n");
                }
                writer.Write(schema.Rows[0]["SQL"]);
                writer.Write(";\n");
            }
        }

        /// <summary>
        /// Reads the whole table through a TableDirect command named db.table and writes its rows
        /// as INSERTs; KeyInfo asks the reader for key column metadata as well.
        /// </summary>
        private void DumpTableData(string database, string tableName, TextWriter writer)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand command = this.Connection.CreateSQLiteCommand();
            command.CommandType = CommandType.TableDirect;
            if (this.SupportsSchema())
            {
                command.CommandText = SQLiteUtils.QuoteName(database) + "." + SQLiteUtils.QuoteName(tableName);
            }
            else
            {
                command.CommandText = SQLiteUtils.QuoteIfNeed(database) + "." + SQLiteUtils.QuoteIfNeed(tableName);
            }
            try
            {
                reader = command.ExecuteSQLiteReader(CommandBehavior.KeyInfo);
                // A blank line follows a table's INSERTs only when at least one row was written.
                if (this.WriteInserts(reader, database, tableName, writer) > 0L)
                {
                    writer.Write("\n");
                }
            }
            finally
            {
                // The reader and command are released even when reading or writing throws.
                if (reader != null)
                {
                    reader.Close();
                }
                command.Dispose();
            }
        }

        /// <summary>
        /// Writes one INSERT per remaining reader row and returns the row count. The target is
        /// db.table when a database is given, else the table alone. Values come from
        /// FormatSqlLiteral by each column's DbType, with NULL for database nulls, so a row (1,
        /// null) in t of main gives INSERT INTO main.t VALUES (literal of 1, NULL); with quoting
        /// chosen by SupportsSchema.
        /// </summary>
        private long WriteInserts(SQLiteDataReader reader, string database, string tableName, TextWriter writer)
        {
            long count = 0L;
            StringBuilder builder = new StringBuilder();
            while (reader.Read())
            {
                count += 1L;
                // The builder is reused across rows and cleared at the start of each one.
                builder.Remove(0, builder.Length);
                builder.Append("INSERT INTO ");
                if (!ConnectionHelper.IsNullOrEmpty(database))
                {
                    if (this.SupportsSchema())
                    {
                        builder.Append(SQLiteUtils.QuoteName(database) + "." + SQLiteUtils.QuoteName(tableName));
                    }
                    else
                    {
                        builder.Append(SQLiteUtils.QuoteIfNeed(database) + "." + SQLiteUtils.QuoteIfNeed(tableName));
                    }
                }
                else
                {
                    builder.Append(SQLiteUtils.QuoteIfNeed(tableName));
                }
                builder.Append(" VALUES (");
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    DbType type = reader.GetDbType(i);
                    string value = reader.IsDBNull(i) ? "NULL" : SQLiteTypeConverter.FormatSqlLiteral(this.Connection, type, reader.GetValue(i));
                    builder.Append(value).Append(", ");
                }
                // Drops the comma and space left after the last value.
                builder.Remove(builder.Length - 2, 2);
                builder.Append(");\n");
                writer.Write(builder.ToString());
            }
            return count;
        }

        /// <summary>
        /// Writes a block of -- comment lines with two fixed strings, the server version, the
        /// current local time and the data source, so running the script skips the header.
        /// </summary>
        private void DumpHeader(TextWriter writer)
        {
            object[] args = new object[] { "obleZa for SQLite", "5.5.649.0", this.Connection.GetServerVersion(), DateTime.Now, this.Connection.GetDataSource() };
            string str = string.Format("-- {0} {1}\n-- Server version: {2}\n-- Script date {3}\n-- Database: {4}\n", args);
            writer.Write(str);
        }
    }
}
