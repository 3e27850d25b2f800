/*
 * Generates a PostgreSQL SQL script that recreates a database's schemas, objects and table data,
 * and can also run such a script against the connection. WriteScript is the entry point. It resets
 * the collected large-object OIDs and writes a header and session settings. It then resolves the
 * schema list and, optionally, writes roles. Next come DROP statements and CREATE statements in a
 * fixed dependency order, chosen by the Options flags and Mode, and finally large objects. Each
 * Write* method queries the system catalogs or a GetSchema collection for one kind of object and
 * writes DDL, quoting names through PgSqlUtils as QuoteNames requires. Table rows are streamed
 * from a TableDirect reader into INSERT statements, and OID values met on the way are gathered
 * into _oids for WriteLargeObjects. Roles written by WriteRoles are kept in _roles and decide
 * which table grants are written.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Devart.Common;
using Devart.Common.Devart.Data.PostgreSql94180;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// This class provides functionality to back up a PostgreSQL database.
  /// </summary>
  /// <remarks>
  /// Use the methods of this class to create dumps of PostgreSQL databases. The dump includes the SQL queries to recreate the database objects and data.
  /// </remarks>
  [DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlDumpSerializer, Devart.Data.PostgreSql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"), ToolboxItem(true)]
  [Designer("Devart.Data.PostgreSql.Design.PgSqlDumpDesigner, Devart.Data.PostgreSql.Design")]
  [DesignTimeVisible(true)]
  [ResourceKey("DbDump_Description")]
  internal sealed class PgSqlDump : DbDump
  {
    /// <summary>
    /// When set and Mode is not SchemaOnly, WriteTableRow records OID column values and
    /// WriteLargeObjects writes those objects at the end of the script.
    /// </summary>
    private bool _dumpLargeObjects;
    /// <summary>
    /// Either this flag or the Users bit of Options makes WriteScript write roles, and having roles
    /// is what enables the GRANT statements for tables.
    /// </summary>
    private bool _dumpUsers;
    /// <summary>
    /// Read only by WriteTableDesription, which appends a TABLESPACE clause when the catalog gave
    /// the table a tablespace name.
    /// </summary>
    private bool _includeTablespaces;
    /// <summary>
    /// Bit set of object kinds. Every create and drop step in WriteScript is gated on its bit, and
    /// None makes WriteScript stop right after the rights check.
    /// </summary>
    private DumpOptions _dumpType;
    /// <summary>
    /// Large-object OIDs found in OID columns while rows are written, each stored once. The list is
    /// recreated at the start of every WriteScript and consumed by WriteLargeObjects.
    /// </summary>
    private List<int> _oids;
    /// <summary>
    /// Maximum number of bytes per lowrite call in WriteLargeObjects; 0 writes each object in a
    /// single call.
    /// </summary>
    private int _blockSize;
    /// <summary>
    /// Role names as quoted by WriteRoles, which is also how WriteTableAcl quotes grantees before
    /// lookup. It stays null when roles are not dumped, which also turns off the ACL query in
    /// WriteTables.
    /// </summary>
    private Dictionary<string, bool> _roles;
    /// <summary>
    /// 16384; used only as the initial value of _maxLineLength.
    /// </summary>
    private const int _rowsPerInsert = 16 * 1024;
    /// <summary>
    /// When set, WriteTableData groups rows into one INSERT until the running size reaches
    /// MaxLineLength characters.
    /// </summary>
    private bool _useMultiRowInsert;
    /// <summary>
    /// Reads the relacl array of one ordinary table. The placeholders receive the schema and table
    /// names unquoted and passed through EscapeLiteral.
    /// </summary>
    private const string _aclQuery = @"SELECT relacl
FROM pg_class rel
INNER JOIN pg_namespace ns ON relnamespace = ns.oid
WHERE relkind = 'r' AND ns.nspname = '{0}' AND relname = '{1}' ";
    /// <summary>
    /// The DefaultSchema setter keeps this non-null. Empty means every non-system schema is dumped.
    /// </summary>
    private string _defaultSchema = string.Empty;
    /// <summary>
    /// Character threshold at which WriteTableData closes a multi-row INSERT and starts the next
    /// one.
    /// </summary>
    private int _maxLineLength = _rowsPerInsert;

    /// <summary>
    /// Initializes a new instance of the <see cref="PgSqlDump"/> class.
    /// </summary>
    public PgSqlDump()
    {
      // By default, tables with their data and constraints are dumped.
      _dumpType = DumpOptions.Tables | DumpOptions.Constraints;
      _blockSize = 0;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PgSqlDump"/> class with the specified connection.
    /// </summary>
    /// <param name="connection">The connection to back up.</param>
    public PgSqlDump(PgSqlConnection connection) : this()
    {
      // Null is rejected here. The parameterless constructor leaves Connection unset so it can be
      // assigned later.
      if (connection == null)
        throw new ArgumentNullException("connection");
      Connection = connection;
    }

    /// <summary>
    /// Gets or sets the connection to back up.
    /// </summary>
    public new PgSqlConnection Connection
    {
      // The cast throws when the base class holds a connection of another type.
      get { return (PgSqlConnection)base.Connection; }
      set { base.Connection = value; }
    }

    /// <summary>
    /// Gets a value indicating whether the schema is dumped without the data.
    /// </summary>
    public bool HasDataWithoutSchema
    {
      get { return Schema && !Data; }
    }

    /// <summary>
    /// Sets a value indicating whether only the schema is dumped.
    /// </summary>
    public bool SchemaMode
    {
      // Write-only. False selects All, not whatever mode was set before.
      set { base.Mode = value ? DumpMode.SchemaOnly : DumpMode.All; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether large objects are included in the dump.
    /// </summary>
    public bool DumpLargeObjects
    {
      get { return _dumpLargeObjects; }
      set { _dumpLargeObjects = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether users are included in the dump.
    /// </summary>
    public bool DumpUsers
    {
      get { return _dumpUsers; }
      set { _dumpUsers = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether tablespaces are written for tables.
    /// </summary>
    public bool IncludeTablespaces
    {
      get { return _includeTablespaces; }
      set { _includeTablespaces = value; }
    }

    /// <summary>
    /// Gets or sets the schema to back up.
    /// </summary>
    public string DefaultSchema
    {
      get { return _defaultSchema; }
      set
      {
        // Null is stored as empty so that later comparisons with string.Empty and IsNullOrEmpty
        // need no separate null test.
        if (value == null)
        {
          _defaultSchema = string.Empty;
          return;
        }
        _defaultSchema = value;
      }
    }

    public override string HeaderText
    {
      get { return base.HeaderText; }
      set { base.HeaderText = value; }
    }

    public override string ScriptText
    {
      get { return base.ScriptText; }
      set { base.ScriptText = value; }
    }

    /// <summary>
    /// Gets or sets the types of the database objects to back up.
    /// </summary>
    public DumpOptions Options
    {
      get { return _dumpType; }
      set { _dumpType = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the backup includes constraints.
    /// </summary>
    public bool IncludeConstraints
    {
      get { return (Options & DumpOptions.Constraints) == DumpOptions.Constraints; }
      set
      {
        if (value)
          Options = Options | DumpOptions.Constraints;
        else
          Options = Options & ~DumpOptions.Constraints;
      }
    }

    /// <summary>
    /// Gets or sets the size of the blocks in which large objects are written. 0 means one block.
    /// </summary>
    public int BlockSize
    {
      get { return _blockSize; }
      set
      {
        // Negative sizes are rejected. 0 is allowed and means one block per large object.
        if (value < 0)
          throw new ArgumentOutOfRangeException("newBlockSize", value, ExceptionMessages.Format("ArgumentOutOfRangeNegativeValue", "BlockSize"));
        _blockSize = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether several rows are written by one INSERT statement.
    /// </summary>
    public bool UseMultiRowInsert
    {
      get { return _useMultiRowInsert; }
      set { _useMultiRowInsert = value; }
    }

    /// <summary>
    /// Gets or sets the length after which a multi-row INSERT statement is closed.
    /// </summary>
    public int MaxLineLength
    {
      get { return _maxLineLength; }
      // No range check. A value at or below the INSERT header length plus one row closes each
      // multi-row statement after its first row, because the running size starts at the header
      // length plus 2.
      set { _maxLineLength = value; }
    }

    /// <summary>
    /// Gets the character encoding of the dump.
    /// </summary>
    protected override System.Text.Encoding Encoding
    {
      get
      {
        // Mirrors WriteDefaults, which declares a UTF8 (or UNICODE) client_encoding in the same
        // case.
        if (Connection != null && Connection.IsUnicode)
          return System.Text.Encoding.UTF8;

        return EncodingHelper.DefaultEncoding;
      }
    }

    /// <summary>
    /// Writes the dump to the specified instance of the <see cref="TextWriter" /> class.
    /// </summary>
    protected override void WriteScript(TextWriter writer)
    {
      // Reset on every run so that OIDs gathered by an earlier dump are not written again.
      _oids = new List<int>();
      Dictionary<string, string> schemas = new Dictionary<string, string>();

      CheckRights();

      // With no object kinds selected nothing is written, not even the header.
      if (_dumpType == DumpOptions.None)
        return;

      if (GenerateHeader)
        WriteHead(writer);

      // Session settings come before any DDL so the restore runs with the client encoding and
      // string rules the script was written for.
      WriteDefaults(writer);

      // An explicit DefaultSchema that the catalog does not list is still kept, with no comment.
      // Later queries are then limited to that name instead of falling back to all schemas.
      schemas = GetSchemas(_defaultSchema);
      if (!string.IsNullOrEmpty(_defaultSchema) && schemas.Count == 0)
        schemas.Add(_defaultSchema, null);

      // Names are copied to an array because most Write* methods need only the names, while
      // WriteSchemas also needs the comments held in the dictionary.
      string[] schemaNames = new string[schemas.Count];
      int index = 0;
      foreach (string sch in schemas.Keys)
        schemaNames[index++] = sch;

      // Roles are written before any drop or create so that later table grants can name them;
      // otherwise _roles stays null.
      if (_dumpUsers || (_dumpType & DumpOptions.Users) == DumpOptions.Users)
        _roles = WriteRoles(writer);

      // dropObjects turns false once schemas are dropped with CASCADE. That removes every object
      // in them, so the later drop steps are skipped.
      bool dropObjects = true;
      // Drops are written only when the script also recreates objects, so a data-only dump never
      // drops anything.
      if (IncludeDrop && Mode != DumpMode.DataOnly)
      {
        // Languages are dropped before schemas, so they are not affected when dropObjects turns
        // false.
        if ((_dumpType & DumpOptions.Languages) == DumpOptions.Languages && dropObjects)
          WriteDropLanguages(writer);

        if ((_dumpType & DumpOptions.Schemas) == DumpOptions.Schemas && dropObjects)
        {
          WriteDropSchemas(writer, schemaNames);
          dropObjects = false;
        }

        if ((_dumpType & DumpOptions.Aggregates) == DumpOptions.Aggregates && dropObjects)
          WriteDropAggregates(writer);

        // When tables are dumped, DROP TABLE ... CASCADE takes their triggers with it, so only the
        // trigger functions are dropped here.
        if ((_dumpType & DumpOptions.Triggers) == DumpOptions.Triggers && dropObjects)
        {
          if ((_dumpType & DumpOptions.Tables) != DumpOptions.Tables)
            WriteDropTriggers(writer, schemaNames);
          WriteDropFunctions(writer, schemaNames, true);
        }

        if ((_dumpType & DumpOptions.Functions) == DumpOptions.Functions && dropObjects)
          WriteDropFunctions(writer, schemaNames, false);

        if ((_dumpType & DumpOptions.Views) == DumpOptions.Views && dropObjects)
          WriteDropViews(writer, schemaNames);

        // Foreign keys are dropped before tables so that the tables can be dropped in any order.
        if ((_dumpType & DumpOptions.Constraints) == DumpOptions.Constraints && dropObjects)
          WriteDropForeignKeys(writer, schemaNames);

        if ((_dumpType & DumpOptions.Tables) == DumpOptions.Tables && dropObjects)
          WriteDropTables(writer, schemaNames);

        if ((_dumpType & DumpOptions.Types) == DumpOptions.Types && dropObjects)
          WriteDropTypes(writer, schemaNames);

        if ((_dumpType & DumpOptions.Domains) == DumpOptions.Domains && dropObjects)
          WriteDropDomains(writer, schemaNames);

        if ((_dumpType & DumpOptions.Sequences) == DumpOptions.Sequences && dropObjects)
          WriteDropSequences(writer, schemaNames);

        // Indexes are dropped on their own only when tables are not, because dropping a table
        // removes its indexes.
        if ((_dumpType & DumpOptions.Indexes) == DumpOptions.Indexes && (_dumpType & DumpOptions.Tables) != DumpOptions.Tables && dropObjects)
          WriteDropIndexes(writer, schemaNames);
      }

      // Creation follows dependencies. First languages and schemas, then domains and types used by
      // columns, then tables with their rows and sequences. After them come functions, trigger
      // functions with triggers, aggregates and column defaults, then constraints, indexes and
      // finally views.
      if (Mode != DumpMode.DataOnly)
      {
        if ((_dumpType & DumpOptions.Languages) == DumpOptions.Languages)
          WriteLanguages(writer);

        if ((_dumpType & DumpOptions.Schemas) == DumpOptions.Schemas)
          WriteSchemas(writer, schemas);

        if ((_dumpType & DumpOptions.Domains) == DumpOptions.Domains)
          WriteDomains(writer, schemaNames);

        if ((_dumpType & DumpOptions.Types) == DumpOptions.Types)
          WriteTypes(writer, schemaNames);

        if ((_dumpType & DumpOptions.Tables) == DumpOptions.Tables)
          WriteTables(writer, schemaNames);

        // Sequences are also written for a tables-only dump; WriteSequences then keeps only the
        // sequences tied to the selected tables.
        if ((_dumpType & DumpOptions.Sequences) == DumpOptions.Sequences || (_dumpType & DumpOptions.Tables) == DumpOptions.Tables)
          WriteSequences(writer, schemaNames);

        // Trigger functions are excluded from this pass and written with the triggers below, so
        // each function appears once, ahead of the triggers that call it.
        if ((_dumpType & DumpOptions.Functions) == DumpOptions.Functions)
          WriteFunctions(writer, schemaNames, false);

        if ((_dumpType & DumpOptions.Triggers) == DumpOptions.Triggers)
        {
          WriteFunctions(writer, schemaNames, true);
          WriteTriggers(writer, schemaNames);
        }

        if ((_dumpType & DumpOptions.Aggregates) == DumpOptions.Aggregates)
          WriteAggregates(writer, schemaNames);

        // Defaults are set only after sequences and functions exist, because a default can call
        // nextval or a user function.
        if ((_dumpType & DumpOptions.Tables) == DumpOptions.Tables)
          WriteDefaultValues(writer, schemaNames);

        // Constraints follow the table rows, so foreign keys and checks are added after all data
        // is inserted.
        if ((_dumpType & DumpOptions.Constraints) == DumpOptions.Constraints)
          WriteConstraints(writer, schemaNames);

        if ((_dumpType & DumpOptions.Indexes) == DumpOptions.Indexes)
          WriteIndexes(writer, schemaNames);

        if ((_dumpType & DumpOptions.Views) == DumpOptions.Views)
          WriteViews(writer, schemaNames);
      }
      else if ((_dumpType & DumpOptions.Tables) == DumpOptions.Tables)
        WriteTables(writer, schemaNames);

      // Large objects come last because _oids is filled only while WriteTables writes rows.
      if (Mode != DumpMode.SchemaOnly && DumpLargeObjects)
        WriteLargeObjects(writer);
    }

    /// <summary>
    /// Writes the data returned by the specified query to the specified instance of the <see cref="TextWriter" /> class.
    /// </summary>
    protected override void WriteQueryData(TextWriter writer, string query)
    {
      CheckRights();
      // The query is parsed only to find its table. A query over several tables is rejected
      // because every INSERT needs a single target.
      SelectStatement statement = SelectStatement.Parse(query, SqlDialect.PostgreSql);
      if (statement.Tables.Count > 1)
        throw new InvalidOperationException(ExceptionMessages.Format("QueryShouldSelectDataFromOneTable"));

      // SequentialAccess streams the rows. The reader's own schema table has no identitymode
      // column, so every column is written and no column list is generated.
      using (PgSqlDataReader reader = new PgSqlCommand(statement.ToString(), Connection).ExecuteDataReader(CommandBehavior.SequentialAccess))
      {
        WriteTableData(reader, writer, statement.Tables[0].Schema, statement.Tables[0].Name, reader.GetSchemaTable());
      }
    }

    /// <summary>
    /// Executes the script read from the specified instance of the <see cref="TextReader" /> class.
    /// </summary>
    protected override void ExecuteScript(TextReader reader)
    {
      CheckRights();
      // The script runs on the dump's connection, and its progress events are forwarded through
      // OnScriptProgress while Execute runs.
      using (PgSqlScript script = new PgSqlScript())
      {
        script.Connection = Connection;
        script.SetReader(reader);
        script.Progress += new ScriptProgressHandler(OnScriptProgress);
        script.Execute();
      }
    }

    /// <summary>
    /// Wraps each script progress event in ServerMessageArgs and raises Progress only when it has
    /// subscribers.
    /// </summary>
    private void OnScriptProgress(object sender, ScriptProgressEventArgs args)
    {
      if (Progress != null)
        Progress(this, new ServerMessageArgs(args));
    }

    /// <summary>
    /// Writes the dump to the specified file.    
    /// </summary>
    /// <param name="fileName">
    /// The file with the fileName name to save the backup.
    /// </param>
    [Obsolete]
    public void SaveToFile(string fileName)
    {
      // The script is generated through BackupDataBase only when ScriptText is still empty;
      // existing text is saved as it is.
      if (ConnectionStringHelper.StringIsEmpty(ScriptText))
        BackupDataBase();

      // FileMode.CreateNew makes the call throw when the file already exists instead of
      // overwriting it.
      using (FileStream file = new FileStream(fileName, FileMode.CreateNew))
      {
        // The text is written in StreamWriter's default UTF-8, not in the Encoding property of
        // this class.
        StreamWriter writer = new StreamWriter(file);
        writer.Write(ScriptText);

        writer.Flush();
        file.Flush();
        file.Close();
      }
    }

    /// <summary>
    /// Loads the dump from the specified file.
    /// </summary>
    /// <param name="fileName">
    ///  The file with the fileName name to read from.
    /// </param>
    [Obsolete]
    public void LoadFromFile(string fileName)
    {
      // The whole file is read into ScriptText; nothing is executed here.
      using (FileStream file = new FileStream(fileName, FileMode.Open))
      {
        StreamReader reader = new StreamReader(file);
        ScriptText = reader.ReadToEnd();
      }
    }

    /// <summary>
    /// Writes SQL comment lines holding a fixed tool name and number, the server version, the
    /// current local time, the server host and the database name.
    /// </summary>
    private void WriteHead(TextWriter writer)
    {
      string header = string.Format(
        "-- {0} {1}\n" +
        "-- Server version: {2}\n" +
        "-- Script date {3}\n" +
        "-- Server: {4}\n" +
        "-- Database: {5}\n",
        "obleZa for PostgreSQL",
        "7.5.649.0",
        Connection.ServerVersion,
        DateTime.Now,
        Connection.Server,
        Connection.Database
        );

      writer.Write(header);
    }

    /// <summary>
    /// Writes the SET statements that shape how the rest of the script is parsed on restore.
    /// </summary>
    private void WriteDefaults(TextWriter writer)
    {
      writer.Write("\n");

      string clientEncoding;
      // For Unicode connections the encoding name depends on the server: 08.01 or later gets UTF8,
      // older servers get UNICODE. Other connections reuse the connection's own client encoding,
      // and an empty one writes no SET.
      if (Connection.IsUnicode)
      {
        if (Connection.GetPlugin().ServerVersion.CompareTo("08.01") >= 0)
          clientEncoding = "UTF8";
        else
          clientEncoding = "UNICODE";
      }
      else
        clientEncoding = Connection.ClientEncoding;
    
      if (!string.IsNullOrEmpty(clientEncoding))
        writer.Write("SET client_encoding = '{0}';\n", clientEncoding);

      // With standard_conforming_strings off, backslashes in ordinary literals act as escapes on
      // restore. check_function_bodies off lets function bodies refer to objects created later in
      // the script.
      writer.Write("SET standard_conforming_strings = off;\n");
      writer.Write("SET check_function_bodies = false;\n");
      writer.Write("SET client_min_messages = warning;\n");
      writer.Write("SET escape_string_warning = off;\n");
      writer.Write("SET default_tablespace = '';\n");
      writer.Write("SET default_with_oids = false;\n");
    }

    /// <summary>
    /// Doubles single quotes so a name can be placed inside a SQL literal; for example a'b becomes
    /// a''b. Null stays null.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
      return value == null ? null : value.Replace("'", "''");
    }

    #region Data

    /// <summary>
    /// For each schema, builds the list of tables, then opens each one with a TableDirect reader to
    /// write CREATE TABLE, its grants and its rows in a single pass.
    /// </summary>
    private void WriteTables(TextWriter writer, string[] schemas)
    {
      ArrayList fNames = new ArrayList();
      TableInfo[] tables = null;

      foreach (string sch in schemas)
      {
        // With no Objects, every ordinary table of the schema is dumped. Catalog names are quoted
        // here, with each dotted part quoted separately.
        if (Objects.Count == 0)
        {
          tables = GetTables(sch);

          for (int i = 0; i < tables.Length; i++)
          {
            string[] arrTblName = tables[i].Name.Split('.');
            if (arrTblName.Length <= 1)
              if (QuoteNames)
                tables[i].Name = PgSqlUtils.QuoteName(tables[i].Name);
              else
                tables[i].Name = PgSqlUtils.QuoteIfNeed(tables[i].Name);
            else if (QuoteNames)
              tables[i].Name = string.Concat(PgSqlUtils.QuoteName(arrTblName[0]), ".", PgSqlUtils.QuoteName(arrTblName[1]));
            else
              tables[i].Name = string.Concat(PgSqlUtils.QuoteIfNeed(arrTblName[0]), ".", PgSqlUtils.QuoteIfNeed(arrTblName[1]));
          }
        }
        else
        {
          // With Objects, the list follows Objects in order. The catalog rows of this schema only
          // supply schema, tablespace, comment and OID flag.
          TableInfo[] tablesDescription = GetTables(sch);
          tables = new TableInfo[Objects.Count];
          for (int i = 0; i < Objects.Count; i++)
          {
            // An entry is either schema.table or table alone. With more dots, only the first two
            // parts are used.
            string[] arrTblName = Objects[i].Split('.');
            TableInfo tab;

            if (arrTblName.Length == 1)
              if (QuoteNames)
                tab = new TableInfo(PgSqlUtils.QuoteName(Objects[i]), string.Empty);
              else
                tab = new TableInfo(PgSqlUtils.QuoteIfNeed(Objects[i]), string.Empty);
            else if (QuoteNames)
              tab = new TableInfo(string.Concat(PgSqlUtils.QuoteName(arrTblName[0]), ".", PgSqlUtils.QuoteName(arrTblName[1])), string.Empty);
            else
              tab = new TableInfo(string.Concat(PgSqlUtils.QuoteIfNeed(arrTblName[0]), ".", PgSqlUtils.QuoteIfNeed(arrTblName[1])), string.Empty);

            // Tablespace, comment and OID flag are copied from the catalog row whose name equals
            // the last dotted part.
            foreach (TableInfo descriptionTab in tablesDescription)
              if (descriptionTab.Name == arrTblName[arrTblName.Length - 1])
              {
                tab.Schema = descriptionTab.Schema;
                tab.Tablespace = descriptionTab.Tablespace;
                tab.Description = descriptionTab.Description;
                tab.HasOids = descriptionTab.HasOids;
                break;
              }
            tables[i] = tab;
          }
        }
        
        for (int j = 0; j < tables.Length; j++)
        {
          string table = tables[j].Name;
          // Blank names mark entries that were already handled.
          if (table == "")
            continue;
          string[] arrTblName = table.Split('.');

          using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
          {

            // A qualified entry is used only while its unquoted schema part equals the current
            // schema. An unqualified entry is read from the current schema.
            if (arrTblName.Length > 1)
            {
              if (PgSqlUtils.UnQuoteName(arrTblName[0]) != sch)
                continue;
              command.CommandText = table;
              tables[j].Name = string.Empty;
            }
            else if (QuoteNames)
              command.CommandText = PgSqlUtils.QuoteName(sch) + "." + table;
            else
              command.CommandText = PgSqlUtils.QuoteIfNeed(sch) + "." + table;

            // TableDirect reads the whole table named by CommandText.
            command.CommandType = CommandType.TableDirect;

            try
            {
              DataTable columns = null;
              string acl = null;
              // Column details come from the Columns collection whenever the schema is written. On
              // servers 10.00 or later they are also fetched for data-only runs, because
              // WriteTableData needs identitymode to leave identity columns out.
              if (Schema || string.Compare(Connection.GetPlugin().ServerVersion, "10.00") >= 0)
                columns = Connection.GetSchema("Columns", new string[] { sch, arrTblName.Length > 1 ? arrTblName[1] : arrTblName[0] });
              // Grants are read only when the schema is written and roles were dumped, because
              // WriteTableAcl writes grants only for those roles.
              if (Schema && _roles != null && _roles.Count > 0)
              {
                using (PgSqlDataReader reader = new PgSqlCommand(string.Format(_aclQuery, EscapeLiteral(PgSqlUtils.UnQuoteName(sch)),
                  EscapeLiteral(PgSqlUtils.UnQuoteName(arrTblName.Length > 1 ? arrTblName[1] : arrTblName[0]))), Connection).ExecuteDataReader())
                {
                  if (reader.Read())
                    acl = reader.GetString(0);
                }
              }
              // KeyInfo supplies the IsKey and IsUnique flags that decide NOT NULL. SchemaOnly
              // avoids fetching rows when no data is wanted, and SequentialAccess streams them
              // otherwise.
              CommandBehavior behavior = CommandBehavior.KeyInfo;
              if (!Data)
                behavior |= CommandBehavior.SchemaOnly;
              else
                behavior |= CommandBehavior.SequentialAccess;
              using (PgSqlDataReader reader = command.ExecuteDataReader(behavior))
              {
                DataTable schemaTable = reader.GetSchemaTable();
                // The reader's schema table is extended with catalog details. Rows are matched by
                // position, so both sources must list the columns in the same order, and the
                // Columns collection needs at least as many rows.
                if ((Schema || string.Compare(Connection.GetPlugin().ServerVersion, "10.00") >= 0) && schemaTable.Rows.Count > 0)
                {
                  schemaTable.Columns.Add("sername");
                  schemaTable.Columns.Add("serschema");
                  schemaTable.Columns.Add("identitymode");
                  schemaTable.Columns.Add("defaultvalue");
                  schemaTable.Columns.Add("typename");
                  schemaTable.Columns.Add("length", typeof(int));
                  schemaTable.Columns.Add("datetimelength", typeof(int));
                  schemaTable.Columns.Add("precision", typeof(int));
                  schemaTable.Columns.Add("scale");
                  schemaTable.Columns.Add("isarray", typeof(Boolean));
                  schemaTable.Columns.Add("comment");
                  for (int i = 0; i < schemaTable.Rows.Count; i++)
                  {
                    schemaTable.Rows[i]["ColumnSize"] = columns.Rows[i]["length"];
                    schemaTable.Rows[i]["length"] = columns.Rows[i]["length"];
                    schemaTable.Rows[i]["datetimelength"] = columns.Rows[i]["datetimelength"];
                    schemaTable.Rows[i]["typename"] = columns.Rows[i]["typename"];
                    schemaTable.Rows[i]["serschema"] = columns.Rows[i]["serschema"];
                    schemaTable.Rows[i]["sername"] = columns.Rows[i]["sername"];
                    schemaTable.Rows[i]["identitymode"] = columns.Rows[i]["identitymode"];
                    schemaTable.Rows[i]["defaultvalue"] = columns.Rows[i]["defaultvalue"];
                    schemaTable.Rows[i]["precision"] = columns.Rows[i]["precision"];
                    schemaTable.Rows[i]["scale"] = columns.Rows[i]["scale"];
                    schemaTable.Rows[i]["isarray"] = columns.Rows[i]["isarray"];
                    schemaTable.Rows[i]["comment"] = columns.Rows[i]["comment"];
                  }
                }
                if (Schema)
                {
                  string baseSchemaName = (_defaultSchema == string.Empty && schemaTable.Rows.Count > 0) ? (string)schemaTable.Rows[0][Common.SchemaTableColumn.SchemaName] : _defaultSchema;
                  if (!IncludeDrop && baseSchemaName != null && baseSchemaName != string.Empty && !fNames.Contains(baseSchemaName))
                    fNames.Add(baseSchemaName);
                  // The CREATE TABLE is written before the rows from the same reader, so each
                  // table's definition precedes its INSERTs.
                  WriteTableDesription(schemaTable, table, tables[j], writer);
                  if (!string.IsNullOrEmpty(acl))
                    WriteTableAcl(acl, sch, arrTblName.Length > 1 ? arrTblName[1] : arrTblName[0], _roles, writer);
                }
                // Rows are written from the same reader whose schema table was just used;
                // WriteTableData closes that reader.
                if (Data)
                  WriteTableData(reader, writer, sch, table, schemaTable);
              }
              continue;
            }
            catch
            {
              // On any error the name is restored and the loop moves on to the next table.
              tables[j].Name = table;
              continue;
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes CREATE OR REPLACE VIEW for every view of each schema, using the definition text from
    /// pg_views.
    /// </summary>
    private void WriteViews(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          // From 08.04 on, a recursive query counts, for each view, the view itself plus every
          // view that depends on it through rewrite rules, directly or not. Sorting by that count
          // descending writes a view before the views built on it. Older servers get no ordering.
          if (Connection.GetPlugin().ServerVersion.CompareTo("08.04") >= 0)
            command.CommandText = string.Format(@"SELECT viewname, definition, 
(
WITH RECURSIVE vlist AS (
    SELECT c.oid::REGCLASS AS view_name
      FROM pg_class c INNER JOIN pg_namespace nsp ON nsp.oid = c.relnamespace
     WHERE c.relname = viewname AND nsp.nspname = schemaname
     UNION ALL
    SELECT DISTINCT r.ev_class::REGCLASS AS view_name
      FROM pg_depend d
      JOIN pg_rewrite r ON (r.oid = d.objid)
      JOIN vlist ON (vlist.view_name = d.refobjid)
     WHERE d.refobjsubid != 0
) select count(*) from vlist
) as depCount
FROM pg_views
WHERE
            NOT schemaname LIKE E'pg\\_temp\\_%%' AND 
            NOT schemaname like E'pg\\_%' AND
            NOT schemaname like E'information\\_schema' AND
            schemaname = '{0}'
order by depCount desc", EscapeLiteral(sch));
          else
            command.CommandText = "SELECT viewname, definition FROM pg_views WHERE" +
                      @"
            NOT schemaname LIKE " + PgSqlUtils.FormatObjectNameLikePattern(@"pg_temp_%%", Connection) + @" AND 
            NOT schemaname like " + PgSqlUtils.FormatObjectNameLikePattern(@"pg_%", Connection) + @" AND
            NOT schemaname like " + PgSqlUtils.FormatObjectNameLikePattern(@"information_schema", Connection) + @" AND
            schemaname = '" + EscapeLiteral(sch) + "'";

          using (PgSqlDataReader reader = command.ExecuteDataReader())
          {
            while (reader.Read())
            {
              writer.Write("\n");

              string viewName = reader.GetString(0);
              // With QuoteNames the names are wrapped in double quotes here instead of going
              // through PgSqlUtils.QuoteName.
              if (QuoteNames)
                writer.Write(string.Format("CREATE OR REPLACE VIEW {0} AS {1}\n",
                  "\"" + sch + "\".\"" + viewName + "\"",
                  reader.GetString(1)));
              else
                writer.Write(string.Format("CREATE OR REPLACE VIEW {0} AS {1}\n",
                  PgSqlUtils.QuoteIfNeed(sch) + "." + PgSqlUtils.QuoteIfNeed(viewName), reader.GetString(1)));
            }
            continue;
          }
        }
      }
    }

    #endregion Data

    #region Metadata

    /// <summary>
    /// Writes CREATE SEQUENCE with its current settings for each sequence of each schema, then its
    /// comment and an OWNED BY link to the column it depends on.
    /// </summary>
    private void WriteSequences(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        // Limits the dependency checks below to the selected tables; it is LIKE '%' when Objects
        // is empty.
        string pattern = GetPattern(sch, Objects);
        // sort holds an extra WHERE condition. It stays empty when sequences are dumped on servers
        // before 10.00, so every sequence in the schema is listed.
        string sort = string.Empty;
        // Reached when only Tables is set: only sequences with a non-internal dependency on a
        // selected table are kept, which is how serial sequences are tied to their columns. With
        // Sequences set on 10.00 or later, sequences internally tied to a selected table are
        // excluded instead, because identity columns recreate them.
        if ((_dumpType & DumpOptions.Sequences) != DumpOptions.Sequences)
          sort = @"AND EXISTS (
                  SELECT 1 FROM pg_depend d
                      INNER JOIN pg_class t ON t.oid = d.refobjid
                   WHERE d.objid = c.oid
                      AND d.deptype <> 'i'
                      AND d.refclassid = (SELECT oid FROM pg_class WHERE relname = 'pg_class')
                      AND t.relname " + pattern + ")";
        else if (PgSqlUtils.NormalizeServerVersion(this.Connection.ServerVersion).CompareTo("10.00") >= 0)
          sort = @"AND NOT EXISTS (
                  SELECT 1 FROM pg_depend d
                      INNER JOIN pg_class t ON t.oid = d.refobjid
                   WHERE d.objid = c.oid
                      AND d.deptype = 'i'
                      AND d.refclassid = (SELECT oid FROM pg_class WHERE relname = 'pg_class')
                      AND t.relname " + pattern + ")";

        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          // Lists the sequences of the schema with owner, OID and comment, excluding system
          // schemas. The schema name is matched through a LIKE pattern.
          command.CommandText = @"SELECT c.relname, n.nspname, pg_get_userbyid(c.relowner) AS owner, c.oid, des.description as comment
                                FROM pg_class c
                                  INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                  LEFT OUTER JOIN pg_description des ON des.objoid=c.oid
                                WHERE c.relkind = 'S'
                                  AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @" 
                                  OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + @")
                                  AND n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern(sch, Connection) + @" " + sort + @"
                                ORDER BY n.nspname, c.relname";

          // Any failure while dumping sequences for a schema is passed on to the caller.
          try
          {
            using (PgSqlDataReader reader = command.ExecuteDataReader())
            {
              while (reader.Read())
              {
                string seqName = reader.GetString(reader.GetOrdinal("relname"));
                string nspName = reader.GetString(reader.GetOrdinal("nspname"));
                string owner = reader.GetString(reader.GetOrdinal("owner"));
                int oid = reader.GetInt32(reader.GetOrdinal("oid"));

                string lcSeqName, lcNspName;

                if (QuoteNames)
                {
                  lcSeqName = PgSqlUtils.QuoteName(seqName);
                  lcNspName = PgSqlUtils.QuoteName(nspName);
                  owner = PgSqlUtils.QuoteName(owner);
                }
                else
                {
                  lcSeqName = PgSqlUtils.QuoteIfNeed(seqName);
                  lcNspName = PgSqlUtils.QuoteIfNeed(nspName);
                  owner = PgSqlUtils.QuoteIfNeed(owner);
                }

                long last_value = 0;
                long increment_by = 0;
                long maxValue = 0;
                long minValue = 0;
                long cacheValue = 0;
                bool isCycled = false;

                PgSqlCommand GetSeqInformationCommand = new PgSqlCommand(string.Empty, Connection);
                // Before 10.00 the settings are selected from the sequence relation itself. From
                // 10.00 on they come from pg_sequence, and only last_value is still read from the
                // sequence.
                if (PgSqlUtils.NormalizeServerVersion(Connection.ServerVersion).CompareTo("10.00") < 0)
                  GetSeqInformationCommand.CommandText = @"SELECT last_value, increment_by, max_value, min_value, cache_value, is_cycled FROM " + lcNspName + "." + lcSeqName;                 
                else
                  GetSeqInformationCommand.CommandText = string.Format(@"SELECT (SELECT last_value FROM {2}) as last_value, seqincrement as increment_by, seqmax as max_value, seqmin as min_value, seqcache as cache_value, seqcycle as is_cycled from pg_sequence
                                                JOIN pg_class cl ON cl.oid=seqrelid
                                                JOIN pg_namespace na ON na.oid=cl.relnamespace where na.nspname like '{0}' AND cl.relname like '{1}'", EscapeLiteral(nspName), EscapeLiteral(seqName), lcNspName + "." + lcSeqName);

                using (PgSqlDataReader readerp = GetSeqInformationCommand.ExecuteDataReader())
                {
                  if (readerp.Read())
                  {
                    last_value = readerp.GetInt64(readerp.GetOrdinal("last_value"));
                    increment_by = readerp.GetInt64(readerp.GetOrdinal("increment_by"));
                    maxValue = readerp.GetInt64(readerp.GetOrdinal("max_value"));
                    minValue = readerp.GetInt64(readerp.GetOrdinal("min_value"));
                    cacheValue = readerp.GetInt64(readerp.GetOrdinal("cache_value"));
                    isCycled = readerp.GetBoolean(readerp.GetOrdinal("is_cycled"));
                  }
                }

                string fName = lcNspName + "." + lcSeqName;
                writer.Write(string.Format("\nCREATE SEQUENCE {0}", fName));
                if (increment_by != 1) writer.Write(string.Format("\n INCREMENT BY {0}", increment_by));
                // MINVALUE is omitted when it equals the default for the direction: 1 when
                // ascending, Int64.MinValue when descending. For example, increment 1 with min 1
                // writes nothing, while increment -1 with min 1 writes MINVALUE 1.
                if ((increment_by <= 0 || minValue != 1) && (increment_by >= 0 || minValue != Int64.MinValue))
                  writer.Write(string.Format("\n MINVALUE  {0}", minValue));
                // MAXVALUE is likewise skipped at its default: Int64.MaxValue when ascending, -1
                // when descending.
                if ((increment_by <= 0 || maxValue != Int64.MaxValue) && (increment_by >= 0 || maxValue != -1))
                  writer.Write(string.Format("\n MAXVALUE {0}", maxValue));
                // CACHE 1 is the default and is not written.
                if (cacheValue != 1) writer.Write(string.Format("\n CACHE {0}", cacheValue));
                // The sequence is recreated to start one step after the value read. For example,
                // last_value 41 gives START 42.
                writer.Write(string.Format("\n START {0}", ++last_value));
                if (isCycled) writer.Write("\n CYCLE");
                writer.Write(";\n");

                // The comment comes from the outer reader's row and is read after the nested
                // reader has closed.
                string comment = reader.GetString(reader.GetOrdinal("comment"));
                if (!string.IsNullOrEmpty(comment))
                  WriteComment(fName, "SEQUENCE", comment, writer);

                // Finds the table column the sequence depends on through pg_depend. Only the first
                // row is used, and it becomes an OWNED BY clause.
                PgSqlCommand getAlterSequnceCmd = new PgSqlCommand(string.Empty, Connection);
                getAlterSequnceCmd.CommandText = @"SELECT n.nspname, t.relname, a.attname
                                          FROM pg_depend d
                                            INNER JOIN pg_class t ON t.oid = d.refobjid
                                            INNER JOIN pg_namespace n ON n.oid = t.relnamespace
                                            INNER JOIN pg_attribute a ON a.attrelid = d.refobjid AND a.attnum = d.refobjsubid
                                          WHERE d.objid = " + oid + @"
                                            AND d.refclassid = (SELECT oid FROM pg_class WHERE relname = 'pg_class')";

                using (PgSqlDataReader alterReader = getAlterSequnceCmd.ExecuteDataReader())
                {
                  if (alterReader.Read())
                  {
                    string relnamespace = alterReader.GetString(alterReader.GetOrdinal("nspname"));
                    string relname = alterReader.GetString(alterReader.GetOrdinal("relname"));
                    string attname = alterReader.GetString(alterReader.GetOrdinal("attname"));

                    if (QuoteNames)
                    {
                      relnamespace = PgSqlUtils.QuoteName(relnamespace);
                      relname = PgSqlUtils.QuoteName(relname);
                      attname = PgSqlUtils.QuoteName(attname);
                    }
                    else
                    {
                      relnamespace = PgSqlUtils.QuoteIfNeed(relnamespace);
                      relname = PgSqlUtils.QuoteIfNeed(relname);
                      attname = PgSqlUtils.QuoteIfNeed(attname);
                    }

                    writer.Write(string.Format("\nALTER SEQUENCE {0} OWNED BY {1}.{2}.{3};\n", fName, relnamespace, relname, attname));
                  }
                }
              }
            }
          }
          catch
          {
            throw;
          }

          continue;
        }
      }
    }

    /// <summary>
    /// Writes CREATE OR REPLACE FUNCTION for each function of each schema, either trigger functions
    /// only or every other function, with its argument list, return type, volatility, strictness
    /// and comment.
    /// </summary>
    private void WriteFunctions(TextWriter writer, string[] schemas, bool triggerOnly)
    {
      foreach (string sch in schemas)
      {
        // In the trigger pass, the return-type restriction limits GetSchema to trigger functions;
        // otherwise it is null and nothing is filtered. The variable is reused for each row's own
        // return type.
        string returnType = triggerOnly ? "trigger" : null;
        DataTable functions = Connection.GetSchema("functions", new string[] { sch, null, null, null, null, null, returnType, null });

        foreach (DataRow row in functions.Rows)
        {
          string name = row["name"] as string;
          string language = row["language"] as string;
          int paramCount = (short)row["argumentcount"];
          returnType = row["returntype"] as string;
          string body = row["body"] as string;
          bool returnSet = (bool)row["isreturnset"];

          // Rows lacking a name, language, return type or body are skipped.
          if (name == null || language == null || returnType == null || body == null)
            continue;
          // Trigger functions are left for the trigger pass, so they are written once, right
          // before the triggers.
          if (!triggerOnly && returnType == "trigger")
            continue;

          string bodyDelimiter;
          // Bodies in the sql language go into a single-quoted literal with their quotes doubled.
          // Other languages use $BODY$ dollar quoting, which needs no escaping.
          if (String.Compare(language, "sql", true) == 0)
          {
            bodyDelimiter = "'";
            body = body.Replace("'", "''");
          }
          else
          {
            bodyDelimiter = "$BODY$";
          }

          // Arguments are fetched per function with schema, name, definer, return type and OID as
          // restrictions, so each overload gets its own list.
          DataTable arguments = Connection.GetSchema("arguments", new string[] { sch, name, row["Definer"] as string, returnType, row["OID"].ToString() });
          List<string> funcArgs = new List<string>();
          List<string> returnTable = new List<string>();
          foreach (DataRow param in arguments.Rows)
          {
            // For set-returning functions, TABLE-mode parameters become the columns of RETURNS
            // TABLE(...) instead of arguments.
            if (param["Direction"].ToString() == "TABLE" && returnSet)
            {
              returnTable.Add(param["Name"].ToString() + " " + param["DataType"].ToString());
              continue;
            }

            string paramText = "";
            // IN is the default mode and is omitted; any other mode is written before the name.
            if (String.Compare(param["Direction"].ToString(), "IN", true) != 0)
              paramText += param["Direction"].ToString() + " ";

            string paramName = param["Name"].ToString();
            // Names starting with $ are left out, so only the type is written for that argument.
            if (!paramName.StartsWith("$"))
            {
              paramName = QuoteNames ? PgSqlUtils.QuoteName(paramName) : PgSqlUtils.QuoteIfNeed(paramName);
              paramText = paramText + paramName + " ";
            }

            paramText += param["DataType"].ToString();

            funcArgs.Add(paramText);
          }

          string fName = QuoteNames ?
            PgSqlUtils.QuoteName(sch) + "." + PgSqlUtils.QuoteName(name) :
            PgSqlUtils.QuoteIfNeed(sch) + "." + PgSqlUtils.QuoteIfNeed(name);

          // For example, TABLE columns id int4 and name text give RETURNS TABLE(id int4,name
          // text); a plain set-returning function gives SETOF plus its type.
          if (returnTable.Count > 0)
            returnType = string.Format("TABLE({0})", string.Join(",", returnTable.ToArray()));
          else if (returnSet)
            returnType = "SETOF " + returnType;

          // The full signature also names the function in COMMENT ON FUNCTION, so the comment
          // reaches the right overload.
          string funcName = string.Format("{0}({1})", fName, string.Join(",", funcArgs.ToArray()));

          writer.Write(string.Format("\nCREATE OR REPLACE FUNCTION {0}\n  RETURNS {1} AS\n{2}{3}{2}\n  LANGUAGE '{4}'", funcName, returnType, bodyDelimiter, body, language));

          // Volatile values i and s add IMMUTABLE or STABLE. Any other value adds nothing, which
          // leaves the server default.
          switch (row["Volatile"] as string)
          {
            case "i":
              writer.Write(" IMMUTABLE");
              break;
            case "s":
              writer.Write(" STABLE");
              break;
          }

          if ((bool)row["IsStrict"])
            writer.Write(" STRICT");

          writer.Write(";\n");

          string comment = row["comment"] as string;
          if (!String.IsNullOrEmpty(comment))
            WriteComment(funcName, "FUNCTION", comment, writer);
        }
      }
    }

    /// <summary>
    /// Writes CREATE AGGREGATE for each aggregate that GetSchema returns for each schema, together
    /// with its comment.
    /// </summary>
    private void WriteAggregates(TextWriter writer, string[] schemas)
    {
      StringBuilder aggregateDDL = null;
      foreach (string sch in schemas)
      {
        // GetSchema is restricted by schema and, in the third position, by the connection's user
        // name.
        DataTable aggregates = Connection.GetSchema("aggregatefunctions", new string[] { sch, null, Connection.Username });
        if (aggregates.Rows.Count > 0)
          writer.Write("\n");
        foreach (DataRow row in aggregates.Rows)
        {
          string name = row["function"] as string;
          string sfunc = row["transitionfunction"] as string;
          string stype = row["transname"] as string;
          string inputParam = row["inputtypename"] as string;
          string finalFunc = row["finalfunction"] as string;
          string initVal = row["initvalues"] as string;
          string sortOp = row["sortop"] as string;
          string comment = row["comment"] as string;
          
          name = QuoteNames ?
            PgSqlUtils.QuoteName(sch) + "." + PgSqlUtils.QuoteName(name) :
            PgSqlUtils.QuoteIfNeed(sch) + "." + PgSqlUtils.QuoteIfNeed(name);

          // A new builder per aggregate, so each statement and its comment are written together in
          // one call.
          aggregateDDL = new StringBuilder("\nCREATE AGGREGATE " + name);
          // Aggregates without an input type are written as name(*). An input type named any is
          // quoted.
          if (!string.IsNullOrEmpty(inputParam))
          {
            inputParam = inputParam.ToLower() == "any" ? PgSqlUtils.QuoteName(inputParam) : inputParam;
            aggregateDDL.Append(string.Format("({0}) (\n", inputParam));
          }
          else
            aggregateDDL.Append("(*) (\n");

          aggregateDDL.Append(string.Format("  SFUNC = {0},\n", sfunc));
          aggregateDDL.Append(string.Format("  STYPE = {0}", stype));
          // A final function reported as - is treated as none.
          if (!string.IsNullOrEmpty(finalFunc) && finalFunc != "-")
            aggregateDDL.Append(string.Format(",\n  FINALFUNC = {0}", finalFunc));
          // INITCOND goes through EscapeString and then has its quotes doubled before it is placed
          // between quotes.
          if (!string.IsNullOrEmpty(initVal))
            aggregateDDL.Append(string.Format(",\n  INITCOND = '{0}'", PgSqlUtils.EscapeString(initVal).Replace("'", "''")));
          if (!string.IsNullOrEmpty(sortOp))
            aggregateDDL.Append(string.Format(",\n  SORTOP = '{0}'", sortOp));
          aggregateDDL.Append("\n);");
          
          if (!string.IsNullOrEmpty(comment))
            aggregateDDL.Append(string.Format("\nCOMMENT ON AGGREGATE {0} ({1}) IS '{2}';", name, inputParam, PgSqlUtils.EscapeString(comment).Replace("'", "''")));
        
          writer.Write(aggregateDDL.ToString());
        }
      }
    }

    /// <summary>
    /// Writes CREATE [TRUSTED] PROCEDURAL LANGUAGE for every procedural language, with its handler
    /// and validator.
    /// </summary>
    private void WriteLanguages(TextWriter writer)
    {
      PgSqlCommand command = new PgSqlCommand(string.Empty, Connection);
      // Only procedural languages (lanispl) are listed. Handler and validator names come from
      // pg_proc through left joins, so either may be absent.
      command.CommandText = @"SELECT l.lanname, l.lanpltrusted, c.proname AS handler, v.proname AS validator
FROM pg_language l
  LEFT JOIN pg_proc c ON c.oid = l.lanplcallfoid
  LEFT JOIN pg_proc v ON v.oid = l.lanvalidator
WHERE l.lanispl";

      using (PgSqlDataReader reader = command.ExecuteDataReader())
      {
        while (reader.Read())
        {
          string lanName = reader.GetString(reader.GetOrdinal("lanname"));
          bool lanTrusted = reader.GetBoolean(reader.GetOrdinal("lanpltrusted"));
          string lanHandler = reader.GetString(reader.GetOrdinal("handler"));
          string lanValidator = reader.GetString(reader.GetOrdinal("validator"));

          if (QuoteNames)
          {
            lanName = PgSqlUtils.QuoteName(lanName);
            lanHandler = PgSqlUtils.QuoteName(lanHandler);
            lanValidator = PgSqlUtils.QuoteName(lanValidator);
          }
          else
          {
            lanName = PgSqlUtils.QuoteIfNeed(lanName);
            lanHandler = PgSqlUtils.QuoteIfNeed(lanHandler);
            lanValidator = PgSqlUtils.QuoteIfNeed(lanValidator);
          }
          writer.Write("\nCREATE ");
          if (lanTrusted)
            writer.Write("TRUSTED ");
          writer.Write("PROCEDURAL LANGUAGE {0}", lanName);

          if (!string.IsNullOrEmpty(lanHandler))
            writer.Write("\n  HANDLER {0}", lanHandler);
          if (!string.IsNullOrEmpty(lanValidator))
            writer.Write("\n  VALIDATOR {0}", lanValidator);

          writer.Write(";\n");
        }
      }
    }

    /// <summary>
    /// Writes CREATE DOMAIN for each domain of the selected schemas, with its base type, NOT NULL,
    /// default and constraints, followed by an owner change.
    /// </summary>
    private void WriteDomains(TextWriter writer, string[] schemas)
    {
      // A single query covers all selected schemas through an IN list.
      string pattern = GetSchemaPattern(schemas);
      using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
      {
        // The left join to pg_constraint gives one row per domain constraint, or one row with
        // empty constraint columns when there is none. Ordering by schema and name keeps the rows
        // of one domain together, which the grouping below relies on.
        command.CommandText = @"SELECT t.typname, n.nspname, pg_get_userbyid(t.typowner) AS owner,
                                 t.typnotnull, t.typbasetype, t.typtypmod, t.typdefault,
                                 COALESCE(art.typname, bt.typname) AS basetype, bt.typelem,
                                 con.conname, pg_get_constraintdef(con.oid) as constrdef
                                 FROM pg_type t
                                 INNER JOIN pg_type bt ON bt.oid = t.typbasetype
                                 INNER JOIN pg_namespace n ON n.oid = t.typnamespace
                                 LEFT JOIN pg_type art ON art.oid = bt.typelem
                                 LEFT JOIN pg_constraint con ON con.contypid = t.oid
                                 WHERE t.typtype = 'd'
                                 AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                 OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + @") AND n.nspname " + pattern + @"
                                 ORDER BY n.nspname, t.typname";

        using (PgSqlDataReader reader = command.ExecuteDataReader())
        {
          string lastDomain = null;
          while (reader.Read())
          {
            string typName = reader.GetString(reader.GetOrdinal("typname"));
            string typSchema = reader.GetString(reader.GetOrdinal("nspname"));
            string typOwner = reader.GetString(reader.GetOrdinal("owner"));
            bool typNotNull = reader.GetBoolean(reader.GetOrdinal("typnotnull"));
            int typBaseType = reader.GetInt32(reader.GetOrdinal("typbasetype"));
            int typtypmod = reader.GetInt32(reader.GetOrdinal("typtypmod"));
            string typDefault = reader.GetString(reader.GetOrdinal("typdefault"));
            // basetype is the element type name when the base type is an array and the base type's
            // own name otherwise; the [] suffix below restores the array.
            string typBaseTypeName = reader.GetString(reader.GetOrdinal("basetype"));
            bool isArray = reader.GetInt32(reader.GetOrdinal("typelem")) != 0;

            string constraintName = reader.GetString(reader.GetOrdinal("conname"));
            string constraintDef = reader.GetString(reader.GetOrdinal("constrdef"));

            if (QuoteNames)
            {
              typName = PgSqlUtils.QuoteName(typName);
              typSchema = PgSqlUtils.QuoteName(typSchema);
              typOwner = PgSqlUtils.QuoteName(typOwner);
              constraintName = PgSqlUtils.QuoteName(constraintName);
            }
            else
            {
              typName = PgSqlUtils.QuoteIfNeed(typName);
              typSchema = PgSqlUtils.QuoteIfNeed(typSchema);
              typOwner = PgSqlUtils.QuoteIfNeed(typOwner);
              constraintName = PgSqlUtils.QuoteIfNeed(constraintName);
            }

            // Further constraint rows of the same domain are added to the domain already written.
            string domainKey = typSchema + "." + typName;
            if (domainKey == lastDomain)
            {
              if (!string.IsNullOrEmpty(constraintName) && !string.IsNullOrEmpty(constraintDef))
                writer.Write("ALTER DOMAIN {0} ADD CONSTRAINT {1} {2};\n", domainKey, constraintName, constraintDef);
              continue;
            }
            lastDomain = domainKey;

            writer.Write("\nCREATE DOMAIN {0}.{1}", typSchema, typName);
            // The modifier comes from typtypmod; for example, a varchar base with typmod 24 gets
            // (20).
            writer.Write("\n  AS {0}{1}", typBaseTypeName, ConstructDataModifier(typBaseType, typtypmod));
            if (isArray)
              writer.Write("[]");
            if (typNotNull)
              writer.Write(" NOT NULL");
            if (!string.IsNullOrEmpty(typDefault))
              writer.Write(" DEFAULT {0}", typDefault);
            if (!string.IsNullOrEmpty(constraintName) && !string.IsNullOrEmpty(constraintDef))
              writer.Write("\n    CONSTRAINT {0} {1}", constraintName, constraintDef);

            writer.Write(";\nALTER DOMAIN {0} OWNER TO {1};\n", typName, typOwner);
          }
        }
      }
    }

    /// <summary>
    /// Writes CREATE TYPE ... AS (...) for the standalone composite types of the selected schemas,
    /// followed by an owner change.
    /// </summary>
    private void WriteTypes(TextWriter writer, string[] schemas)
    {
      string pattern = GetSchemaPattern(schemas);
      using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
      {
        // Only composite types (typtype c) that are not the internal row type of a relation are
        // listed; table row types come back with CREATE TABLE.
        command.CommandText = @"SELECT t.typname, n.nspname, pg_get_userbyid(t.typowner) AS owner, t.typrelid
                                  FROM pg_type t
                                  INNER JOIN pg_namespace n ON n.oid = t.typnamespace
                                  WHERE t.typtype = 'c'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + @") AND n.nspname " + pattern + @"
                                    AND NOT EXISTS (
                                      SELECT 1 FROM pg_depend
                                      WHERE objid = t.oid AND refobjid = t.typrelid AND deptype = 'i')";

        using (PgSqlDataReader reader = command.ExecuteDataReader())
        {
          if (reader.HasRows)
            writer.Write("\n");
          while (reader.Read())
          {
            string typName = reader.GetString(reader.GetOrdinal("typname"));
            string typSchema = reader.GetString(reader.GetOrdinal("nspname"));
            string typOwner = reader.GetString(reader.GetOrdinal("owner"));
            int typRelId = reader.GetInt32(reader.GetOrdinal("typrelid"));

            if (QuoteNames)
            {
              typName = PgSqlUtils.QuoteName(typName);
              typSchema = PgSqlUtils.QuoteName(typSchema);
              typOwner = PgSqlUtils.QuoteName(typOwner);
            }
            else
            {
              typName = PgSqlUtils.QuoteIfNeed(typName);
              typSchema = PgSqlUtils.QuoteIfNeed(typSchema);
              typOwner = PgSqlUtils.QuoteIfNeed(typOwner);
            }

            writer.Write("CREATE TYPE {0}.{1} AS (\n", typSchema, typName);
            using (PgSqlCommand command2 = new PgSqlCommand(string.Empty, Connection))
            {
              // Reads the attributes of the type's backing relation in attribute order, skipping
              // system columns (attnum > 0) and dropped ones.
              command2.CommandText = @"SELECT a.attname, t.typname, a.atttypid, a.atttypmod, a.attnotnull,
                                               pg_get_expr(ad.adbin, ad.adrelid) AS defval
                                             FROM pg_attribute a
                                               INNER JOIN pg_type t ON a.atttypid = t.oid
                                               LEFT JOIN pg_attrdef ad ON a.attrelid = ad.adrelid and a.attnum = ad.adnum
                                             WHERE a.attrelid = " + typRelId + @" AND a.attnum > 0 AND not a.attisdropped
                                             ORDER BY a.attnum";

              string typeDef = string.Empty;
              using (PgSqlDataReader reader2 = command2.ExecuteDataReader())
              {
                while (reader2.Read())
                {
                  string attName = reader2.GetString(reader2.GetOrdinal("attname"));
                  string attTypeName = reader2.GetString(reader2.GetOrdinal("typname"));
                  int attTypeId = reader2.GetInt32(reader2.GetOrdinal("atttypid"));
                  int attTypeMod = reader2.GetInt32(reader2.GetOrdinal("atttypmod"));
                  bool attNotNull = reader2.GetBoolean(reader2.GetOrdinal("attnotnull"));
                  string attDefVal = reader2.GetString(reader2.GetOrdinal("defval"));

                  if (QuoteNames)
                  {
                    attName = PgSqlUtils.QuoteName(attName);
                    attTypeName = PgSqlUtils.QuoteName(attTypeName);
                  }
                  else
                  {
                    attName = PgSqlUtils.QuoteIfNeed(attName);
                    attTypeName = PgSqlUtils.QuoteIfNeed(attTypeName, false);
                  }
                  // Attributes are joined with a comma and a newline; the first one gets no
                  // separator.
                  if (!string.IsNullOrEmpty(typeDef)) typeDef += ",\n";

                  typeDef += string.Format("  {0} {1}{2}", attName, attTypeName, ConstructDataModifier(attTypeId, attTypeMod));
                  if (attNotNull)
                    typeDef += " NOT NULL";
                  if (!string.IsNullOrEmpty(attDefVal)) typeDef += " DEFAULT " + attDefVal;
                }
              }
              writer.Write(typeDef + "\n);\n");
            }
            writer.Write("ALTER TYPE {0} OWNER TO {1};\n", typName, typOwner);
          }
        }
      }
    }

    /// <summary>
    /// Writes ALTER TABLE ... SET DEFAULT for each column default of the selected tables in each
    /// schema.
    /// </summary>
    private void WriteDefaultValues(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        string pattern = GetPattern(sch, Objects);
        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          // Reads each column default together with the sequence that pg_get_serial_sequence links
          // to the column.
          command.CommandText = @"SELECT c.relname, n.nspname, a.attname, pg_get_expr(ad.adbin, ad.adrelid) AS def,
                                   pg_get_serial_sequence(quote_ident(n.nspname) || '.' || quote_ident(c.relname), a.attname) as sequence
                                 FROM pg_attrdef ad
                                   INNER JOIN pg_class c ON ad.adrelid = c.oid
                                   INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                   INNER JOIN pg_attribute a ON a.attrelid = ad.adrelid and a.attnum = ad.adnum
                                 WHERE a.attnum > 0 AND not a.attisdropped
                                   AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                   OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(sch) + @"'
                                    AND c.relname " + pattern + ";";

          using (PgSqlDataReader reader = command.ExecuteDataReader())
          {
            if (reader.HasRows)
              writer.Write("\n");
            while (reader.Read())
            {
              string relname = reader.GetString(reader.GetOrdinal("relname"));
              string nspname = reader.GetString(reader.GetOrdinal("nspname"));
              string attname = reader.GetString(reader.GetOrdinal("attname"));
              string def = reader.GetString(reader.GetOrdinal("def"));
              string seqName = reader.GetString(reader.GetOrdinal("sequence"));

              string seq = null;
              if (!string.IsNullOrEmpty(seqName))
              {
                // pg_get_serial_sequence returns schema.sequence. The bare part is searched for in
                // the default so it can be replaced by the qualified name. For example, with
                // seqName public.t_id_seq, nextval('t_id_seq'::regclass) becomes
                // nextval('public.t_id_seq'::regclass).
                string[] partsOfSeq = seqName.Split('.');
                if (partsOfSeq.Length == 2)
                  seq = partsOfSeq[1];
                else
                  seq = seqName;
              }

              if (QuoteNames)
              {
                relname = PgSqlUtils.QuoteName(relname);
                nspname = PgSqlUtils.QuoteName(nspname);
                attname = PgSqlUtils.QuoteName(attname);
              }
              else
              {
                relname = PgSqlUtils.QuoteIfNeed(relname);
                nspname = PgSqlUtils.QuoteIfNeed(nspname);
                attname = PgSqlUtils.QuoteIfNeed(attname);
              }

              if (!string.IsNullOrEmpty(seq) && def.Contains(string.Format("nextval('{0}'::regclass)", seq)))
                def = def.Replace(string.Format("nextval('{0}'::regclass)", seq), string.Format("nextval('{0}'::regclass)", seqName));

              // Defaults are applied with ALTER TABLE rather than inside CREATE TABLE, once
              // sequences and functions exist.
              writer.Write("ALTER TABLE {0}.{1} ALTER COLUMN {2}\n", nspname, relname, attname);
              writer.Write("  SET DEFAULT " + def + ";\n");
            }
            continue;
          }
        }
      }
    }

    /// <summary>
    /// Builds an IN list of escaped schema names; for example, s1 and s2 give IN ('s1','s2'). An
    /// empty array gives IN (''), so the query stays valid but matches only an empty name.
    /// </summary>
    private string GetSchemaPattern(string[] schemas)
    {
      string pattern = string.Empty;
      if (schemas.Length != 0)
        foreach (string sch in schemas)
          pattern += "'" + EscapeLiteral(sch) + "',";
      else
        pattern = "''";

      return string.Format("IN ({0})", pattern.TrimEnd(','));
    }

    /// <summary>
    /// Builds a condition on relname. It is LIKE '%' when objects is empty. Otherwise it is an IN
    /// list of the object names whose objSchemaName from PgSqlUtils.ParseName is empty or equals
    /// schema, and IN ('') when no object fits.
    /// </summary>
    private string GetPattern(string schema, StringCollection objects)
    {
      string pattern = string.Empty;
      if (objects.Count > 0)
      {
        foreach (string obj in objects)
        {
          string schemaName, objSchemaName, objectName;
          // Only objectName goes into the list, so an unqualified object selects a table of that
          // name in every schema.
          PgSqlUtils.ParseName(obj, out schemaName, out objSchemaName, out objectName);
          if (string.IsNullOrEmpty(objSchemaName) || schema == objSchemaName)
            pattern += "'" + EscapeLiteral(objectName) + "',";
        }
        if (pattern == string.Empty)
          pattern = "''";
        pattern = string.Format("IN ({0})", pattern.TrimEnd(','));
      }
      else
        pattern = "LIKE '%'";

      return pattern;
    }

    /// <summary>
    /// Writes the definition of each trigger on the selected tables of each schema, qualifying the
    /// table and the called function with the schema.
    /// </summary>
    private void WriteTriggers(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        string pattern = GetPattern(sch, Objects);
        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          command.CommandText = @"SELECT n.nspname, pg_get_triggerdef(tr.oid) AS def
                                FROM pg_trigger tr
                                  INNER JOIN pg_class cls ON cls.oid = tr.tgrelid
                                  INNER JOIN pg_namespace n ON n.oid = cls.relnamespace
                                WHERE NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                  OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(sch) + @"'
                                  AND cls.relname " + pattern;
          // Constraint and internal triggers are filtered out, through tgisconstraint before 09.00
          // and through tgconstraint and tgisinternal from then on.
          if (PgSqlUtils.NormalizeServerVersion(Connection.ServerVersion).CompareTo("09.00") < 0)
            command.CommandText += " AND NOT tgisconstraint";
          else
            command.CommandText += " AND tgconstraint IS NOT NULL " +
                                  " AND NOT tgisinternal";

          using (PgSqlDataReader reader = command.ExecuteDataReader())
          {
            if (reader.HasRows)
              writer.Write("\n");
            while (reader.Read())
            {
              string nspname = reader.GetString(reader.GetOrdinal("nspname"));
              string def = reader.GetString(reader.GetOrdinal("def"));

              // The schema is quoted only if needed, regardless of QuoteNames.
              nspname = PgSqlUtils.QuoteIfNeed(nspname);

              // pg_get_triggerdef omits the schema of the table and function when it is on the
              // search path. The schema is inserted after " ON " and " EXECUTE PROCEDURE " (or
              // " EXECUTE FUNCTION ") so the trigger restores into the right schema.
              if (!def.Contains(@" ON " + nspname + "."))
              {
                // For example, CREATE TRIGGER tr BEFORE INSERT ON t FOR EACH ROW EXECUTE PROCEDURE
                // f() in schema s becomes ... ON s.t ... EXECUTE PROCEDURE s.f(). Only the first
                // occurrence of each keyword is changed.
                int i = def.IndexOf(" ON ");
                def = def.Insert(i + " ON ".Length, nspname + ".");
              }
              string execKeyword = def.Contains(" EXECUTE FUNCTION ") ? " EXECUTE FUNCTION " : " EXECUTE PROCEDURE ";
              if (!def.Contains(execKeyword + nspname + "."))
              {
                int i = def.IndexOf(execKeyword);
                def = def.Insert(i + execKeyword.Length, nspname + ".");
              }

              writer.Write(def + ";\n");
            }
            continue;
          }
        }
      }
    }

    /// <summary>
    /// Writes ALTER TABLE ONLY ... ADD CONSTRAINT for the constraints of the selected tables in
    /// each schema.
    /// </summary>
    private void WriteConstraints(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        string pattern = GetPattern(sch, Objects);
        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          // Constraint triggers (contype t) are left out. ORDER BY contype DESC puts x, u and p
          // before f and c, so primary and unique keys exist before the foreign keys that
          // reference them.
          command.CommandText = @"SELECT cls.relname, n.nspname, c.conname, pg_get_constraintdef(c.oid, true) AS def, refN.nspname AS refTableNamespace, cls1.relname as refTable
                                FROM pg_constraint c
                                  INNER JOIN pg_class cls ON cls.oid = c.conrelid
                                  INNER JOIN pg_namespace n ON n.oid = cls.relnamespace
                                  LEFT JOIN pg_class cls1 ON cls1.oid = c.confrelid
                                  LEFT JOIN pg_namespace refN ON refN.oid = cls1.relnamespace
                                WHERE NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                  OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(sch) + @"'
                                  AND cls.relname " + pattern + @" 
                                  AND c.contype <> 't'
                                ORDER BY c.contype DESC;";
          using (PgSqlDataReader reader = command.ExecuteDataReader())
          {
            if (reader.HasRows)
              writer.Write("\n");
            while (reader.Read())
            {
              string relname = reader.GetString(reader.GetOrdinal("relname"));
              string nspname = reader.GetString(reader.GetOrdinal("nspname"));
              string conname = reader.GetString(reader.GetOrdinal("conname"));
              string def = reader.GetString(reader.GetOrdinal("def"));

              if (QuoteNames)
              {
                relname = PgSqlUtils.QuoteName(relname);
                nspname = PgSqlUtils.QuoteName(nspname);
                conname = PgSqlUtils.QuoteName(conname);
              }
              else
              {
                relname = PgSqlUtils.QuoteIfNeed(relname);
                nspname = PgSqlUtils.QuoteIfNeed(nspname);
                conname = PgSqlUtils.QuoteIfNeed(conname);
              }

              // refTable is empty for constraints other than foreign keys. The REFERENCES target
              // is qualified with its schema; for example, REFERENCES t2(id) becomes REFERENCES
              // s.t2(id).
              string refTableName = reader.GetString(reader.GetOrdinal("refTable"));
              string refTableNamespace = reader.GetString(reader.GetOrdinal("refTableNamespace"));
            
              if (!string.IsNullOrEmpty(refTableName) && def.Contains(" REFERENCES " + refTableName))
                def = def.Replace(" REFERENCES " + refTableName, string.Format(" REFERENCES {0}.{1}", refTableNamespace, refTableName));

              writer.Write("ALTER TABLE ONLY {0}.{1} ADD CONSTRAINT {2} ", nspname, relname, conname);
              writer.Write(def + ";\n");
            }
            continue;
          }
        }
      }
    }

    /// <summary>
    /// Writes each index definition of the selected tables in each schema, qualifying the table
    /// name with its schema.
    /// </summary>
    private void WriteIndexes(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        string pattern = GetPattern(sch, Objects);
        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          // Indexes with an internal dependency, such as those backing primary key or unique
          // constraints, are skipped because ADD CONSTRAINT recreates them.
          command.CommandText = @"SELECT n.nspname as namespace, c.relname as indxName, cls.relname as tableName, pg_get_indexdef(c.oid) AS def
                                  FROM pg_class c
                                    INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                    INNER JOIN pg_index i ON i.indexrelid = c.oid
                                    INNER JOIN pg_class cls ON cls.oid = i.indrelid
                                  WHERE c.relkind = 'i'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(sch) + @"'
                                    AND cls.relname " + pattern + @" 
                                    AND NOT EXISTS (
                                      SELECT 1 FROM pg_depend
                                      WHERE objid = c.oid AND deptype = 'i')";
          using (PgSqlDataReader reader = command.ExecuteDataReader())
          {
            if (reader.HasRows)
              writer.Write("\n");
            while (reader.Read())
            {
              string nspname = reader.GetString(reader.GetOrdinal("namespace"));
              string indxName = reader.GetString(reader.GetOrdinal("indxName"));
              string tableName = reader.GetString(reader.GetOrdinal("tableName"));

              string def = reader.GetString(reader.GetOrdinal("def"));

              if (QuoteNames)
              {
                nspname = PgSqlUtils.QuoteName(nspname);
                indxName = PgSqlUtils.QuoteName(indxName);
                tableName = PgSqlUtils.QuoteName(tableName);
              }
              else
              {
                nspname = PgSqlUtils.QuoteIfNeed(nspname);
                indxName = PgSqlUtils.QuoteIfNeed(indxName);
                tableName = PgSqlUtils.QuoteIfNeed(tableName);
              }

              // The raw catalog table name is looked for in the definition text and replaced by
              // the quoted, schema-qualified name.
              string refTableName = reader.GetString(reader.GetOrdinal("tableName"));
              if (!string.IsNullOrEmpty(refTableName) && def.Contains(" ON " + refTableName))
                def = def.Replace(" ON " + refTableName, string.Format(" ON {0}.{1}", nspname, tableName));

              writer.Write(def + ";\n");
            }
            continue;
          }
        }
      }
    }

    /// <summary>
    /// Writes CREATE SCHEMA and its comment for each schema that GetSchemas resolved.
    /// </summary>
    private void WriteSchemas(TextWriter writer, Dictionary<string, string> schemas)
    {
      foreach (KeyValuePair<string, string> schema in schemas)
      {
        // System schemas and the public schema are not created, since they already exist on a
        // fresh database.
        if (schema.Key != "information_schema" && !schema.Key.StartsWith("pg_") && !schema.Key.StartsWith("pg_temp_") && schema.Key != "public")
          WriteSchema(schema.Key, schema.Value, writer);
      }
    }

    /// <summary>
    /// Writes each collected large object as a script that creates it under the same OID and writes
    /// its bytes block by block.
    /// </summary>
    private void WriteLargeObjects(TextWriter writer)
    {
      if (_oids.Count == 0)
        return;

      for (int i = 0; i < _oids.Count; i++)
      {
        // OIDs below 1 are skipped.
        if (_oids[i] < 1)
          continue;

        // Each object is read inside its own internal transaction, because large-object access in
        // PostgreSQL happens within a transaction.
        Connection.BeginInternalTransaction();
        LargeObjectStream stream = new LargeObjectStream(Connection, _oids[i]);
        try
        {
          stream.OpenReadWrite();
          // The script also wraps each object in BEGIN and COMMIT. With IncludeDrop an existing
          // object of that OID is unlinked before it is created again.
          writer.Write("\nBEGIN;\n\n");
          if (IncludeDrop)
            writer.Write("SELECT lo_unlink({0});\n", stream.Oid);
          writer.Write("SELECT lo_open(lo_create({0}), {1});\n", stream.Oid, 131072);

          long length = stream.Length;
          if (length > 0)
          {
            bool lastBlock = false;
            while (!lastBlock)
            {
              byte[] buffer;
              // Splits the object into BlockSize pieces, one lowrite per piece; BlockSize 0 means
              // a single piece. For a length of 10 and a BlockSize of 4, the pieces are 4, 4 and
              // 2.
              if (length > BlockSize && BlockSize != 0)
              {
                buffer = new byte[BlockSize];
                length -= BlockSize;
              }
              else
              {
                buffer = new byte[length];
                lastBlock = true;
              }
              // Writes to descriptor 0, with the bytes turned into a string literal by
              // BytesToBinaryString.
              writer.Write("SELECT lowrite(0, '");
              stream.Read(buffer, 0, buffer.Length);
              PgSqlUtils.BytesToBinaryString(buffer, writer);
              writer.Write("');\n");
            }
          }
          writer.Write("SELECT lo_close(0);\n");
          writer.Write("\nCOMMIT;\n");
        }
        catch (PgSqlException ex)
        {
          // On a PgSqlException the internal transaction is rolled back. Code 42704 is swallowed
          // so the loop moves on to the next OID; any other code is rethrown.
          Connection.RollbackInternalTransaction();
          if (ex.ErrorCode != "42704")
            throw ex;
        }
        finally
        {
          // The stream is closed and the internal transaction ended whether or not the write
          // succeeded.
          stream.Close();
          Connection.EndInternalTransaction();
        }
      }
    }

    /// <summary>
    /// Measures the output so far: characters for a StringWriter, bytes of the base stream for a
    /// StreamWriter. Any other writer gives 0, so in WriteTableData rows add nothing to the running
    /// size.
    /// </summary>
    private int GetWriterLength(TextWriter writer)
    {
      if (writer is StringWriter)
        return ((StringWriter)writer).GetStringBuilder().Length;
      if (writer is StreamWriter)
        return (int)((StreamWriter)writer).BaseStream.Length;
      return 0;
    }

    #endregion Metadata

    /// <summary>
    /// Occurs when the executed script reports progress.
    /// </summary>
    public event ProgressHandler Progress;

    #region Private methods

    /// <summary>
    /// Name may be quoted and schema-qualified by WriteTables, and Tablespace is set separately
    /// after construction.
    /// </summary>
    private class TableInfo
    {
      public string Name;
      public string Schema;
      public bool HasOids;
      public string Description;
      public string Tablespace;
      public TableInfo(string Name, string Schema, string Description = null, bool HasOids = false)
      {
        this.Name = Name;
        this.Schema = Schema;
        this.HasOids = HasOids;
        this.Description = Description;
      }
    }

    /// <summary>
    /// Returns schema names with their comments. With schemaName set it returns just that schema;
    /// otherwise every schema except information_schema and pg_-prefixed ones. A schema with more
    /// than one matching description row makes Add throw on the duplicate key.
    /// </summary>
    private Dictionary<string, string> GetSchemas(string schemaName)
    {
      Dictionary<string, string> schemas = new Dictionary<string, string>();

      using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
      {
        command.CommandText = @"select nsp.nspname, des.description FROM pg_namespace nsp LEFT OUTER JOIN pg_description des ON des.objoid=nsp.oid";
        if (!string.IsNullOrEmpty(schemaName))
          command.CommandText += string.Format(" WHERE nsp.nspname ='{0}'", EscapeLiteral(schemaName));
        else
          command.CommandText += " WHERE nsp.nspname !='information_schema' AND NOT nsp.nspname LIKE 'pg_%'";

        using (PgSqlDataReader reader = command.ExecuteDataReader())
        {
          while (reader.Read())
            schemas.Add(reader.GetString(0), reader.GetString(1));
        }
      }

      return schemas;
    }

    /// <summary>
    /// Lists the ordinary tables (relkind r) of one schema with comment, OID flag and tablespace
    /// name; names are raw catalog names.
    /// </summary>
    private TableInfo[] GetTables(string schemaName)
    {
      List<TableInfo> tables = new List<TableInfo>();

      using(PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
      {
        command.CommandText = "SELECT rel.relname as Name, ns.nspname as Schema, des.description, rel.relhasoids as HasOids, ts.spcname as Tablespace FROM pg_class rel"
          + " INNER JOIN pg_namespace ns ON relnamespace = ns.oid LEFT OUTER JOIN pg_description des ON des.objoid=rel.oid AND des.objsubid = 0"
          + " LEFT OUTER JOIN pg_tablespace ts ON ts.oid = rel.reltablespace"
          + " WHERE relkind = 'r' AND ns.nspname='" + EscapeLiteral(schemaName) + "'";
        PgSqlDataReader reader = command.ExecuteDataReader();
        while(reader.Read())
        {
          TableInfo info = new TableInfo(reader.GetString(0), reader.GetString(1), reader.GetString(2), reader.GetBoolean(3));
          info.Tablespace = reader.GetString(4);
          tables.Add(info);
        }
        reader.Close();
      }
      return tables.ToArray();
    }

    /// <summary>
    /// The CREATE uses the name quoted as QuoteNames requires, while the COMMENT receives the name
    /// as passed in.
    /// </summary>
    private void WriteSchema(string schemaName, string commentSchema, TextWriter writer)
    {
      string schema = QuoteNames ? PgSqlUtils.QuoteName(schemaName) : PgSqlUtils.QuoteIfNeed(schemaName);
      writer.Write("\nCREATE SCHEMA ");
      writer.Write(schema);
      writer.Write(";\n");

      if (!string.IsNullOrEmpty(commentSchema))
        WriteComment(schemaName, "SCHEMA", commentSchema, writer);
    }

    /// <summary>
    /// Writes COMMENT ON type name IS '...'. The name is written exactly as passed, and the text
    /// goes through EscapeString and then quote doubling.
    /// </summary>
    private void WriteComment(string schemaName, string type, string comment, TextWriter writer)
    {
      writer.Write("COMMENT ON ");
      writer.Write(type);
      writer.Write(" ");
      writer.Write(schemaName);
      writer.Write(" IS '");
      writer.Write(PgSqlUtils.EscapeString(comment).Replace("'", "''"));
      writer.Write("';\n");
    }

    /// <summary>
    /// Writes CREATE TABLE from the extended schema table, then the table comment and the column
    /// comments.
    /// </summary>
    private void WriteTableDesription(DataTable tableSchema, string tableName, TableInfo tableDescription, TextWriter writer)
    {
      string fullTableName;
      // A qualified name is kept. Otherwise DefaultSchema supplies the schema, or failing that the
      // BaseSchemaName of the first column row, which needs at least one column.
      if (tableName.Split('.').Length > 1)
        fullTableName = tableName;
      else if (!ConnectionStringHelper.StringIsEmpty(_defaultSchema))
        if (QuoteNames)
          fullTableName = PgSqlUtils.QuoteName(_defaultSchema) + "." + tableName;
        else
          fullTableName = PgSqlUtils.QuoteIfNeed(_defaultSchema) + "." + tableName;
      else
        if (QuoteNames)
          fullTableName = PgSqlUtils.QuoteName((string)tableSchema.Rows[0]["BaseSchemaName"]) + "." + tableName;
        else
          fullTableName = PgSqlUtils.QuoteIfNeed((string)tableSchema.Rows[0]["BaseSchemaName"]) + "." + tableName;

      writer.Write("\nCREATE TABLE ");
      writer.Write(fullTableName);
      writer.Write("\n(\n");

      StringBuilder columnDef = new StringBuilder();
      int index = 0;
      Dictionary<string, string> columnsComment = new Dictionary<string, string>();
      foreach (DataRow row in tableSchema.Rows)
      {
        columnDef.Remove(0, columnDef.Length);
        string columnName = (string)row["ColumnName"];
        if (QuoteNames)
          columnName = PgSqlUtils.QuoteName(columnName);
        else
          columnName = PgSqlUtils.QuoteIfNeed(columnName);

        columnDef.Append("  ").Append(columnName).Append(" ");

        // The type name comes from the catalog typename for oid, geometry, geography and arrays,
        // and from the provider type for everything else.
        PgSqlType providerType = (PgSqlType)row["ProviderType"];
        string typename = (string)row["typename"];
        string pgType;
        if (typename.ToLower() == "oid")
          pgType = "oid";
        else if (typename.ToLower() == "geometry")
          pgType = "geometry";
        else if (typename.ToLower() == "geography")
          pgType = "geography";
        else if ((row["isarray"] != DBNull.Value) && (row["isarray"] != null) && ((bool)row["isarray"]))
          pgType = typename.TrimStart('_') + "[]"; //SchemaTable returns array type with _ prefix
        else
          pgType = PgSqlUtils.PgSqlTypeToString(providerType);

        switch (providerType)
        {
          case PgSqlType.Char:
          case PgSqlType.VarChar:
          case PgSqlType.Text:
            {
              columnDef.Append(pgType);
              // A length is appended only when it is positive; for example, varchar with length 20
              // gives varchar(20).
              if ((row["length"] != null) && (row["length"] != DBNull.Value))
              {
                int length = (int)row["length"];
                if (length > 0)
                  columnDef.Append("(").Append(length).Append(")");
              }
              break;
            }
          case PgSqlType.Numeric:
            {
              columnDef.Append(pgType);
              int precision = (row["NumericPrecision"] != null) && (row["NumericPrecision"] != DBNull.Value) ?
                System.Convert.ToInt32(row["NumericPrecision"]) : 0;
              int scale = (row["NumericScale"] != null) && (row["NumericScale"] != DBNull.Value) ?
                System.Convert.ToInt32(row["NumericScale"]) : 0;

              // Precision 10 with scale 2 gives (10,2), and precision 10 with scale 0 gives (10).
              if (precision != 0)
                columnDef.Append("(").Append(precision);

              if (scale != 0)
                columnDef.Append(",").Append(scale);

              if (precision != 0)
                columnDef.Append(")");
              break;
            }
          case PgSqlType.TimeStamp:
          case PgSqlType.TimeStampTZ:
          case PgSqlType.Interval:
          case PgSqlType.TimeTZ:
            {
              // The fractional precision goes after the first word; for example, timestamp with
              // time zone and 3 give timestamp(3) with time zone. The trailing space left by the
              // loop is removed.
              int length = (row["datetimelength"] != null) && (row["datetimelength"] != DBNull.Value) ?
                System.Convert.ToInt32(row["datetimelength"]) : 0;
              int i = 0;
              if (length != 0)
              {
                string[] pgTypes = pgType.Split(' ');

                columnDef.Append(pgTypes[i++]);
                columnDef.Append("(").Append(length).Append(") ");
                for (; i < pgTypes.Length; i++)
                  columnDef.Append(pgTypes[i]).Append(' ');

                columnDef.Remove(columnDef.Length - 1, 1);
              }
              else
                columnDef.Append(pgType);
              break;
            }
          default:
            {
              columnDef.Append(pgType);
              break;
            }
        }
        // NOT NULL is written only for non-nullable columns that are neither key nor unique.
        if (!(bool)row["IsKey"] && !(bool)row["IsUnique"] && !(bool)row["AllowDBNull"])
          columnDef.Append(" NOT NULL");

        // Reads the identitymode column added in WriteTables, since DataTable column lookup
        // ignores case. The values d and a select the two identity forms.
        if (row["IdentityMode"] != DBNull.Value)
          if (((string)row["IdentityMode"]) == "d")
            columnDef.Append(" GENERATED BY DEFAULT AS IDENTITY");
          else if (((string)row["IdentityMode"]) == "a")
            columnDef.Append(" GENERATED ALWAYS AS IDENTITY");

        // Counts rows so that a comma follows every column except the last.
        ++index;
        if (index != tableSchema.Rows.Count)
          columnDef.Append(",\n");

        writer.Write(columnDef);
        // Column comments are collected and written once the table exists.
        if ((row["comment"] != DBNull.Value) && !string.IsNullOrEmpty((string)row["comment"]))
          columnsComment.Add(columnName, (string)row["comment"]);
      }
      writer.Write("\n)");
      if (tableDescription.HasOids)
        writer.Write(" WITH OIDS");

      // The Tablespace field of TableInfo is written as the tablespace name here.
      if (!string.IsNullOrEmpty(tableDescription.Tablespace) && _includeTablespaces)
        writer.Write(string.Format(" TABLESPACE {0}", QuoteNames ? PgSqlUtils.QuoteName(tableDescription.Tablespace) : PgSqlUtils.QuoteIfNeed(tableDescription.Tablespace)));

      writer.Write(";\n");

      if (!string.IsNullOrEmpty(tableDescription.Description))
        WriteComment(fullTableName, "TABLE", tableDescription.Description, writer);
      foreach (KeyValuePair<string, string> columnComment in columnsComment)
        WriteComment(fullTableName + "." + columnComment.Key, "COLUMN", columnComment.Value, writer);
    }

    /// <summary>
    /// Writes the rows of one open reader as INSERT statements, one per row or several per
    /// statement, and then closes the reader.
    /// </summary>
    private void WriteTableData(PgSqlDataReader reader, TextWriter writer, string schemaName, string tableName, DataTable columns)
    {
      int bufferSize = 0;
      bool firstTime = true;
      bool prependComma = false;
      string[] arrTblName = tableName.Split('.');

      // An unqualified name gets the schema prefix, quoted as QuoteNames requires.
      if (arrTblName.Length == 1 && !ConnectionStringHelper.StringIsEmpty(schemaName))
      {
        if (QuoteNames)
          tableName = PgSqlUtils.QuoteName(schemaName) + "." + tableName;
        else
          tableName = PgSqlUtils.QuoteIfNeed(schemaName) + "." + tableName;
      }
      
      string insertCommand = string.Format("INSERT INTO {0} VALUES ", tableName);
      // When any column has an identity mode, an explicit column list without those columns is
      // written. WriteTableRow skips the same columns, so the server generates their values on
      // restore.
      if ((columns.Columns.Contains("identitymode")) && (columns.Select("identitymode is not null and identitymode<>''").Length != 0))
      {
        string insertFields = "";
        foreach (DataRow dr in columns.Rows)
        {
          if ((dr["IdentityMode"] == DBNull.Value) || !(((string)dr["IdentityMode"]) != ""))
          {
            if (!string.IsNullOrEmpty(insertFields))
              insertFields += ",";
            insertFields += QuoteNames ? PgSqlUtils.QuoteName((string)dr["ColumnName"]) : PgSqlUtils.QuoteIfNeed((string)dr["ColumnName"]);
          }
        }
        insertCommand = string.Format("INSERT INTO {0}({1}) VALUES ", tableName, insertFields);
      }
      if (reader.HasRows)
      {
        writer.Write("\n");
        // One INSERT statement per row.
        if (!_useMultiRowInsert)
        {
          while (reader.Read())
          {
            writer.Write(insertCommand + "(");
            WriteTableRow(reader, writer, columns);
            writer.Write(");\n");
          }
        }
        else
        {
          while (reader.Read())
          {
            // A new statement starts here, and its running size starts at the header length plus
            // 2.
            if (firstTime) {
              writer.Write(insertCommand);
              bufferSize = insertCommand.Length + 2;
              firstTime = false;
            }
            else if (prependComma)
              writer.Write(",");

            int length = GetWriterLength(writer);
            writer.Write("(");
            WriteTableRow(reader, writer, columns);
            writer.Write(")");

            // Adds what the row itself added to the writer. For example, with MaxLineLength 100
            // and a 30-character header the size starts at 32, and rows of 40 characters bring it
            // to 72 and then 112. The statement closes after the second row, and the third row
            // starts a new INSERT.
            bufferSize += GetWriterLength(writer) - length;
            if (bufferSize >= MaxLineLength)
            {
              firstTime = true;
              prependComma = false;
              writer.Write(";\n");
            }
            else
              prependComma = true;
          }
          // A statement still open after the last row is closed, and a line break ends the table's
          // data.
          if (prependComma)
            writer.Write(";");
          writer.Write("\r\n");
        }
      }

      // The reader is closed here, so callers cannot read from it afterwards.
      reader.Close();
    }

    /// <summary>
    /// Writes one row's values separated by commas, leaving out identity columns, and records OIDs
    /// for large-object output.
    /// </summary>
    private void WriteTableRow(PgSqlDataReader reader, TextWriter writer, DataTable schemaTable)
    {
      // firstTime turns true after the first written value; from then on, each value is preceded
      // by a comma.
      bool firstTime = false;
      for (int i = 0; i < reader.FieldCount; i++)
      {
        // Columns with a non-empty IdentityMode are skipped, matching the column list built in
        // WriteTableData.
        if (!schemaTable.Columns.Contains("IdentityMode") || (schemaTable.Rows[i]["IdentityMode"] == DBNull.Value) || !(((string)schemaTable.Rows[i]["IdentityMode"]) != ""))
        {
          if (firstTime)
            writer.Write(", ");
          firstTime = true;
          if (reader.IsDBNull(i))
            writer.Write("NULL");
          else
          {
            try
            {
              PgSqlType type = reader.GetColumnType(i);
              object providerSpecValue = reader.GetProviderSpecificValue(i);
              // char values have their trailing padding spaces trimmed.
              if ((type == PgSqlType.Char) && (providerSpecValue is string))
                providerSpecValue = ((string)providerSpecValue).TrimEnd(' ');

              // bytea values become a binary string literal, with an E prefix when the
              // connection's plugin does not use conforming encoding. Geometry columns are wrapped
              // in ST_GeomFromEWKB(...::bytea).
              if (type == PgSqlType.ByteA)
              {
                bool isGeometry = (reader.GetDataTypeName(i) == "GEOMETRY");
                if (isGeometry)
                  writer.Write("ST_GeomFromEWKB(");
                if (!Connection.Plugin.ConformingEncoding)
                  writer.Write("E");
                writer.Write("'");
                PgSqlUtils.BytesToBinaryString(PgSqlUtils.ObjectToByteArray(providerSpecValue, providerSpecValue.GetType(), Connection.Plugin.Settings.FormatSettings), writer);
                writer.Write("'");
                if (isGeometry)
                  writer.Write("::bytea)");
              }
              else
                writer.Write(PgSqlUtils.ParamValueToStr(Connection.Plugin.Settings.FormatSettings, type, providerSpecValue, true, Connection.Plugin.ConformingEncoding));
            }
            catch
            {
              throw;
            }

            // Each OID found in an OID column is recorded once for WriteLargeObjects.
            if (DumpLargeObjects && reader.GetDataTypeName(i) == "OID")
            {
              int oid = reader.GetInt32(i);
              if (!_oids.Contains(oid))
                _oids.Add(oid);
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes CREATE USER statements (and DROP USER with IncludeDrop) for the roles in pg_shadow,
    /// and returns their quoted names.
    /// </summary>
    private Dictionary<string, bool> WriteRoles(TextWriter writer)
    {
      Dictionary<string, bool> roles = new Dictionary<string, bool>();

      using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
      {
        bool v81 = true;
        PgSqlDataReader reader = null;

        try
        {
          // Leaves out the owner of template0. If the query with valuntil fails, it is retried
          // without that column.
          command.CommandText = "SELECT usename, usesysid, passwd, usecreatedb, usesuper, CAST(valuntil AS timestamp)\nFROM pg_shadow WHERE usesysid <> (SELECT datdba FROM pg_database WHERE datname = 'template0')";
          reader = command.ExecuteDataReader();
        }
        catch
        {
          v81 = false;
          try
          {
            command.CommandText = "SELECT usename, usesysid, passwd, usecreatedb, usesuper\nFROM pg_shadow WHERE usesysid <> (SELECT datdba FROM pg_database WHERE datname = 'template0')";
            reader = command.ExecuteDataReader();
          }
          catch
          {
            // If both queries fail, no roles are written and an empty dictionary is returned,
            // which also turns off table grants.
            return roles;
          }
        }
        if (reader.HasRows)
          writer.Write("\n");
        while (reader.Read())
        {
          string lcUsename = reader.GetString(0);
          if (QuoteNames)
            lcUsename = PgSqlUtils.QuoteName(lcUsename);
          else
            lcUsename = PgSqlUtils.QuoteIfNeed(lcUsename);

          // With IncludeDrop each role is dropped first, with IF EXISTS from 08.02 on.
          if (IncludeDrop)
          {
            writer.Write("DROP USER ");
            if (Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0)
              writer.Write("IF EXISTS ");
            writer.Write(lcUsename);
            writer.Write(";\n");
          }

          writer.Write("CREATE USER ");
          writer.Write(lcUsename);
          // The role is recreated with its original system id and the stored password value.
          writer.Write(" WITH SYSID ");
          writer.Write(reader.GetString(1));
          if (!reader.IsDBNull(2))
            writer.Write(" PASSWORD '" + reader.GetString(2) + "'");

          if (reader.GetBoolean(3))
            writer.Write(" CREATEDB");
          else
            writer.Write(" NOCREATEDB");

          if (reader.GetBoolean(4))
            writer.Write(" SUPERUSER");
          else
            writer.Write(" NOSUPERUSER");

          // VALID UNTIL comes only from the first query, and only when the value is not
          // DateTime.MinValue.
          if (v81 && !reader.IsDBNull(5))
          {
            PgSqlTimeStamp validUntil = reader.GetPgSqlTimeStamp(5);
            if (validUntil.Value != DateTime.MinValue)
              writer.Write(" VALID UNTIL '" + validUntil.ToString("yyyy-MM-dd AD") + "'");
          }
          writer.Write(";\n");
          // The quoted name is stored, matching how WriteTableAcl quotes grantees before looking
          // them up.
          roles.Add(lcUsename, true);
        }
        reader.Close();
      }

      return roles;
    }

    /// <summary>
    /// Constructs the data type modifier from pg_attribute.atttypmod, e.g. precision and scale
    /// for the NUMERIC data type or the length for other types.
    /// </summary>
    /// <param name="typeId"></param>
    /// <param name="typeMod"></param>
    private string ConstructDataModifier(int typeId, int typeMod)
    {
      // -1 means the column has no modifier, giving an empty string.
      if (typeMod != -1) 
      {
        int digits;
        // NUMERIC packs the precision into the high 16 bits and the scale into the low 16 bits of
        // typmod minus 4. For example, typmod 655366 gives 655362, which yields (10,2).
        if (typeId == 1700) //NUMERIC
        {
          digits = (typeMod - 4) >> 16 & 65535;
          int decimalSeparators = (typeMod - 4) & 65535;
          return string.Format("({0},{1})", digits, decimalSeparators);
        }
        // Other types store their length plus 4, so typmod 24 gives (20).
        digits = typeMod - 4;
        return string.Format("({0})", digits);
      }
      return string.Empty;
    }

    /// <summary>
    /// Turns one table's relacl text into GRANT statements, including the grant-option form, for
    /// grantees that are dumped roles.
    /// </summary>
    private void WriteTableAcl(string strRowAcl, string schemaName, string tableName, Dictionary<string, bool> roles, TextWriter writer)
    {
      string nameAcl = null;
      if (QuoteNames)
        schemaName = PgSqlUtils.QuoteName(schemaName);
      else
        schemaName = PgSqlUtils.QuoteIfNeed(schemaName);
      // relacl text has the form {role1=arw/role2,...}; braces and spaces are trimmed before the
      // split on commas.
      strRowAcl = strRowAcl.Trim(new char[] { ' ', '{', '}' });

      string[] rolesACL = strRowAcl.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      foreach (string acl in rolesACL)
      {
        // Each entry splits on = into grantee and privileges. An entry with an empty grantee
        // yields a single part and is skipped.
        string[] roleAcl = acl.Trim('\"').Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
        if (roleAcl.Length == 2)
        {
          nameAcl = roleAcl[0].Trim(new char[] { '\\', '\"' });
          if (QuoteNames)
            nameAcl = PgSqlUtils.QuoteName(nameAcl);
          else
            nameAcl = PgSqlUtils.QuoteIfNeed(nameAcl);

          // Only grantees whose quoted name was written by WriteRoles get GRANT statements.
          if (roles.ContainsKey(nameAcl))
          {
            // The text after / names the grantor and is dropped.
            int acliIndex = roleAcl[1].IndexOf('/');
            string privilegesACL, privilegesGrantACL;

            PostgreSqlPrivilegesAcl(acliIndex != -1 ? roleAcl[1].Substring(0, acliIndex)
              : roleAcl[1], out privilegesACL, out privilegesGrantACL);

            if (!string.IsNullOrEmpty(privilegesACL))
              writer.Write(string.Format("GRANT {0} ON TABLE {1}.{2} TO {3};\n",
                privilegesACL, schemaName, tableName, nameAcl));
            if (!string.IsNullOrEmpty(privilegesGrantACL))
              writer.Write(string.Format("GRANT {0} ON TABLE {1}.{2} TO {3} WITH GRANT OPTION;\n",
                privilegesGrantACL, schemaName, tableName, nameAcl));
          }
        }
      }
    }

    /// <summary>
    /// Turns ACL letters into privilege keywords, split by whether a * follows the letter. For
    /// example, arw* gives INSERT, SELECT as plain privileges and UPDATE as a privilege with grant
    /// option.
    /// </summary>
    private static void PostgreSqlPrivilegesAcl(string privileges, out string privilegesACL, out string privilegesGrantACL)
    {
      StringBuilder sbPrivilegesACL = new StringBuilder();
      StringBuilder sbPrivilegesGrantACL = new StringBuilder();

      string curPrivilege = null;
      int i = 0;

      // The full set of table letters maps to ALL, both with and without grant option on every
      // letter.
      if (privileges == "arwdDxt")
      {
        privilegesACL = "ALL";
        privilegesGrantACL = string.Empty;
        return;
      }
      if (privileges == "a*r*w*d*D*x*t*")
      {
        privilegesACL = string.Empty;
        privilegesGrantACL = "ALL";
        return;
      }
      while (i < privileges.Length)
      {
        switch (privileges[i])
        {
          case 'r':
            {
              curPrivilege = "SELECT";
              break;
            }
          case 'w':
            {
              curPrivilege = "UPDATE";
              break;
            }
          case 'a':
            {
              curPrivilege = "INSERT";
              break;
            }
          case 'd':
            {
              curPrivilege = "DELETE";
              break;
            }
          case 'D':
            {
              curPrivilege = "TRUNCATE";
              break;
            }
          case 'x':
            {
              curPrivilege = "REFERENCES";
              break;
            }
          case 't':
            {
              curPrivilege = "TRIGGER";
              break;
            }
          case 'X':
            {
              curPrivilege = "EXECUTE";
              break;
            }
          case 'U':
            {
              curPrivilege = "USAGE";
              break;
            }
          case 'C':
            {
              curPrivilege = "CREATE";
              break;
            }
          case 'c':
            {
              curPrivilege = "CONNECT";
              break;
            }
          case 'T':
            {
              curPrivilege = "TEMPORARY";
              break;
            }
          // Unknown letters are ignored, and a * after one of them is then read as another unknown
          // character.
          default:
            curPrivilege = null;
            break;
        }
        i++;
        if (curPrivilege != null)
          if (i < privileges.Length && privileges[i] == '*')
          {
            if (sbPrivilegesGrantACL.Length > 0)
              sbPrivilegesGrantACL.Append(", " + curPrivilege);
            else
              sbPrivilegesGrantACL.Append(curPrivilege);
            i++;
          }
          else
            if (sbPrivilegesACL.Length > 0)
              sbPrivilegesACL.Append(", " + curPrivilege);
            else
              sbPrivilegesACL.Append(curPrivilege);
      }

      privilegesACL = sbPrivilegesACL.ToString();
      privilegesGrantACL = sbPrivilegesGrantACL.ToString();
    }

    /// <summary>
    /// Writes DROP PROCEDURAL LANGUAGE for every procedural language, adding IF EXISTS from 08.02
    /// on.
    /// </summary>
    private void WriteDropLanguages(TextWriter writer)
    {
      PgSqlCommand command = new PgSqlCommand(string.Empty, Connection);
      command.CommandText = @"SELECT l.lanname, l.lanpltrusted, c.proname AS handler, v.proname AS validator
                                FROM pg_language l
                                  LEFT JOIN pg_proc c ON c.oid = l.lanplcallfoid
                                  LEFT JOIN pg_proc v ON v.oid = l.lanvalidator
                                WHERE l.lanispl";

      using (PgSqlDataReader reader = command.ExecuteDataReader())
      {
        if (reader.HasRows)
          writer.Write("\n");
        while (reader.Read())
        {
          string lanName = reader.GetString(reader.GetOrdinal("lanname"));

          writer.Write("DROP PROCEDURAL LANGUAGE {0} {1};\n", (Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : ""), (QuoteNames ? PgSqlUtils.QuoteName(lanName) : PgSqlUtils.QuoteIfNeed(lanName)));
        }
      }
    }

    /// <summary>
    /// Writes DROP SCHEMA ... CASCADE for each given schema.
    /// </summary>
    private void WriteDropSchemas(TextWriter writer, string[] schemas)
    {
      if (schemas.Length != 0)
        writer.Write("\n");
      foreach (string sch in schemas)
      {
        // information_schema and pg_-prefixed schemas are skipped. CASCADE removes every object in
        // a dropped schema.
        if (sch != "information_schema" && !sch.StartsWith("pg_") && !sch.StartsWith("pg_temp_"))
          writer.Write("DROP SCHEMA {0} {1} CASCADE;\n", Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : "",
          QuoteNames ? PgSqlUtils.QuoteName(sch) : PgSqlUtils.QuoteIfNeed(sch));
      }
    }

    /// <summary>
    /// Writes DROP VIEW for each view of the selected schemas.
    /// </summary>
    private void WriteDropViews(TextWriter writer, string[] schemas)
    {
      string pattern = GetSchemaPattern(schemas);
      using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
      {
        command.CommandText = @"SELECT v.schemaname, v.viewname FROM pg_views v
                                   WHERE NOT (v.schemaname IN ('information_schema') OR v.schemaname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                     OR v.schemaname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + @")
                                     AND v.schemaname " + pattern + @"
                                   ORDER BY v.schemaname, v.viewname;";

        using (PgSqlDataReader reader = command.ExecuteDataReader())
        {
          if (reader.HasRows)
            writer.Write("\n");
          while (reader.Read())
          {
            string schemaName = reader.GetString(reader.GetOrdinal("schemaname"));
            string viewName = reader.GetString(reader.GetOrdinal("viewname"));

            if (QuoteNames)
            {
              schemaName = PgSqlUtils.QuoteName(schemaName);
              viewName = PgSqlUtils.QuoteName(viewName);
            }
            else
            {
              schemaName = PgSqlUtils.QuoteIfNeed(schemaName);
              viewName = PgSqlUtils.QuoteIfNeed(viewName);
            }

            // From 08.02 on, IF EXISTS and CASCADE are added so that missing views and dependent
            // views do not stop the script.
            if (PgSqlUtils.NormalizeServerVersion(Connection.ServerVersion).CompareTo("08.02") >= 0)
              writer.Write("DROP VIEW IF EXISTS {0}.{1} CASCADE;\n", schemaName, viewName);
            else
              writer.Write("DROP VIEW {0}.{1};\n", schemaName, viewName);
          }
        }
      }
    }

    /// <summary>
    /// Drops the foreign-key constraints (contype f) of the selected tables; WriteScript does this
    /// before dropping tables.
    /// </summary>
    private void WriteDropForeignKeys(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        string pattern = GetPattern(sch, Objects);
        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          command.CommandText = @"SELECT cls.relname, n.nspname, c.conname, pg_get_constraintdef(c.oid) AS def
                               FROM pg_constraint c
                                 INNER JOIN pg_class cls ON cls.oid = c.conrelid
                                 INNER JOIN pg_namespace n ON n.oid = cls.relnamespace
                               WHERE NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                               OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(sch) + @"'
                               AND cls.relname " + pattern + @"
                               AND c.contype = 'f';";

          using (PgSqlDataReader reader = command.ExecuteDataReader())
          {
            if (reader.HasRows)
              writer.Write("\n");
            while (reader.Read())
            {
              string relname = reader.GetString(reader.GetOrdinal("relname"));
              string nspname = reader.GetString(reader.GetOrdinal("nspname"));
              string conname = reader.GetString(reader.GetOrdinal("conname"));

              if (QuoteNames)
              {
                relname = PgSqlUtils.QuoteName(relname);
                nspname = PgSqlUtils.QuoteName(nspname);
                conname = PgSqlUtils.QuoteName(conname);
              }
              else
              {
                relname = PgSqlUtils.QuoteIfNeed(relname);
                nspname = PgSqlUtils.QuoteIfNeed(nspname);
                conname = PgSqlUtils.QuoteIfNeed(conname);
              }

              writer.Write("ALTER TABLE ONLY {0}.{1} DROP CONSTRAINT {2};\n", nspname, relname, conname);
            }
            continue;
          }
        }
      }
    }

    /// <summary>
    /// Writes DROP TABLE ... CASCADE for each selected ordinary table, which also removes objects
    /// depending on it, such as its indexes and triggers.
    /// </summary>
    private void WriteDropTables(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        string pattern = GetPattern(sch, Objects);
        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          command.CommandText = @"SELECT c.oid, pg_get_userbyid(relowner) AS owner, n.nspname, ts.spcname, c.relname, relhasoids
                                  FROM pg_class c
                                    INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                    LEFT JOIN pg_tablespace ts ON ts.oid = c.reltablespace
                                  WHERE c.relkind = 'r'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(sch) + @"'
                                    AND c.relname " + pattern + ";";

          using (PgSqlDataReader reader = command.ExecuteDataReader())
          {
            if (reader.HasRows)
              writer.Write("\n");
            while (reader.Read())
            {
              string relName = reader.GetString(reader.GetOrdinal("relname"));
              string nspName = reader.GetString(reader.GetOrdinal("nspname"));

              if (QuoteNames)
              {
                relName = PgSqlUtils.QuoteName(relName);
                nspName = PgSqlUtils.QuoteName(nspName);
              }
              else
              {
                relName = PgSqlUtils.QuoteIfNeed(relName);
                nspName = PgSqlUtils.QuoteIfNeed(nspName);
              }

              writer.Write("DROP TABLE {0} {1}.{2} CASCADE;\n",
                Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : "",
                nspName, relName);
            }
            continue;
          }
        }
      }
    }

    /// <summary>
    /// Drops the standalone composite types of the selected schemas, using the same filter as
    /// WriteTypes.
    /// </summary>
    private void WriteDropTypes(TextWriter writer, string[] schemas)
    {
      string pattern = GetSchemaPattern(schemas);
      using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
      {
        command.CommandText = @"SELECT t.typname, n.nspname, pg_get_userbyid(t.typowner) AS owner, t.typrelid
                                  FROM pg_type t
                                  INNER JOIN pg_namespace n ON n.oid = t.typnamespace
                                  WHERE t.typtype = 'c'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + @")
                                    AND n.nspname " + pattern + @"
                                    AND NOT EXISTS (
                                      SELECT 1 FROM pg_depend
                                      WHERE objid = t.oid AND refobjid = t.typrelid AND deptype = 'i')";

        using (PgSqlDataReader reader = command.ExecuteDataReader())
        {
          if (reader.HasRows)
            writer.Write("\n");
          while (reader.Read())
          {
            string typName = reader.GetString(reader.GetOrdinal("typname"));
            string typSchema = reader.GetString(reader.GetOrdinal("nspname"));

            if (QuoteNames)
            {
              typName = PgSqlUtils.QuoteName(typName);
              typSchema = PgSqlUtils.QuoteName(typSchema);
            }
            else
            {
              typName = PgSqlUtils.QuoteIfNeed(typName);
              typSchema = PgSqlUtils.QuoteIfNeed(typSchema);
            }

            writer.Write("DROP TYPE {0} {1}.{2};\n", Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : "",
              typSchema, typName);
          }
        }
      }
    }

    /// <summary>
    /// Drops the domains (typtype d) of the selected schemas.
    /// </summary>
    private void WriteDropDomains(TextWriter writer, string[] schemas)
    {
      string pattern = GetSchemaPattern(schemas);
      using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
      {
        command.CommandText = @"SELECT t.typname, n.nspname
                                  FROM pg_type t
                                     INNER JOIN pg_namespace n ON n.oid = t.typnamespace
                                  WHERE t.typtype = 'd'
                                     AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                     OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + @")
                                     AND n.nspname " + pattern + ";";

        using (PgSqlDataReader reader = command.ExecuteDataReader())
        {
          if (reader.HasRows)
            writer.Write("\n");
          while (reader.Read())
          {
            string typName = reader.GetString(reader.GetOrdinal("typname"));
            string typSchema = reader.GetString(reader.GetOrdinal("nspname"));

            if (QuoteNames)
            {
              typName = PgSqlUtils.QuoteName(typName);
              typSchema = PgSqlUtils.QuoteName(typSchema);
            }
            else
            {
              typName = PgSqlUtils.QuoteIfNeed(typName);
              typSchema = PgSqlUtils.QuoteIfNeed(typSchema);
            }

            writer.Write("DROP DOMAIN {0} {1}.{2};\n", Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : "",
              typSchema, typName);
          }
        }
      }
    }

    /// <summary>
    /// Writes DROP SEQUENCE for the sequences of each schema.
    /// </summary>
    private void WriteDropSequences(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        string pattern = GetPattern(sch, Objects);

        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          StringBuilder sbSql = new StringBuilder();
          sbSql.Append(@"SELECT c.relname, n.nspname, pg_get_userbyid(c.relowner) AS owner, c.oid
                                  FROM pg_class c
                                    INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                  WHERE c.relkind = 'S'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(sch) + "'");
          // When tables are dropped as well, sequences depending on a selected table are left out,
          // because they go away with the table.
          if ((_dumpType & DumpOptions.Tables) == DumpOptions.Tables)
            sbSql.Append(" AND NOT EXISTS (" +
                                  @"
                                SELECT 1 FROM pg_depend d
                                  INNER JOIN pg_class t ON t.oid = d.refobjid
                                WHERE d.objid = c.oid
                                  AND d.refclassid = (SELECT oid FROM pg_class WHERE relname = 'pg_class')
                                  AND t.relname " + pattern + ")");

          sbSql.Append(" ORDER BY n.nspname, c.relname;");
          command.CommandText = sbSql.ToString();
          using (PgSqlDataReader reader = command.ExecuteDataReader())
          {
            if (reader.HasRows)
              writer.Write("\n");
            while (reader.Read())
            {
              string seqName = reader.GetString(reader.GetOrdinal("relname"));
              string nspName = reader.GetString(reader.GetOrdinal("nspname"));

              if (QuoteNames)
              {
                seqName = PgSqlUtils.QuoteName(seqName);
                nspName = PgSqlUtils.QuoteName(nspName);
              }
              else
              {
                seqName = PgSqlUtils.QuoteIfNeed(seqName);
                nspName = PgSqlUtils.QuoteIfNeed(nspName);
              }

              writer.Write("DROP SEQUENCE {0} {1}.{2};\n",
                Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : "",
                nspName, seqName);
            }
            continue;
          }
        }
      }
    }

    /// <summary>
    /// Used only when tables are not dropped; drops each non-constraint trigger on the selected
    /// tables.
    /// </summary>
    private void WriteDropTriggers(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        string pattern = GetPattern(sch, Objects);
        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          command.CommandText = @"SELECT n.nspname, tr.tgname, cls.relname
                                FROM pg_trigger tr
                                  INNER JOIN pg_class cls ON cls.oid = tr.tgrelid
                                  INNER JOIN pg_namespace n ON n.oid = cls.relnamespace
                                WHERE NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                  OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(sch) + @"'
                                  AND cls.relname " + pattern + @" 
                                  AND NOT tgisconstraint";
          // From 09.00 on, internal triggers are excluded too.
          if (PgSqlUtils.NormalizeServerVersion(Connection.ServerVersion).CompareTo("09.00") >= 0)
            command.CommandText += " AND NOT tgisinternal;";

          using (PgSqlDataReader reader = command.ExecuteDataReader())
          {
            if (reader.HasRows)
              writer.Write("\n");
            while (reader.Read())
            {
              string nspname = reader.GetString(reader.GetOrdinal("nspname"));
              string tgname = reader.GetString(reader.GetOrdinal("tgname"));
              string relname = reader.GetString(reader.GetOrdinal("relname"));

              if (QuoteNames)
              {
                nspname = PgSqlUtils.QuoteName(nspname);
                tgname = PgSqlUtils.QuoteName(tgname);
                relname = PgSqlUtils.QuoteName(relname);
              }
              else
              {
                nspname = PgSqlUtils.QuoteIfNeed(nspname);
                tgname = PgSqlUtils.QuoteIfNeed(tgname);
                relname = PgSqlUtils.QuoteIfNeed(relname);
              }

              writer.Write("DROP TRIGGER {0} {1} ON {2}.{3};\n",
                Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : "",
                tgname, nspname, relname);
            }
            continue;
          }
        }
      }
    }

    /// <summary>
    /// Writes DROP FUNCTION with an argument-type signature for either the trigger functions or all
    /// other functions of the selected schemas.
    /// </summary>
    private void WriteDropFunctions(TextWriter writer, string[] schemas, bool triggerOnly)
    {
      string pattern = GetSchemaPattern(schemas);
      // LIKE 'trigger' keeps only trigger functions. '%' keeps every function, and trigger
      // functions are then skipped in the loop.
      string typeMask = triggerOnly ? "'trigger'" : "'%'";
      using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
      {
        command.CommandText = @"SELECT p.proname, n.nspname, pg_get_userbyid(p.proowner) AS owner,
                                   p.prosecdef, p.proisstrict, p.proretset, p.provolatile,
                                   p.prorettype, p.proargtypes, p.proallargtypes, p.proargmodes, p.proargnames,
                                   p.prosrc, p.oid, t.typname
                                FROM pg_proc p
                                   INNER JOIN pg_namespace n ON n.oid = p.pronamespace
                                   INNER JOIN pg_type t ON t.oid = prorettype
                                WHERE NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                  OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + @")
                                  AND n.nspname " + pattern + @"
                                  AND t.typname like " + typeMask + @"
                                  ORDER BY n.nspname, p.proname;";
        using (PgSqlDataReader reader = command.ExecuteDataReader())
        {
          if (reader.HasRows)
            writer.Write("\n");
          while (reader.Read())
          {
            string typname = reader.GetString(reader.GetOrdinal("typname"));
            if (typname == null)
              continue;
            if (!triggerOnly && typname == "trigger")
              continue;

            string nspname = reader.GetString(reader.GetOrdinal("nspname"));
            string proname = reader.GetString(reader.GetOrdinal("proname"));
            int[] ordArgTypes = reader.GetOidVector(reader.GetOrdinal("proargtypes"));
            int[] ordAllArgTypes = reader.GetOidVector(reader.GetOrdinal("proallargtypes"));

            if (QuoteNames)
            {
              nspname = PgSqlUtils.QuoteName(nspname);
              proname = PgSqlUtils.QuoteName(proname);
            }
            else
            {
              nspname = PgSqlUtils.QuoteIfNeed(nspname);
              proname = PgSqlUtils.QuoteIfNeed(proname);
            }

            int[] types = null;
            // DROP FUNCTION needs the input argument types to pick one overload; proargtypes
            // supplies them.
            if (ordArgTypes != null && ordArgTypes.Length > 0)
              types = ordArgTypes;

            writer.Write("DROP FUNCTION {0} {1}.{2}(",
                  Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : "",
                  nspname, proname);

            StringBuilder sb = new StringBuilder();
            if (types != null)
            {
              for (int i = 0; i < types.Length; i++)
              {
                // A type name is taken from the PgSqlType enum when it has a member with that
                // numeric value; otherwise pg_type is queried by OID.
                string typeName = Enum.GetName(typeof(PgSqlType), types[i]);

                if (sb.Length != 0)
                  sb.Append(", ");
                if (typeName == null)
                {
                  PgSqlCommand command2 = new PgSqlCommand(string.Empty, Connection);
                  command2.CommandText = string.Format(@"SELECT typname FROM pg_type t WHERE t.oid = {0}", types[i]);
                  using (PgSqlDataReader reader2 = command2.ExecuteDataReader())
                  {
                    if (reader2.Read())
                    {
                      typeName = reader2.GetString(reader2.GetOrdinal("typname"));
                      sb.Append(typeName);
                    }
                  }
                }
                else
                  sb.Append(typeName);
              }

              writer.Write(sb + ");\n");
            }
            else
              writer.Write(");\n");
          }
        }
      }
    }

    /// <summary>
    /// Drops every aggregate returned for the connection's user name across all schemas, with its
    /// input type or * as the signature. Names are written without a schema.
    /// </summary>
    private void WriteDropAggregates(TextWriter writer)
    {
      string sql = null;
      string nameAggregate = null;
      string inputTypename = null;

      DataTable aggregates = Connection.GetSchema("aggregatefunctions", new string[] { null, null, Connection.Username });
      foreach (DataRow row in aggregates.Rows)
      {
        nameAggregate = row["function"] as string;
        inputTypename = row["inputtypename"] as string;

        if (QuoteNames)
          nameAggregate = PgSqlUtils.QuoteName(nameAggregate);

        sql = "\nDROP AGGREGATE ";
        if (Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0)
          sql += "IF EXISTS ";
        sql += nameAggregate;

        if (!string.IsNullOrEmpty(inputTypename))
        {
          inputTypename = inputTypename.ToLower() == "any" ? PgSqlUtils.QuoteName(inputTypename) : inputTypename;
          sql = sql + "(" + inputTypename + ");";
        }
        else
          sql += "(*);";

        writer.Write(sql);
      }
    }

    /// <summary>
    /// Used only when tables are not dropped. Drops the indexes of the selected tables that have no
    /// internal dependency, matching the filter in WriteIndexes.
    /// </summary>
    private void WriteDropIndexes(TextWriter writer, string[] schemas)
    {
      foreach (string sch in schemas)
      {
        string pattern = GetPattern(sch, Objects);
        using (PgSqlCommand command = new PgSqlCommand(string.Empty, Connection))
        {
          command.CommandText = @"SELECT n.nspname, c.relname
                                  FROM pg_class c
                                    INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                    INNER JOIN pg_index i ON i.indexrelid = c.oid
                                    INNER JOIN pg_class cls ON cls.oid = i.indrelid
                                  WHERE c.relkind = 'i'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(sch) + @"'
                                    AND cls.relname " + pattern + @"
                                    AND NOT EXISTS (
                                      SELECT 1 FROM pg_depend
                                      WHERE objid = c.oid AND deptype = 'i')";
          using (PgSqlDataReader reader = command.ExecuteDataReader())
          {
            if (reader.HasRows)
              writer.Write("\n");
            while (reader.Read())
            {
              string nspname = reader.GetString(reader.GetOrdinal("nspname"));
              string relname = reader.GetString(reader.GetOrdinal("relname"));

              if (QuoteNames)
              {
                nspname = PgSqlUtils.QuoteName(nspname);
                relname = PgSqlUtils.QuoteName(relname);
              }
              else
              {
                nspname = PgSqlUtils.QuoteIfNeed(nspname);
                relname = PgSqlUtils.QuoteIfNeed(relname);
              }

              writer.Write("DROP INDEX {0} {1}.{2};\n",
                Connection.GetPlugin().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : "",
                nspname, relname);
            }
            continue;
          }
        }
      }
    }

    #endregion
  }
}
