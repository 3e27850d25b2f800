/*
 * Generates a PostgreSQL SQL script from the system catalogs of an open connection, and can also
 * replay such a script through a script executor. WriteDump drives the export: it writes an
 * optional header and session SET lines, works out which schemas to visit, optionally emits users,
 * then writes DROP statements and CREATE statements in dependency order, table rows as INSERT
 * statements, and finally large objects. Most helpers run one catalog query per schema, narrowed
 * to the selected tables or schemas by an IN or LIKE clause from GetStringOfTables or
 * GetStringOfSchemas, and write straight to the shared TextWriter. Two fields carry state through
 * one export: the user set returned by DumpUsers, which gates GRANT output in DumpData, and the
 * large-object OID list that is filled while rows are written and drained by SaveLargeObjects at
 * the end. Identifiers are mostly quoted with QuoteName when UseDoubleQuotes is set and with
 * QuoteIfNeed otherwise.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;


using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

using Devart.Common;

namespace Devart.Data.PostgreSql
{
	/// <summary>
	/// This class is used to export and import data.
	/// </summary>
	[DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlDumpSerializer, Devart.Data.PostgreSql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[LocalizedDescription("DbDump_Description")]
	[Designer("Devart.Data.PostgreSql.Design.PgSqlDumpDesigner, Devart.Data.PostgreSql.Design")]
	[DesignTimeVisible(true), ToolboxItem(true)]
	internal sealed class PgSqlDump : DbDump
	{
		#region Fields

		/// <summary>
		/// When true, WriteValues records the OID of every non-null OID-typed column value it
		/// writes, and WriteDump calls SaveLargeObjects afterwards unless the mode is schema-only.
		/// </summary>
		private bool includeBlobs = false;
		/// <summary>
		/// Either this flag or the Users bit of options makes WriteDump call DumpUsers. The
		/// returned user set is what lets DumpData write GRANT statements, so leaving both off also
		/// turns grants off.
		/// </summary>
		private bool includeUsers = false;
		private bool includeTablespaces = false;
		/// <summary>
		/// Bit set of DumpObjects values. WriteDump tests it one flag at a time to choose which
		/// drop and create helpers run. A value of zero makes WriteDump return before writing even
		/// the header.
		/// </summary>
		private DumpObjects options;
		/// <summary>
		/// Created fresh at the start of every WriteDump, filled by WriteValues while table rows
		/// are written, and read by SaveLargeObjects at the very end. It therefore holds the
		/// distinct large-object OIDs referenced by the rows of the current export only.
		/// </summary>
		private List<int> largeObjectsOidList = null;
		/// <summary>
		/// Largest number of bytes SaveLargeObjects puts into one lowrite call. Zero means each
		/// large object is written in a single call.
		/// </summary>
		private int blockSize = 0;
		/// <summary>
		/// Quoted user names returned by DumpUsers. DumpData fetches a table's ACL only when this
		/// is non-null and non-empty, and GetGrants writes a GRANT only for a grantee whose quoted
		/// name is a key here, so both places must quote names the same way.
		/// </summary>
		private Dictionary<string, bool> dumpedUsers = null;
		private const int DefaultMaxInsertLength = 16384;
		/// <summary>
		/// Selects how WriteData writes rows: true packs consecutive rows into multi-row INSERT
		/// statements bounded by MaxInsertLength, false writes one INSERT per row. No rows are left
		/// out in either case.
		/// </summary>
		private bool skipData = false;
		/// <summary>
		/// Query for the relacl array of one ordinary table. The {0} and {1} placeholders receive
		/// the schema name and table name after EscapeLiteral, because both are pasted inside
		/// single-quoted literals.
		/// </summary>
		private const string AclQuery = @"SELECT relacl
FROM pg_class rel
INNER JOIN pg_namespace ns ON relnamespace = ns.oid
WHERE relkind = 'r' AND ns.nspname = '{0}' AND relname = '{1}' ";
		/// <summary>
		/// Never null, because the SchemaName setter maps null to an empty string. The empty value
		/// means every user schema is dumped; a non-empty value limits the export to that one
		/// schema.
		/// </summary>
		private string savedSchemaName = string.Empty;
		/// <summary>
		/// Read only in the multi-row path of WriteData. Starts at 16384 characters, the
		/// DefaultMaxInsertLength constant.
		/// </summary>
		private int maxInsertLength = DefaultMaxInsertLength;

		#endregion Fields

		#region Ctors

		public PgSqlDump()
			: base()
		{
			// By default a new instance exports table definitions with their data and the table
			// constraints, and nothing else.
			this.options = DumpObjects.Tables | DumpObjects.Constraints;
			this.blockSize = 0;
		}

		public PgSqlDump(PgSqlConnection connection)
			: this()
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			// The base class stores the connection; the typed Connection property only casts it
			// back to PgSqlConnection.
			Connection = connection;
		}

		#endregion Ctors

		#region Properties

		/// <summary>
		/// Gets or sets the database connection.
		/// </summary>
		public new PgSqlConnection Connection
		{
			get
			{
				return (PgSqlConnection)base.Connection;
			}
			set
			{
				base.Connection = value;
			}
		}

		/// <summary>
		/// Gets or sets whether only the schema is dumped.
		/// </summary>
		public bool SchemaOnly
		{
			get
			{
				// Derived from the base class flags, so it is true only when the mode includes the
				// schema and excludes data. Setting it to false selects DumpMode.All rather than
				// the mode that was active before.
				return IncludeSchema && !IncludeData;
			}
			set
			{
				base.Mode = value ? DumpMode.Schema : DumpMode.All;
			}
		}

		/// <summary>
		/// Gets or sets whether large objects should be dumped.
		/// </summary>
		public bool IncludeBlobs
		{
			get
			{
				return includeBlobs;
			}
			set
			{
				includeBlobs = value;
			}
		}

		/// <summary>
		/// Gets or sets whether users should be dumped.
		/// </summary>
		public bool IncludeUsers
		{
			get
			{
				return includeUsers;
			}
			set
			{
				includeUsers = value;
			}
		}

		/// <summary>
		/// Gets or sets whether tablespaces of tables should be dumped.
		/// </summary>
		public bool IncludeTablespaces
		{
			get
			{
				return includeTablespaces;
			}
			set
			{
				includeTablespaces = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the schema to dump.
		/// </summary>
		public string SchemaName
		{
			get
			{
				return savedSchemaName;
			}
			set
			{
				// Null is stored as an empty string so later code can compare against string.Empty
				// and call string methods without a null check.
				if (value == null)
				{
					savedSchemaName = string.Empty;
					return;
				}
				savedSchemaName = value;
			}
		}

		public override string Prefix
		{
			get
			{
				return base.Prefix;
			}
			set
			{
				base.Prefix = value;
			}
		}

		public override string ScriptText
		{
			get
			{
				return base.ScriptText;
			}
			set
			{
				base.ScriptText = value;
			}
		}

		/// <summary>
		/// Gets or sets which database objects are dumped.
		/// </summary>
		public DumpObjects Options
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
		/// Gets or sets whether table constraints should be dumped.
		/// </summary>
		public bool IncludeConstraints
		{
			get
			{
				// Reads and toggles only the Constraints bit of Options and keeps the other bits.
				// For example, Tables|Constraints set to false becomes Tables.
				return (this.Options & DumpObjects.Constraints) == DumpObjects.Constraints;
			}
			set
			{
				if (value)
					this.Options = this.Options | DumpObjects.Constraints;
				else
					this.Options = this.Options & ~DumpObjects.Constraints;
			}
		}

		/// <summary>
		/// Gets or sets the size of the blocks in which large objects are written.
		/// </summary>
		public int BlockSize
		{
			get
			{
				return this.blockSize;
			}
			set
			{
				// Negative sizes are rejected. Zero is accepted and makes SaveLargeObjects write
				// each object in one block.
				if (value < 0)
					throw new ArgumentOutOfRangeException("newBlockSize", value, ErrorMessages.GetString("ArgumentOutOfRangeNegativeValue", "BlockSize"));
				else
					this.blockSize = value;
			}
		}

		/// <summary>
		/// Gets or sets whether several rows are written in one INSERT statement.
		/// </summary>
		public bool SkipData
		{
			get
			{
				return this.skipData;
			}
			set
			{
				this.skipData = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximal length of one INSERT statement with several rows.
		/// </summary>
		public int MaxInsertLength
		{
			get
			{
				return maxInsertLength;
			}
			// Not validated. WriteData compares the running statement length against it only when
			// SkipData is true, and a value of zero or less closes the statement after every row.
			set
			{
				maxInsertLength = value;
			}
		}
		#endregion Properties

		public event DumpProgressHandler Progress;

		protected override Encoding GetEncoding()
		{
			// A Unicode connection produces a UTF-8 script; otherwise the helper's default
			// encoding is used. The result should match the client_encoding that WritePgDump
			// writes into the script.
			if (Connection != null && Connection.IsUnicode)
				return System.Text.Encoding.UTF8;
			
			return EncodingHelper.GetDefaultEncoding();
		}


		#region Methods

		/// <summary>
		/// Exports the database to a TextWriter.
		/// </summary>
		protected override void WriteDump(TextWriter sw)
		{
			// Recreated here so OIDs collected by an earlier export are not written again.
			largeObjectsOidList = new List<int>();
			Dictionary<string, string> schemaList = new Dictionary<string, string>();

			CheckConnection();
			// With no object kinds selected, nothing at all is written, not even the header.
			if (this.options == 0)
				return;

			if (this.GenerateHeader)
				WriteHeader(sw);
			// The session SET lines come before any object statement so they govern how the rest
			// of the script is parsed when it runs.
			WritePgDump(sw);

			// With a SchemaName set, GetListOfSchemas returns at most that schema. If it is
			// missing from pg_namespace it is still added with no description, so the per-schema
			// queries run for it and simply find nothing.
			schemaList = GetListOfSchemas(this.savedSchemaName);
			if (!string.IsNullOrEmpty(this.savedSchemaName) && schemaList.Count == 0)
				schemaList.Add(this.savedSchemaName, null);

			// The helpers take a string array of schema names, so the dictionary keys are copied
			// into one in enumeration order.
			string[] schemaKeys = new string[schemaList.Count];
			int i = 0;
			foreach (string key in schemaList.Keys)
				schemaKeys[i++] = key;

			// Users are handled before any table because DumpData needs the returned set to decide
			// whether to write GRANT statements. DumpUsers also writes its own DROP USER lines
			// when IncludeDrop is set.
			if (includeUsers || (this.options & DumpObjects.Users) == DumpObjects.Users)
				dumpedUsers = DumpUsers(sw);

			// Stays true until schemas are dropped. The DROP SCHEMA statements use CASCADE, so
			// every later per-object drop would be redundant.
			bool dropNext = true;

			// Drops are written only when IncludeDrop is set and the mode is not data-only. They
			// go roughly in reverse dependency order, so aggregates, triggers, functions, views
			// and foreign keys disappear before the tables, types, domains and sequences they
			// refer to.
			if (this.IncludeDrop && this.Mode != DumpMode.Data)
			{
				if ((this.options & DumpObjects.Languages) == DumpObjects.Languages && dropNext)
					DropLanguages(sw);

				// Languages are dropped before this check because they do not live in a schema.
				// Once DROP SCHEMA ... CASCADE is written, dropNext turns false and every
				// remaining drop block is skipped.
				if ((this.options & DumpObjects.Schemas) == DumpObjects.Schemas && dropNext)
				{
					DropSchemas(sw, schemaKeys);
					dropNext = false;
				}

				if ((this.options & DumpObjects.Aggregates) == DumpObjects.Aggregates && dropNext)
					DropAggregates(sw);

				// When Tables is also selected, DROP TABLE ... CASCADE already removes the
				// triggers, so separate DROP TRIGGER lines are written only when triggers are
				// exported without their tables. Trigger functions are dropped in both cases.
				if ((this.options & DumpObjects.Triggers) == DumpObjects.Triggers && dropNext)
				{
					if ((this.options & DumpObjects.Tables) != DumpObjects.Tables)
						DropTriggers(sw, schemaKeys);
					DropFunctions(sw, schemaKeys, true);
				}

				if ((this.options & DumpObjects.Functions) == DumpObjects.Functions && dropNext)
					DropFunctions(sw, schemaKeys, false);

				if ((this.options & DumpObjects.Views) == DumpObjects.Views && dropNext)
					DropViews(sw, schemaKeys);

				if ((this.options & DumpObjects.Constraints) == DumpObjects.Constraints && dropNext)
					DropConstraints(sw, schemaKeys);

				if ((this.options & DumpObjects.Tables) == DumpObjects.Tables && dropNext)
					DropTables(sw, schemaKeys);

				if ((this.options & DumpObjects.Types) == DumpObjects.Types && dropNext)
					DropTypes(sw, schemaKeys);

				if ((this.options & DumpObjects.Domains) == DumpObjects.Domains && dropNext)
					DropDomains(sw, schemaKeys);

				if ((this.options & DumpObjects.Sequences) == DumpObjects.Sequences && dropNext)
					DropSequences(sw, schemaKeys);

				// Indexes go with their tables under DROP TABLE ... CASCADE, so separate DROP
				// INDEX lines are written only when tables are not selected.
				if ((this.options & DumpObjects.Indexes) == DumpObjects.Indexes &&
					(this.options & DumpObjects.Tables) != DumpObjects.Tables && dropNext)
					DropIndexes(sw, schemaKeys);
			}

			// Creation follows dependencies. Languages and schemas come first, then domains and
			// composite types that columns may use, then tables with their rows, then sequences,
			// functions, triggers and aggregates. Column defaults, constraints, indexes and views
			// come last because they refer to objects created earlier.
			if (this.Mode != DumpMode.Data)
			{
				if ((this.options & DumpObjects.Languages) == DumpObjects.Languages)
					DumpLanguages(sw);

				if ((this.options & DumpObjects.Schemas) == DumpObjects.Schemas)
					DumpSchemas(sw, schemaList);

				if ((this.options & DumpObjects.Domains) == DumpObjects.Domains)
					DumpDomain(sw, schemaKeys);

				if ((this.options & DumpObjects.Types) == DumpObjects.Types)
					DumpComposites(sw, schemaKeys);

				// DumpData writes both the CREATE TABLE statement and the rows; which parts appear
				// depends on IncludeSchema and IncludeData.
				if ((this.options & DumpObjects.Tables) == DumpObjects.Tables)
					DumpData(sw, schemaKeys);

				// Sequences are also written for a Tables-only selection. In that case
				// DumpSequences keeps only the sequences that depend on the selected tables.
				if ((this.options & DumpObjects.Sequences) == DumpObjects.Sequences ||
					(this.options & DumpObjects.Tables) == DumpObjects.Tables)
					DumpSequences(sw, schemaKeys);

				if ((this.options & DumpObjects.Functions) == DumpObjects.Functions)
					DumpFunctions(sw, schemaKeys, false);

				// Trigger functions are written before the triggers because each CREATE TRIGGER
				// names its function.
				if ((this.options & DumpObjects.Triggers) == DumpObjects.Triggers)
				{
					DumpFunctions(sw, schemaKeys, true);
					DumpTriggers(sw, schemaKeys);
				}

				if ((this.options & DumpObjects.Aggregates) == DumpObjects.Aggregates)
					DumpAggregateFunctions(sw, schemaKeys);

				// WriteTableStructure writes no DEFAULT clauses, so every column default,
				// including nextval calls on sequences created above, is added here by ALTER
				// TABLE.
				if ((this.options & DumpObjects.Tables) == DumpObjects.Tables)
					DumpSequenceColumns(sw, schemaKeys);

				// Constraints are added after the rows are inserted, so the INSERT statements can
				// load tables in any order without foreign-key checks.
				if ((this.options & DumpObjects.Constraints) == DumpObjects.Constraints)
					DumpTableConstraints(sw, schemaKeys);

				if ((this.options & DumpObjects.Indexes) == DumpObjects.Indexes)
					DumpIndexes(sw, schemaKeys);

				if ((this.options & DumpObjects.Views) == DumpObjects.Views)
					DumpViews(sw, schemaKeys);
			}
			else if ((this.options & DumpObjects.Tables) == DumpObjects.Tables)
			{
				// Data-only mode writes rows for the selected tables and no structure. Users, if
				// selected, were already written above.
				DumpData(sw, schemaKeys);
			}

			// Large objects come last because their OIDs are gathered while DumpData writes rows.
			if (this.Mode != DumpMode.Schema && this.IncludeBlobs)
				SaveLargeObjects(sw);
		}

		protected override void WriteQueryDump(TextWriter sw, string query)
		{
			CheckConnection();

			// Only the table list of the parsed query is needed. A query over more than one table
			// is rejected because every INSERT must target one table.
			PgSqlQueryParser parser = PgSqlQueryParser.Parse(query, QueryOptions.Tables);
			if (parser.Tables.Count > 1)
				throw new InvalidOperationException(ErrorMessages.GetString("QueryShouldSelectDataFromOneTable"));

			PgSqlCommand cmd = new PgSqlCommand(parser.ToString(), Connection);
			using (PgSqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
			{
				// The reader's own schema table is passed as it is, without the catalog columns
				// DumpData adds. The target name is qualified with the schema of the first parsed
				// table.
				WriteData(reader, parser.Tables.GetItem(0).Schema, parser.Tables.GetItem(0).Name, sw, reader.GetSchemaTable());
			}
		}

		protected override void ExecuteScript(TextReader tr)
		{
			CheckConnection();

			// The executor is disposed when the script ends or throws. Its progress events are
			// forwarded through OnProgress while it runs.
			using (ScriptExecutor executor = new ScriptExecutor())
			{
				executor.Connection = this.Connection;
				executor.SetReader(tr);
				executor.Progress += new DbDumpProgressHandler(this.OnProgress);
				executor.Execute();
			}
		}

		private void OnProgress(object sender, DbDumpProgressEventArgs e)
		{
			// Wraps the executor's event arguments in DumpProgressEventArgs and raises them with
			// this instance as sender. Nothing happens when no handler is attached.
			if (Progress != null)
				Progress(this, new DumpProgressEventArgs(e));
		}

#region File functions

		[Obsolete]
		public void SaveToFile(string fileName)
		{
			// The script is generated first when ScriptText is empty. FileMode.CreateNew throws if
			// the file already exists, so an existing file is never overwritten.
			if (ConnectionStringUtils.IsNullOrEmpty(ScriptText))
				Backup();

			using (FileStream fs = new FileStream(fileName, FileMode.CreateNew))
			{
				StreamWriter sw = new StreamWriter(fs);
				sw.Write(ScriptText);

				sw.Flush();
				fs.Flush();
				fs.Close();
			}
		}

		[Obsolete]
		public void LoadFromFile(string fileName)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Open))
			{
				StreamReader sr = new StreamReader(fs);
				// Only loads the text into ScriptText; nothing is executed here.
				ScriptText = sr.ReadToEnd();
			}
		}

#endregion File functions

		/// <summary>
		/// Writes header comment with the product, server and database information.
		/// </summary>
		/// <param name="sw"></param>
		private void WriteHeader(TextWriter sw)
		{
			// Every header line starts with --, so the header is an SQL comment and is ignored
			// when the script runs. The date is local time, formatted with the current culture.
			DateTime dt = DateTime.Now;

			string text = String.Format(
				"-- {0} {1}\n" +
				"-- Server version: {2}\n" +
				"-- Script date {3}\n" +
				"-- Server: {4}\n" +
				"-- Database: {5}\n",
				"obleZa for PostgreSQL", "7.5.649.0", Connection.ServerVersion,
				dt,
				Connection.Host, Connection.Database);
			sw.Write(text);
		}


		/// <summary>
		/// Writes the session settings of the script.
		/// </summary>
		/// <param name="sw"></param>
		private void WritePgDump(TextWriter sw)
		{
			// Writes the SET statements that open every script. They fix the client encoding and
			// the string-literal rules under which the rest of the script is read.
			sw.Write("\n");
			string encoding;
			if (Connection.IsUnicode)
			{
				// Unicode connections write UTF8 for servers from 08.01 on and UNICODE for older
				// ones. The version is compared as text against "08.01".
				if (Connection.GetServerProvider().ServerVersion.CompareTo("08.01") >= 0)
					encoding = "UTF8";
				else
					encoding = "UNICODE";
			}
			else
				encoding = Connection.ClientEncoding;

			// A non-Unicode connection with no client encoding gets no client_encoding line, and
			// the server keeps its default.
			if (!string.IsNullOrEmpty(encoding))
				sw.Write("SET client_encoding = '{0}';\n", encoding);

			// With standard_conforming_strings off, a backslash inside an ordinary literal of the
			// script is an escape character. That is why SQL-language function bodies have their
			// backslashes doubled before they are written.
			sw.Write("SET standard_conforming_strings = off;\n");
			sw.Write("SET check_function_bodies = false;\n");
			sw.Write("SET client_min_messages = warning;\n");
			sw.Write("SET escape_string_warning = off;\n");
			sw.Write("SET default_tablespace = '';\n");
			sw.Write("SET default_with_oids = false;\n");
		}

		/// <summary>
		/// Escapes a value that is pasted into a string literal of a query.
		/// </summary>
		private string EscapeLiteral(string value)
		{
			// Null and empty strings are returned unchanged. Otherwise single quotes are always
			// doubled, and backslashes are doubled too when the connection is not
			// standard-compliant; for example O'Brien becomes O''Brien.
			if (string.IsNullOrEmpty(value))
				return value;

			if (!this.Connection.GetProtocol().StandardCompliantIndicators)
				value = value.Replace("\\", "\\\\");

			return value.Replace("'", "''");
		}

		/// <summary>
		/// Dump table structures and data from tables to text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpData(TextWriter sw, string[] schemaKeys)
		{
			// For each schema, builds the list of tables to export, then writes for each table its
			// structure, its grants and its rows. Any failure on one table skips that table and
			// moves on to the next.
			ArrayList schemaTables = new ArrayList();
			TableInfo[] tableList = null;
			foreach (string schemaName in schemaKeys)
			{
				// With no table list, every ordinary table of the schema is taken from the
				// catalog. A name containing a dot is split, and each part is quoted separately.
				if (this.Tables.Count == 0)
				{
					tableList = GetListOfTables(schemaName);

					for (int i = 0; i < tableList.Length; i++)
					{
						string[] fullTable = tableList[i].Name.Split('.');
						if (fullTable.Length > 1)
						{
							if (this.UseDoubleQuotes)
								tableList[i].Name = PgSqlUtils.QuoteName(fullTable[0]) + "." + PgSqlUtils.QuoteName(fullTable[1]);
							else
								tableList[i].Name = PgSqlUtils.QuoteIfNeed(fullTable[0]) + "." + PgSqlUtils.QuoteIfNeed(fullTable[1]);
						}
						else
						{
							if (this.UseDoubleQuotes)
								tableList[i].Name = PgSqlUtils.QuoteName(tableList[i].Name);
							else
								tableList[i].Name = PgSqlUtils.QuoteIfNeed(tableList[i].Name);
						}
					}
				}
				else
				{
					// With an explicit list, each entry becomes a TableInfo. The tablespace, OID
					// flag and comment are copied from the catalog row whose name equals the last
					// dotted part exactly as typed. An entry with no match keeps an empty
					// tablespace, no comment and no OIDs. The list is rebuilt for every schema, so
					// each schema sees every entry.
					TableInfo[] tempList = GetListOfTables(schemaName);
					tableList = new TableInfo[this.Tables.Count];

					for (int i = 0; i < this.Tables.Count; i++)
					{
						string[] table = this.Tables[i].Split('.');
						TableInfo info;

						if (table.Length == 1)
						{
							if (this.UseDoubleQuotes)
								info = new TableInfo(PgSqlUtils.QuoteName(this.Tables[i]), string.Empty, null, false);
							else
								info = new TableInfo(PgSqlUtils.QuoteIfNeed(this.Tables[i]), string.Empty, null, false);
						}
						else
						{
							if (this.UseDoubleQuotes)
								info = new TableInfo(PgSqlUtils.QuoteName(table[0]) + "." + PgSqlUtils.QuoteName(table[1]), string.Empty, null, false);
							else
								info = new TableInfo(PgSqlUtils.QuoteIfNeed(table[0]) + "." + PgSqlUtils.QuoteIfNeed(table[1]), string.Empty, null, false);
						}

						foreach (TableInfo tableFromSchema in tempList)
						{
							if (tableFromSchema.Name == table[table.Length - 1])
							{
								info.Tablespace = tableFromSchema.Tablespace;
								info.HasOids = tableFromSchema.HasOids;
								info.Comment = tableFromSchema.Comment;
								break;
							}
						}

						tableList[i] = info;
					}
				}

				
				for (int i = 0; i < tableList.Length; i++)
				{
					string tableName = tableList[i].Name;
					// An empty name marks an entry with nothing to export.
					if (tableName == "")
						continue;

					string[] fullTable = tableName.Split('.');

					using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
					{
						// A schema-qualified name is exported only in the pass for its own schema.
						// Its Name is cleared once it is taken and put back if exporting it
						// throws. An unqualified name is tried in every schema, prefixed with that
						// schema.
						if (fullTable.Length > 1)
						{
							if (PgSqlUtils.UnQuoteName(fullTable[0]) != schemaName)
								continue;

							cmd.CommandText = tableName;
							tableList[i].Name = "";
						}
						else
						{
							if (this.UseDoubleQuotes)
								cmd.CommandText = PgSqlUtils.QuoteName(schemaName) + "." + tableName;
							else
								cmd.CommandText = PgSqlUtils.QuoteIfNeed(schemaName) + "." + tableName;
						}
						// With TableDirect the command text is just the qualified table name, and
						// the reader returns that table's columns and rows.
						cmd.CommandType = CommandType.TableDirect;

						try
						{
							DataTable columns = null;
							string acl = null;
							// The Columns collection is read whenever the structure is written. On
							// servers from 10.00 it is also read for data-only exports, because
							// WriteData needs its identitymode values to leave identity columns
							// out of INSERT.
							if (IncludeSchema || string.Compare(Connection.GetServerProvider().ServerVersion, "10.00") >= 0)
								columns = Connection.GetSchema("Columns", new string[] { schemaName, PgSqlUtils.UnQuoteName(fullTable.Length > 1 ? fullTable[1] : fullTable[0]) });

							// The ACL is fetched only when the structure is written and at least
							// one user was dumped. Without users, no GRANT statements are
							// produced.
							if (IncludeSchema && dumpedUsers != null && dumpedUsers.Count > 0)
							{
								PgSqlCommand aclCmd = new PgSqlCommand(String.Format(AclQuery,
									EscapeLiteral(PgSqlUtils.UnQuoteName(schemaName)), EscapeLiteral(PgSqlUtils.UnQuoteName((fullTable.Length > 1 ? fullTable[1] : fullTable[0])))
									), Connection);
								using (PgSqlDataReader aclReader = aclCmd.ExecuteReader())
								{
									if (aclReader.Read())
										acl = aclReader.GetString(0);
								}
							}

							// KeyInfo fills IsKey and IsUnique, which WriteTableStructure reads to
							// decide on NOT NULL. SchemaOnly skips fetching rows when no data is
							// wanted; SequentialAccess streams them when data is wanted.
							CommandBehavior behavior = CommandBehavior.KeyInfo;
							if (!IncludeData)
								behavior |= CommandBehavior.SchemaOnly;
							else
								behavior |= CommandBehavior.SequentialAccess;

							using (PgSqlDataReader dr = cmd.ExecuteReader(behavior))
							{
								DataTable schema = dr.GetSchemaTable();
								if (IncludeSchema || string.Compare(Connection.GetServerProvider().ServerVersion, "10.00") >= 0)
								{
									// The extra columns are appended to the reader's schema table
									// and filled by position from the Columns collection, so both
									// must list the same columns in the same order. ColumnSize is
									// overwritten with the catalog length as well.
									if (schema.Rows.Count > 0)
									{
										schema.Columns.Add("sername", typeof(string));
										schema.Columns.Add("serschema", typeof(string));
										schema.Columns.Add("identitymode", typeof(string));
										schema.Columns.Add("defaultvalue", typeof(string));
										schema.Columns.Add("typename", typeof(string));
										schema.Columns.Add("length", typeof(int));
										schema.Columns.Add("datetimelength", typeof(int));
										schema.Columns.Add("precision", typeof(int));
										schema.Columns.Add("scale", typeof(string));
										schema.Columns.Add("isarray", typeof(Boolean));
										schema.Columns.Add("comment", typeof(string));

										for (int j = 0; j < schema.Rows.Count; j++)
										{
											schema.Rows[j]["ColumnSize"] = columns.Rows[j]["length"];
											schema.Rows[j]["length"] = columns.Rows[j]["length"];
											schema.Rows[j]["datetimelength"] = columns.Rows[j]["datetimelength"];
											schema.Rows[j]["typename"] = columns.Rows[j]["typename"];
											schema.Rows[j]["serschema"] = columns.Rows[j]["serschema"];
											schema.Rows[j]["sername"] = columns.Rows[j]["sername"];
											schema.Rows[j]["identitymode"] = columns.Rows[j]["identitymode"];
											schema.Rows[j]["defaultvalue"] = columns.Rows[j]["defaultvalue"];
											schema.Rows[j]["precision"] = columns.Rows[j]["precision"];
											schema.Rows[j]["scale"] = columns.Rows[j]["scale"];
											schema.Rows[j]["isarray"] = columns.Rows[j]["isarray"];
											schema.Rows[j]["comment"] = columns.Rows[j]["comment"];

										}
									}
								}

								if (IncludeSchema)
								{
									// Without a SchemaName, the base schema of the first column
									// stands in for it; an empty result keeps the schema name out
									// of schemaTables.
									string schName = (this.savedSchemaName == string.Empty && schema.Rows.Count > 0 ? (string)schema.Rows[0][SchemaColumnNames.BaseSchemaName] : this.savedSchemaName);
									if (!this.IncludeDrop && schName != null && schName != string.Empty && !schemaTables.Contains(schName))
										schemaTables.Add(schName);

									// The structure is written before the GRANT statements because
									// GRANT needs the table to exist when the script runs.
									WriteTableStructure(schema, tableName, tableList[i], sw);

									if (!String.IsNullOrEmpty(acl))
										GetGrants(acl, schemaName, fullTable.Length > 1 ? fullTable[1] : fullTable[0], dumpedUsers, sw);
								}

								// Uses the same reader that produced the schema table. WriteData
								// closes it when done.
								if (IncludeData)
									WriteData(dr, schemaName, tableName, sw, schema);
							}
						}
						catch
						{
							// Restores the name cleared above; the exception is swallowed, so
							// statements already written for this table stay in the output.
							tableList[i].Name = tableName;
							continue;
						}
					}
				}
			}

		}

		/// <summary>
		/// Dump view definitions from database to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpViews(TextWriter sw, string[] schemaKeys)
		{
			// Writes CREATE OR REPLACE VIEW for every view in each schema. The view definition is
			// copied unchanged after AS.
			foreach (string schemaName in schemaKeys)
			{
				using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
				{
					// From 08.04 on, depCount counts the view plus every view reached through
					// pg_rewrite dependencies that start from it, and rows are sorted by that
					// count in descending order. A view that others build on therefore tends to
					// come before them. Older servers get no ordering.
					if (Connection.GetServerProvider().ServerVersion.CompareTo("08.04") >= 0)
					{
						cmd.CommandText = string.Format(@"SELECT viewname, definition, 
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
order by depCount desc", EscapeLiteral(schemaName));
					}
					else
					{
						cmd.CommandText = @"SELECT viewname, definition FROM pg_views WHERE
            NOT schemaname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + @" AND 
            NOT schemaname like " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @" AND
            NOT schemaname like " + PgSqlUtils.FormatObjectNameLikePattern("information_schema", this.Connection) + @" AND
            schemaname = '" + EscapeLiteral(schemaName) + "'";
					}

					using (PgSqlDataReader rdr = cmd.ExecuteReader())
					{
						while (rdr.Read())
						{
							sw.Write("\n");
							string viewName = rdr.GetString(0);
							// CREATE OR REPLACE lets the script run against a database where the
							// view already exists.
							if (this.UseDoubleQuotes)
								sw.Write(string.Format("CREATE OR REPLACE VIEW {0} AS {1}\n", "\"" + schemaName + "\".\"" + viewName + "\"", rdr.GetString(1)));
							else
								sw.Write(string.Format("CREATE OR REPLACE VIEW {0} AS {1}\n", PgSqlUtils.QuoteIfNeed(schemaName) + "." + PgSqlUtils.QuoteIfNeed(viewName), rdr.GetString(1)));
						}
					}
				}
			}
		}

		/// <summary>
		/// Dump sequences from database to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpSequences(TextWriter sw, string[] schemaKeys)
		{
			// Writes each sequence with its current settings, its comment and its OWNED BY link.
			// The catalog query selects which sequences are included.
			foreach (string schemaName in schemaKeys)
			{
				string tableList = GetStringOfTables(schemaName, this.Tables);
				string dependency = string.Empty;
				// When Sequences is not selected, this method runs only because Tables is. The
				// filter then keeps sequences that depend on a selected table through any
				// non-internal dependency.
				if ((this.options & DumpObjects.Sequences) != DumpObjects.Sequences)
				{
					dependency = @"AND EXISTS (
                  SELECT 1 FROM pg_depend d
                      INNER JOIN pg_class t ON t.oid = d.refobjid
                   WHERE d.objid = c.oid
                      AND d.deptype <> 'i'
                      AND d.refclassid = (SELECT oid FROM pg_class WHERE relname = 'pg_class')
                      AND t.relname " + tableList + ")";
				}
				else if (PgSqlUtils.NormalizeServerVersion(this.Connection.ServerVersion).CompareTo("10.00") >= 0)
				{
					// With Sequences selected on servers from 10.00, sequences tied to a selected
					// table by an internal dependency are left out. These include the sequences
					// behind identity columns, which WriteTableStructure already declares as
					// GENERATED ... AS IDENTITY.
					dependency = @"AND NOT EXISTS (
                  SELECT 1 FROM pg_depend d
                      INNER JOIN pg_class t ON t.oid = d.refobjid
                   WHERE d.objid = c.oid
                      AND d.deptype = 'i'
                      AND d.refclassid = (SELECT oid FROM pg_class WHERE relname = 'pg_class')
                      AND t.relname " + tableList + ")";
				}

				using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
				{
					cmd.CommandText = @"SELECT c.relname, n.nspname, pg_get_userbyid(c.relowner) AS owner, c.oid, des.description as comment
                                FROM pg_class c
                                  INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                  LEFT OUTER JOIN pg_description des ON des.objoid=c.oid
                                WHERE c.relkind = 'S'
                                  AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @" 
                                  OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + @")
                                  AND n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern(schemaName, this.Connection) + " " + dependency + @"
                                ORDER BY n.nspname, c.relname";
					try
					{
						using (PgSqlDataReader rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								string relname = rdr.GetString(rdr.GetOrdinal("relname"));
								string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));
								string owner = rdr.GetString(rdr.GetOrdinal("owner"));
								int oid = rdr.GetInt32(rdr.GetOrdinal("oid"));
								string quotedRelname, quotedNspname;
								if (this.UseDoubleQuotes)
								{
									quotedRelname = PgSqlUtils.QuoteName(relname);
									quotedNspname = PgSqlUtils.QuoteName(nspname);
									owner = PgSqlUtils.QuoteName(owner);
								}
								else
								{
									quotedRelname = PgSqlUtils.QuoteIfNeed(relname);
									quotedNspname = PgSqlUtils.QuoteIfNeed(nspname);
									owner = PgSqlUtils.QuoteIfNeed(owner);
								}

								// These remain zero or false if the settings query returns no row.
								long lastValue = 0L;
								long incrementBy = 0L;
								long maxValue = 0L;
								long minValue = 0L;
								long cacheValue = 0L;
								bool isCycled = false;

								PgSqlCommand seqCmd = new PgSqlCommand("", this.Connection);
								// Before server version 10, the sequence's own relation holds its
								// settings. From version 10 they live in pg_sequence, and last_value
								// is still read from the sequence's own relation.
								if (PgSqlUtils.NormalizeServerVersion(this.Connection.ServerVersion).CompareTo("10.00") < 0)
								{
									seqCmd.CommandText = "SELECT last_value, increment_by, max_value, min_value, cache_value, is_cycled FROM " + quotedNspname + "." + quotedRelname;
								}
								else
								{
									seqCmd.CommandText = string.Format(@"SELECT (SELECT last_value FROM {2}.{3}) as last_value, seqincrement as increment_by, seqmax as max_value, seqmin as min_value, seqcache as cache_value, seqcycle as is_cycled from pg_sequence
                                                JOIN pg_class cl ON cl.oid=seqrelid
                                                JOIN pg_namespace na ON na.oid=cl.relnamespace where na.nspname like '{0}' AND cl.relname like '{1}'", EscapeLiteral(nspname), EscapeLiteral(relname), quotedNspname, quotedRelname);
								}

								using (PgSqlDataReader seqRdr = seqCmd.ExecuteReader())
								{
									if (seqRdr.Read())
									{
										lastValue = seqRdr.GetInt64(seqRdr.GetOrdinal("last_value"));
										incrementBy = seqRdr.GetInt64(seqRdr.GetOrdinal("increment_by"));
										maxValue = seqRdr.GetInt64(seqRdr.GetOrdinal("max_value"));
										minValue = seqRdr.GetInt64(seqRdr.GetOrdinal("min_value"));
										cacheValue = seqRdr.GetInt64(seqRdr.GetOrdinal("cache_value"));
										isCycled = seqRdr.GetBoolean(seqRdr.GetOrdinal("is_cycled"));
									}
								}

								string fullName = quotedNspname + "." + quotedRelname;
								sw.Write(string.Format("\nCREATE SEQUENCE {0}", fullName));
								// Only settings that differ from the defaults checked here are
								// written. For example, increment 1, MINVALUE 1 and MAXVALUE
								// long.MaxValue give no extra lines; increment -1 with MINVALUE
								// long.MinValue and MAXVALUE -1 likewise writes only INCREMENT BY
								// -1.
								if (incrementBy != 1L)
									sw.Write(string.Format("\n INCREMENT BY {0}", incrementBy));
								if (incrementBy <= 0L || minValue != 1L)
								{
									if (incrementBy >= 0L || minValue != long.MinValue)
										sw.Write(string.Format("\n MINVALUE  {0}", minValue));
								}
								if (incrementBy <= 0L || maxValue != long.MaxValue)
								{
									if (incrementBy >= 0L || maxValue != -1L)
										sw.Write(string.Format("\n MAXVALUE {0}", maxValue));
								}
								if (cacheValue != 1L)
									sw.Write(string.Format("\n CACHE {0}", cacheValue));
								// The sequence restarts one past its last value. For example,
								// last_value 41 gives START 42, so the first nextval after restore
								// yields 42 for an ascending sequence with increment 1.
								sw.Write(string.Format("\n START {0}", lastValue + 1L));
								if (isCycled)
									sw.Write("\n CYCLE");
								sw.Write(";\n");

								string comment = rdr.GetString(rdr.GetOrdinal("comment"));
								if (!string.IsNullOrEmpty(comment))
									WriteComment(fullName, "SEQUENCE", comment, sw);

								// Looks up the column that owns the sequence through pg_depend. If
								// there is such a column, OWNED BY ties the sequence to it, so
								// dropping the column also drops the sequence.
								PgSqlCommand ownerCmd = new PgSqlCommand("", this.Connection);
								ownerCmd.CommandText = @"SELECT n.nspname, t.relname, a.attname
                                          FROM pg_depend d
                                            INNER JOIN pg_class t ON t.oid = d.refobjid
                                            INNER JOIN pg_namespace n ON n.oid = t.relnamespace
                                            INNER JOIN pg_attribute a ON a.attrelid = d.refobjid AND a.attnum = d.refobjsubid
                                          WHERE d.objid = " + oid + @"
                                            AND d.refclassid = (SELECT oid FROM pg_class WHERE relname = 'pg_class')";
								using (PgSqlDataReader ownerRdr = ownerCmd.ExecuteReader())
								{
									if (ownerRdr.Read())
									{
										string ownerNspname = ownerRdr.GetString(ownerRdr.GetOrdinal("nspname"));
										string ownerRelname = ownerRdr.GetString(ownerRdr.GetOrdinal("relname"));
										string ownerAttname = ownerRdr.GetString(ownerRdr.GetOrdinal("attname"));
										if (this.UseDoubleQuotes)
										{
											ownerNspname = PgSqlUtils.QuoteName(ownerNspname);
											ownerRelname = PgSqlUtils.QuoteName(ownerRelname);
											ownerAttname = PgSqlUtils.QuoteName(ownerAttname);
										}
										else
										{
											ownerNspname = PgSqlUtils.QuoteIfNeed(ownerNspname);
											ownerRelname = PgSqlUtils.QuoteIfNeed(ownerRelname);
											ownerAttname = PgSqlUtils.QuoteIfNeed(ownerAttname);
										}
										sw.Write(string.Format("\nALTER SEQUENCE {0} OWNED BY {1}.{2}.{3};\n", fullName, ownerNspname, ownerRelname, ownerAttname));
									}
								}
							}
						}
					}
					catch
					{
						// Any failure abandons the remaining sequences of this schema and moves on
						// to the next schema. Statements already written stay in the output.
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Dump function definitions from database to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpFunctions(TextWriter sw, string[] schemaKeys, bool triggerFunctions)
		{
			// Runs once for ordinary functions and once for trigger functions. In the trigger pass
			// the schema query is restricted to functions returning trigger; in the ordinary pass
			// such functions are skipped.
			foreach (string schemaName in schemaKeys)
			{
				string returnType = triggerFunctions ? "trigger" : null;
				DataTable functions = this.Connection.GetSchema("functions", new string[] { schemaName, null, null, null, null, null, returnType, null });
				foreach (DataRow row in functions.Rows)
				{
					string name = row["name"] as string;
					string language = row["language"] as string;
					returnType = row["returntype"] as string;
					string body = row["body"] as string;
					bool isReturnSet = (bool)row["isreturnset"];

					// Rows lacking a name, language, return type or body cannot form a CREATE
					// FUNCTION and are skipped.
					if (name == null || language == null || returnType == null || body == null)
						continue;
					if (!triggerFunctions && returnType == "trigger")
						continue;

					string bodyQuote;
					// SQL-language bodies are written as ordinary string literals with doubled
					// quotes and backslashes. Other languages use $BODY$ dollar quoting, so their bodies are
					// written unchanged.
					if (string.Compare(language, "sql", true) == 0)
					{
						bodyQuote = "'";
						body = body.Replace("\\", "\\\\").Replace("'", "''");
					}
					else
						bodyQuote = "$BODY$";

					// Arguments are looked up by schema, name, definer, return type and OID, so
					// overloads with the same name get their own argument lists.
					DataTable arguments = this.Connection.GetSchema("arguments", new string[] { schemaName, name, row["Definer"] as string, returnType, row["OID"].ToString() });
					List<string> argumentList = new List<string>();
					List<string> tableColumns = new List<string>();
					foreach (DataRow argument in arguments.Rows)
					{
						// For a set-returning function, TABLE-mode arguments become the column
						// list of RETURNS TABLE(...) instead of appearing in the signature.
						if (argument["Direction"].ToString() == "TABLE" & isReturnSet)
						{
							tableColumns.Add(argument["Name"].ToString() + " " + argument["DataType"].ToString());
						}
						else
						{
							string argumentText = "";
							// IN is the default mode and is omitted; other modes prefix the
							// argument. For example, an IN argument a of int4 and an OUT argument
							// b of text give "a int4,OUT b text".
							if (string.Compare(argument["Direction"].ToString(), "IN", true) != 0)
								argumentText = argumentText + argument["Direction"].ToString() + " ";

							string argumentName = argument["Name"].ToString();
							// Names starting with $ are left out, so only the type is written for
							// those arguments.
							if (!argumentName.StartsWith("$"))
							{
								if (this.UseDoubleQuotes)
									argumentName = PgSqlUtils.QuoteName(argumentName);
								else
									argumentName = PgSqlUtils.QuoteIfNeed(argumentName);
								argumentText = argumentText + argumentName + " ";
							}
							argumentText += argument["DataType"].ToString();
							argumentList.Add(argumentText);
						}
					}

					string fullName;
					if (this.UseDoubleQuotes)
						fullName = PgSqlUtils.QuoteName(schemaName) + "." + PgSqlUtils.QuoteName(name);
					else
						fullName = PgSqlUtils.QuoteIfNeed(schemaName) + "." + PgSqlUtils.QuoteIfNeed(name);

					// RETURNS TABLE(...) wins when there are TABLE columns; otherwise a
					// set-returning function gets SETOF before its type.
					if (tableColumns.Count > 0)
						returnType = string.Format("TABLE({0})", string.Join(",", tableColumns.ToArray()));
					else if (isReturnSet)
						returnType = "SETOF " + returnType;

					string signature = string.Format("{0}({1})", fullName, string.Join(",", argumentList.ToArray()));
					// Produces, for example, CREATE OR REPLACE FUNCTION s.f(a int4) RETURNS int4
					// AS $BODY$...$BODY$ LANGUAGE 'plpgsql', followed by the optional volatility
					// and STRICT keywords and a semicolon.
					sw.Write(string.Format("\nCREATE OR REPLACE FUNCTION {0}\n  RETURNS {1} AS\n{2}{3}{2}\n  LANGUAGE '{4}'", signature, returnType, bodyQuote, body, language));

					// Only i and s add a keyword. Any other value writes none, which leaves the
					// server's default, VOLATILE.
					switch (row["Volatile"] as string)
					{
						case "i":
							sw.Write(" IMMUTABLE");
							break;
						case "s":
							sw.Write(" STABLE");
							break;
					}
					if ((bool)row["IsStrict"])
						sw.Write(" STRICT");
					sw.Write(";\n");

					// The comment is attached to the full signature, since COMMENT ON FUNCTION
					// needs the argument list to pick one overload.
					string comment = row["comment"] as string;
					if (!string.IsNullOrEmpty(comment))
						WriteComment(signature, "FUNCTION", comment, sw);
				}
			}
		}

		/// <summary>
		/// Writes ALTER TABLE ... SET DEFAULT for every column default of the selected tables. This
		/// is the only place defaults are written, so it runs after both the tables and the
		/// sequences exist.
		/// </summary>
		private void DumpSequenceColumns(TextWriter sw, string[] schemaKeys)
		{
			foreach (string schemaName in schemaKeys)
			{
				string tableList = GetStringOfTables(schemaName, this.Tables);

                using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
                {
					cmd.CommandText = @"SELECT c.relname, n.nspname, a.attname, pg_get_expr(ad.adbin, ad.adrelid) AS def,
                                   pg_get_serial_sequence(quote_ident(n.nspname) || '.' || quote_ident(c.relname), a.attname) as sequence
                                 FROM pg_attrdef ad
                                   INNER JOIN pg_class c ON ad.adrelid = c.oid
                                   INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                   INNER JOIN pg_attribute a ON a.attrelid = ad.adrelid and a.attnum = ad.adnum
                                 WHERE a.attnum > 0 AND not a.attisdropped
                                   AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                   OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(schemaName) + @"'
                                    AND c.relname " + tableList + ";";

                    using (PgSqlDataReader rdr = cmd.ExecuteReader())
                    {
						if (rdr.HasRows)
							sw.Write("\n");
						while (rdr.Read())
						{
							string tableName = rdr.GetString(rdr.GetOrdinal("relname"));
							string nspName = rdr.GetString(rdr.GetOrdinal("nspname"));
							string attName = rdr.GetString(rdr.GetOrdinal("attname"));
							string attDefault = rdr.GetString(rdr.GetOrdinal("def"));
							string attSequence = rdr.GetString(rdr.GetOrdinal("sequence"));
							string seqName = null;
							// pg_get_serial_sequence returns the owning sequence as schema.name.
							// For example, public.orders_id_seq gives seqName orders_id_seq; a
							// value without exactly one dot is used whole.
							if (!string.IsNullOrEmpty(attSequence))
							{
								string[] parts = attSequence.Split('.');
								if (parts.Length == 2)
									seqName = parts[1];
								else
									seqName = attSequence;
							}

							if (this.UseDoubleQuotes)
							{
								tableName = PgSqlUtils.QuoteName(tableName);
								nspName = PgSqlUtils.QuoteName(nspName);
								attName = PgSqlUtils.QuoteName(attName);
							}
							else
							{
								tableName = PgSqlUtils.QuoteIfNeed(tableName);
								nspName = PgSqlUtils.QuoteIfNeed(nspName);
								attName = PgSqlUtils.QuoteIfNeed(attName);
							}

							// Schema-qualifies the sequence inside the default. For example,
							// nextval('orders_id_seq'::regclass) becomes
							// nextval('public.orders_id_seq'::regclass), so the default no longer
							// depends on search_path.
							if (!string.IsNullOrEmpty(seqName) && attDefault.Contains(String.Format("nextval('{0}'::regclass)", seqName)))
								attDefault = attDefault.Replace(string.Format("nextval('{0}'::regclass)", seqName), String.Format("nextval('{0}'::regclass)", attSequence));

							sw.Write("ALTER TABLE {0}.{1} ALTER COLUMN {2}\n", nspName, tableName, attName);
							sw.Write("  SET DEFAULT " + attDefault + ";\n");
						}
                    }
                }
			}
		}

		private string GetStringOfSchemas(string[] schemaList)
		{
			// Builds an IN clause of quoted, escaped schema names. For example, a and b give IN
			// ('a','b'); an empty array gives IN (''), which matches no schema.
			string sql = String.Empty;

			if (schemaList.Length != 0)
				foreach (string curVariable in schemaList)
					sql += "'" + EscapeLiteral(curVariable) + "'" + ",";
			else
				sql = "''";

			return String.Format("IN ({0})", sql.TrimEnd(','));
		}

		/// <summary>
		///  Gets string with tablenames
		/// </summary>
		/// <param name="schemaName"></param>
		/// <returns>
		/// A string of tablenames of a format "IN ('table-name-1','table-name-2')"
		/// </returns>
		private string GetStringOfTables(string schemaName, StringCollection tableList)
        {
            // An empty table list gives LIKE '%', which matches every table. Otherwise only
            // entries with no schema or with schemaName as their schema are kept; for example
            // orders and items give IN ('orders','items'), and if none are kept the result is IN
            // (''), which matches nothing.
            string sql = string.Empty;

            if (tableList.Count > 0)
            {
                foreach (string curVar in tableList)
                {
                    string table, schema, name;
                    PgSqlUtils.ParseName(curVar, out table, out schema, out name);
                    if (string.IsNullOrEmpty(schema) || schemaName == schema)
                        sql += "'" + EscapeLiteral(name) + "',";
                }
                if (sql == string.Empty)
                    sql = "''";
                sql = String.Format("IN ({0})", sql.TrimEnd(','));
            }
            else 
                sql = "LIKE '%'";

            return sql;
        }

		/// <summary>
		/// Dump trigger definition from database to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpTriggers(TextWriter sw, string[] schemaKeys)
		{
			// Writes the trigger definitions of the selected tables as returned by
			// pg_get_triggerdef, with the schema added where the definition lacks it.
			foreach (string schemaName in schemaKeys)
			{
				string tableList = GetStringOfTables(schemaName, this.Tables);
                using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
                {
					cmd.CommandText = @"SELECT n.nspname, pg_get_triggerdef(tr.oid) AS def
                                FROM pg_trigger tr
                                  INNER JOIN pg_class cls ON cls.oid = tr.tgrelid
                                  INNER JOIN pg_namespace n ON n.oid = cls.relnamespace
                                WHERE NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                  OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(schemaName) + @"'
                                  AND cls.relname " + tableList;

					// Servers before 09.00 exclude constraint triggers through tgisconstraint;
					// later servers use tgisinternal and tgconstraint. Triggers created by
					// constraints come back with the constraints themselves.
					if (PgSqlUtils.NormalizeServerVersion(this.Connection.ServerVersion).CompareTo("09.00") < 0)
					{
						cmd.CommandText += @" AND NOT tgisconstraint";
					}
					else
					{
						cmd.CommandText += @" AND tgconstraint IS NOT NULL  AND NOT tgisinternal";
					}

                    using (PgSqlDataReader rdr = cmd.ExecuteReader())
                    {
						if (rdr.HasRows)
							sw.Write("\n");
						while (rdr.Read())
						{
							string nspName = rdr.GetString(rdr.GetOrdinal("nspname"));
							string def = rdr.GetString(rdr.GetOrdinal("def"));
							// Always QuoteIfNeed here, whatever UseDoubleQuotes says, so the
							// containment check below looks for the name in that form.
							nspName = PgSqlUtils.QuoteIfNeed(nspName);
							// pg_get_triggerdef may leave the table and function unqualified. The
							// schema is inserted after the first " ON " and after " EXECUTE
							// PROCEDURE " or " EXECUTE FUNCTION " so the script does not depend on search_path.
							if (!def.Contains(" ON " + nspName + "."))
							{
								int tifindex = def.IndexOf(" ON ");
								def = def.Insert(tifindex + " ON ".Length, nspName + ".");
							}
							// Covers both keyword forms the server may produce. The schema is
							// inserted after the first occurrence, which is where the function
							// name starts.
							string execKeyword = def.Contains(" EXECUTE FUNCTION ") ? " EXECUTE FUNCTION " : " EXECUTE PROCEDURE ";
							if (!def.Contains(execKeyword + nspName + "."))
							{
								int proindex = def.IndexOf(execKeyword);
								def = def.Insert(proindex + execKeyword.Length, nspName + ".");
							}
							sw.Write(def + ";\n");
						}
                    }
                }
			}
		}

		/// <summary>
		/// Dump constraint definition from database server to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpTableConstraints(TextWriter sw, string[] schemaKeys)
		{

			foreach (string schemaName in schemaKeys)
			{
				string tableList = GetStringOfTables(schemaName, this.Tables);
                using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
                {
					// Constraint triggers ('t') are left out. Sorting by contype descending writes
					// unique and primary keys before foreign keys, so a referenced key already
					// exists when a FOREIGN KEY is added.
					cmd.CommandText = @"SELECT cls.relname, n.nspname, c.conname, pg_get_constraintdef(c.oid, true) AS def, refN.nspname AS refTableNamespace, cls1.relname as refTable
                                FROM pg_constraint c
                                  INNER JOIN pg_class cls ON cls.oid = c.conrelid
                                  INNER JOIN pg_namespace n ON n.oid = cls.relnamespace
                                  LEFT JOIN pg_class cls1 ON cls1.oid = c.confrelid
                                  LEFT JOIN pg_namespace refN ON refN.oid = cls1.relnamespace
                                WHERE NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                  OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(schemaName) + @"'
                                  AND cls.relname " + tableList + @" 
                                  AND c.contype <> 't'
                                ORDER BY c.contype DESC;";
                    using (PgSqlDataReader rdr = cmd.ExecuteReader())
                    {
						if (rdr.HasRows)
							sw.Write("\n");
						while (rdr.Read())
						{
							string tableName = rdr.GetString(rdr.GetOrdinal("relname"));
							string nspName = rdr.GetString(rdr.GetOrdinal("nspname"));
							string consName = rdr.GetString(rdr.GetOrdinal("conname"));
							string def = rdr.GetString(rdr.GetOrdinal("def"));

							if (this.UseDoubleQuotes)
							{
								tableName = PgSqlUtils.QuoteName(tableName);
								nspName = PgSqlUtils.QuoteName(nspName);
								consName = PgSqlUtils.QuoteName(consName);
							}
							else
							{
								tableName = PgSqlUtils.QuoteIfNeed(tableName);
								nspName = PgSqlUtils.QuoteIfNeed(nspName);
								consName = PgSqlUtils.QuoteIfNeed(consName);
							}
							string refTable = rdr.GetString(rdr.GetOrdinal("refTable"));
							string refTableNspName = rdr.GetString(rdr.GetOrdinal("refTableNamespace"));
							// Qualifies the referenced table with its schema. For example,
							// REFERENCES orders(id) becomes REFERENCES sales.orders(id); the raw
							// catalog names are used here, not the quoted ones.
							if (!string.IsNullOrEmpty(refTable) && def.Contains(" REFERENCES " + refTable))
							{
								def = def.Replace(" REFERENCES " + refTable, String.Format(" REFERENCES {0}.{1}", refTableNspName, refTable));
							}
							// ONLY limits the constraint to this table, so inheriting child tables
							// are not affected.
							sw.Write("ALTER TABLE ONLY {0}.{1} ADD CONSTRAINT {2} ", nspName, tableName, consName);
							sw.Write(def + ";\n");
						}
                    }
                }
			}
		}

		/// <summary>
		/// Dump index definition from database server to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpIndexes(TextWriter sw, string[] schemaKeys)
		{
			foreach (string schemaName in schemaKeys)
			{
                string tableList = GetStringOfTables(schemaName, this.Tables);
                using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
                {
					// Indexes with an internal dependency are left out. These include the indexes
					// that back primary-key and unique constraints, which are recreated by ADD
					// CONSTRAINT in the previous step.
					cmd.CommandText = @"SELECT n.nspname as namespace, c.relname as indxName, cls.relname as tableName, pg_get_indexdef(c.oid) AS def
                                  FROM pg_class c
                                    INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                    INNER JOIN pg_index i ON i.indexrelid = c.oid
                                    INNER JOIN pg_class cls ON cls.oid = i.indrelid
                                  WHERE c.relkind = 'i'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(schemaName) + @"'
                                    AND cls.relname " + tableList + @" 
                                    AND NOT EXISTS (
                                      SELECT 1 FROM pg_depend
                                      WHERE objid = c.oid AND deptype = 'i')";
                    using (PgSqlDataReader rdr = cmd.ExecuteReader())
                    {
						if (rdr.HasRows)
							sw.Write("\n");
						while (rdr.Read())
						{
							string namespaceName = rdr.GetString(rdr.GetOrdinal("namespace"));
							string indxName = rdr.GetString(rdr.GetOrdinal("indxName"));
							string tableName = rdr.GetString(rdr.GetOrdinal("tableName"));
							string def = rdr.GetString(rdr.GetOrdinal("def"));
							if (this.UseDoubleQuotes)
							{
								namespaceName = PgSqlUtils.QuoteName(namespaceName);
								indxName = PgSqlUtils.QuoteName(indxName);
								tableName = PgSqlUtils.QuoteName(tableName);
							}
							else
							{
								namespaceName = PgSqlUtils.QuoteIfNeed(namespaceName);
								indxName = PgSqlUtils.QuoteIfNeed(indxName);
								tableName = PgSqlUtils.QuoteIfNeed(tableName);
							}
							string onTable = rdr.GetString(rdr.GetOrdinal("tableName"));
							// Replaces the bare table name after ON with the quoted
							// schema-qualified name, so the index statement does not depend on
							// search_path.
							if (!string.IsNullOrEmpty(onTable) && def.Contains(" ON " + onTable))
							{
								def = def.Replace(" ON " + onTable, String.Format(" ON {0}.{1}", namespaceName, tableName));
							}
							sw.Write(def + ";\n");
						}
                    }
                }
			}
		}

		/// <summary>
		/// Dump languages from database to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpLanguages(TextWriter sw)
		{
            using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
            {
				// Reads every procedural language (lanispl) of the database. The list is not
				// filtered by schema or table selection.
				cmd.CommandText = @"SELECT l.lanname, l.lanpltrusted, c.proname AS handler, v.proname AS validator FROM pg_language l
    LEFT JOIN pg_proc c ON c.oid = l.lanplcallfoid
    LEFT JOIN pg_proc v ON v.oid = l.lanvalidator WHERE l.lanispl";
                using (PgSqlDataReader rdr = cmd.ExecuteReader())
                {
					while (rdr.Read())
					{
						string lanname = rdr.GetString(rdr.GetOrdinal("lanname"));
						bool li_trusted = rdr.GetBoolean(rdr.GetOrdinal("lanpltrusted"));
						string lihandler = rdr.GetString(rdr.GetOrdinal("handler"));
						string livalidator = rdr.GetString(rdr.GetOrdinal("validator"));
						if (this.UseDoubleQuotes)
						{
							lanname = PgSqlUtils.QuoteName(lanname);
							lihandler = PgSqlUtils.QuoteName(lihandler);
							livalidator = PgSqlUtils.QuoteName(livalidator);
						}
						else
						{
							lanname = PgSqlUtils.QuoteIfNeed(lanname);
							lihandler = PgSqlUtils.QuoteIfNeed(lihandler);
							livalidator = PgSqlUtils.QuoteIfNeed(livalidator);
						}
						// TRUSTED is written only for trusted languages. HANDLER and VALIDATOR are
						// added only when the catalog names them.
						sw.Write("\nCREATE ");
						if (li_trusted)
							sw.Write("TRUSTED ");
						sw.Write("PROCEDURAL LANGUAGE {0}", lanname);
						if (!string.IsNullOrEmpty(lihandler))
							sw.Write("\n  HANDLER {0}", lihandler);
						if (!string.IsNullOrEmpty(livalidator))
							sw.Write("\n  VALIDATOR {0}", livalidator);
						sw.Write(";\n");
					}
                }
            }
		}
		/// <summary>
		/// Dump domains from database to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpDomain(TextWriter sw, string[] schemaKeys)
		{
			// All domains of the selected schemas are written in one query. A LEFT JOIN to
			// pg_constraint yields one row per domain constraint, ordered by schema and domain
			// name.
			string schemaList = GetStringOfSchemas(schemaKeys);
            using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
            {
				cmd.CommandText = @"SELECT t.typname, n.nspname, pg_get_userbyid(t.typowner) AS owner,
                                 t.typnotnull, t.typbasetype, t.typtypmod, t.typdefault,
                                 COALESCE(art.typname, bt.typname) AS basetype, bt.typelem,
                                 con.conname, pg_get_constraintdef(con.oid) as constrdef
                                 FROM pg_type t
                                 INNER JOIN pg_type bt ON bt.oid = t.typbasetype
                                 INNER JOIN pg_namespace n ON n.oid = t.typnamespace
                                 LEFT JOIN pg_type art ON art.oid = bt.typelem
                                 LEFT JOIN pg_constraint con ON con.contypid = t.oid
                                 WHERE t.typtype = 'd'
                                 AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                 OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname " + schemaList + " ORDER BY n.nspname, t.typname";
				// Holds the key of the previously written domain, so the extra rows from its
				// further constraints can be recognised.
				string lastDomain = null;

                using (PgSqlDataReader rdr = cmd.ExecuteReader())
                {
					while (rdr.Read())
					{
						string typname = rdr.GetString(rdr.GetOrdinal("typname"));
						string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));
						string owner = rdr.GetString(rdr.GetOrdinal("owner"));
						bool notNull = rdr.GetBoolean(rdr.GetOrdinal("typnotnull"));
						int basetype = rdr.GetInt32(rdr.GetOrdinal("typbasetype"));
						int typtypmod = rdr.GetInt32(rdr.GetOrdinal("typtypmod"));
						string def = rdr.GetString(rdr.GetOrdinal("typdefault"));
						string btypname = rdr.GetString(rdr.GetOrdinal("basetype"));
						// A non-zero element type means the base type is an array; basetype then
						// holds the element type name, and [] is appended.
						bool isArray = (rdr.GetInt32(rdr.GetOrdinal("typelem")) != 0);
						string consName = rdr.GetString(rdr.GetOrdinal("conname"));
						string consDef = rdr.GetString(rdr.GetOrdinal("constrdef"));
						if (this.UseDoubleQuotes)
						{
							typname = PgSqlUtils.QuoteName(typname);
							nspname = PgSqlUtils.QuoteName(nspname);
							owner = PgSqlUtils.QuoteName(owner);
							consName = PgSqlUtils.QuoteName(consName);
						}
						else
						{
							typname = PgSqlUtils.QuoteIfNeed(typname);
							nspname = PgSqlUtils.QuoteIfNeed(nspname);
							owner = PgSqlUtils.QuoteIfNeed(owner);
							consName = PgSqlUtils.QuoteIfNeed(consName);
						}

						string domainKey = nspname + "." + typname;
						// A repeated key means another constraint of the domain just written; it
						// is added with ALTER DOMAIN instead of a second CREATE DOMAIN.
						if (domainKey == lastDomain)
						{
							if (!string.IsNullOrEmpty(consName) && !string.IsNullOrEmpty(consDef))
								sw.Write("ALTER DOMAIN {0} ADD CONSTRAINT {1} {2};\n", domainKey, consName, consDef);
							continue;
						}
						lastDomain = domainKey;

						sw.Write("\nCREATE DOMAIN {0}.{1}", nspname, typname);
						// The type modifier is decoded by GetDimensions, which adds for example
						// (20) or (10,2).
						sw.Write("\n  AS {0}{1}", btypname, GetDimensions(basetype, typtypmod));
						if (isArray)
							sw.Write("[]");
						if (notNull)
							sw.Write(" NOT NULL");
						if (!string.IsNullOrEmpty(def))
							sw.Write(" DEFAULT {0}", def);
						if (!string.IsNullOrEmpty(consName) && !string.IsNullOrEmpty(consDef))
						{
							sw.Write("\n    CONSTRAINT {0} {1}", consName, consDef);
						}
						// The owner statement names the domain without its schema.
						sw.Write(";\nALTER DOMAIN {0} OWNER TO {1};\n", typname, owner);
					}
                }
            }
		}
		/// <summary>
		/// Dump custom datatypes from database to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpComposites(TextWriter sw, string[] schemaKeys)
		{
			// Writes CREATE TYPE ... AS (...) with all attributes for the free-standing composite
			// types of the selected schemas.
			string schemaList = GetStringOfSchemas(schemaKeys);
            using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
            {
				// Composite types with an internal dependency on their relation, such as the row
				// types of tables and views, are left out because those types come with their
				// relations.
				cmd.CommandText = @"SELECT t.typname, n.nspname, pg_get_userbyid(t.typowner) AS owner, t.typrelid
                                  FROM pg_type t
                                  INNER JOIN pg_namespace n ON n.oid = t.typnamespace
                                  WHERE t.typtype = 'c'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname " + schemaList + @"
                                    AND NOT EXISTS (
                                      SELECT 1 FROM pg_depend
                                      WHERE objid = t.oid AND refobjid = t.typrelid AND deptype = 'i')";
                using (PgSqlDataReader rdr = cmd.ExecuteReader())
                {
					if (rdr.HasRows)
						sw.Write("\n");
					while (rdr.Read())
					{
						string typname = rdr.GetString(rdr.GetOrdinal("typname"));
						string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));
						string owner = rdr.GetString(rdr.GetOrdinal("owner"));
						int typrelid = rdr.GetInt32(rdr.GetOrdinal("typrelid"));
						if (this.UseDoubleQuotes)
						{
							typname = PgSqlUtils.QuoteName(typname);
							nspname = PgSqlUtils.QuoteName(nspname);
							owner = PgSqlUtils.QuoteName(owner);
						}
						else
						{
							typname = PgSqlUtils.QuoteIfNeed(typname);
							nspname = PgSqlUtils.QuoteIfNeed(nspname);
							owner = PgSqlUtils.QuoteIfNeed(owner);
						}
						sw.Write("CREATE TYPE {0}.{1} AS (\n", nspname, typname);
                        using (PgSqlCommand cmdAttr = new PgSqlCommand("", this.Connection))
                        {
							// Reads the attributes of the type's relation in attnum order,
							// skipping system and dropped columns.
							cmdAttr.CommandText = @"SELECT a.attname, t.typname, a.atttypid, a.atttypmod, a.attnotnull,
                                               pg_get_expr(ad.adbin, ad.adrelid) AS defval
                                             FROM pg_attribute a
                                               INNER JOIN pg_type t ON a.atttypid = t.oid
                                               LEFT JOIN pg_attrdef ad ON a.attrelid = ad.adrelid and a.attnum = ad.adnum
                                             WHERE a.attrelid = " + typrelid + @" AND a.attnum > 0 AND not a.attisdropped
                                             ORDER BY a.attnum";
							string attributes = String.Empty;
                            using (PgSqlDataReader rdrAttr = cmdAttr.ExecuteReader())
                            {
								while (rdrAttr.Read())
								{
									string attname = rdrAttr.GetString(rdrAttr.GetOrdinal("attname"));
									string typAttName = rdrAttr.GetString(rdrAttr.GetOrdinal("typname"));
									int atttypid = rdrAttr.GetInt32(rdrAttr.GetOrdinal("atttypid"));
									int attypmod = rdrAttr.GetInt32(rdrAttr.GetOrdinal("atttypmod"));
									bool attNotNull = rdrAttr.GetBoolean(rdrAttr.GetOrdinal("attnotnull"));
									string defVal = rdrAttr.GetString(rdrAttr.GetOrdinal("defval"));

									if (this.UseDoubleQuotes)
									{
										attname = PgSqlUtils.QuoteName(attname);
										typAttName = PgSqlUtils.QuoteName(typAttName);
									}
									else
									{
										attname = PgSqlUtils.QuoteIfNeed(attname);
										typAttName = PgSqlUtils.QuoteIfNeed(typAttName, false);
									}
									// Attributes are joined by a comma and a newline; the first
									// one gets no separator.
									if (!string.IsNullOrEmpty(attributes))
										attributes += ",\n";

									attributes += String.Format("  {0} {1}{2}", attname, typAttName, GetDimensions(atttypid, attypmod));

									if (attNotNull)
										attributes += " NOT NULL";

									if (!string.IsNullOrEmpty(defVal))
										attributes = attributes + " DEFAULT " + defVal;
								}
                            }
							sw.Write(attributes + "\n);\n");
                        }
						sw.Write("ALTER TYPE {0} OWNER TO {1};\n", typname, owner);
					}
                }
            }
		}
		/// <summary>
		/// Dump aggregate functions from database to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void DumpAggregateFunctions(TextWriter sw, string[] schemaKeys)
		{
            // Writes CREATE AGGREGATE for each aggregate returned by the aggregatefunctions
            // collection, with its transition function, state type, optional final function,
            // initial condition and sort operator.
            DataTable aggregates;
            string query;

            foreach (string schemaName in schemaKeys)
			{
                // Restricted by schema and by the connection's user name, so aggregates the server
                // returns for other owners are not written.
                aggregates = Connection.GetSchema("aggregatefunctions", new string[] { schemaName, null, Connection.UserName });
                if (aggregates.Rows.Count > 0)
					sw.Write("\n");

                foreach (DataRow dr in aggregates.Rows)
                {
                    string aggregateName = dr["function"] as string;
                    string sfuncName = dr["transitionfunction"] as string;
                    string stypeName = dr["transname"] as string;
                    string inputType = dr["inputtypename"] as string;
                    string finalfuncName = dr["finalfunction"] as string;
                    string initval = dr["initvalues"] as string;
                    string sortop = dr["sortop"] as string;
                    string comment = dr["comment"] as string;

                    if (this.UseDoubleQuotes)
                        aggregateName = PgSqlUtils.QuoteName(schemaName) + "."
                                            + PgSqlUtils.QuoteName(aggregateName);
                    else
                        aggregateName = PgSqlUtils.QuoteIfNeed(schemaName) + "."
                                            + PgSqlUtils.QuoteIfNeed(aggregateName);

                    query = "\nCREATE AGGREGATE " + aggregateName;

                    // An empty input type writes (*), the form for aggregates over all rows. The
                    // type name any is quoted.
                    if (!string.IsNullOrEmpty(inputType)) 
                    {
                        if (inputType.ToLower() == "any") inputType = PgSqlUtils.QuoteName(inputType);
                        query = query + String.Format("({0}) (\n", inputType);
                    }
                    else
                        query = query + "(*) (\n";

                    query = query + String.Format("  SFUNC = {0},\n", sfuncName);
                    query = query + String.Format("  STYPE = {0}", stypeName);
                    // A final function shown as - means there is none, and it is omitted.
                    if (!string.IsNullOrEmpty(finalfuncName) && finalfuncName != "-")
                        query = query + String.Format(",\n  FINALFUNC = {0}", finalfuncName);
                    if (!string.IsNullOrEmpty(initval))
                        query = query + String.Format(",\n  INITCOND = '{0}'", PgSqlUtils.EscapeString(initval).Replace("'", "''"));
                    if (!string.IsNullOrEmpty(sortop))
                        query = query + String.Format(",\n  SORTOP = '{0}'", sortop);

                    query = query + "\n);";

                    if(!string.IsNullOrEmpty(comment))
                        query = query + String.Format("\nCOMMENT ON AGGREGATE {0} ({1}) IS '{2}';", aggregateName, inputType, PgSqlUtils.EscapeString(comment).Replace("'", "''"));
                    sw.Write(query);
                }
			}
		}

		/// <summary>
		/// Writes CREATE SCHEMA statements for user schemas
		/// </summary>
		/// <param name="sw"></param>
		private void DumpSchemas(TextWriter sw, Dictionary<string, string> schemaList)
		{
			foreach (KeyValuePair<string, string> schema in schemaList)
			{
				// information_schema, pg_ schemas and every name beginning with public are
				// skipped; all other schemas get a CREATE SCHEMA.
				if (schema.Key != "information_schema" && !schema.Key.StartsWith("pg_") && !schema.Key.StartsWith("pg_temp_") && !schema.Key.StartsWith("public"))
					WriteCreateSchema(schema.Key, schema.Value, sw);
			}
		}

        /// <summary>
        /// Writes DROP FUNCTION statements for functions of the schemas
        /// </summary>
        /// <param name="sw"></param>
        private void DropFunctions(TextWriter sw, string[] schemaKeys, bool triggerFunctions)
        {
            // Writes DROP FUNCTION with the argument type list for each matching function of the
            // selected schemas; the argument list picks the right overload.
            string schemaList = GetStringOfSchemas(schemaKeys);
            using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
            {
				// Used as a LIKE pattern on the return type name: 'trigger' in the trigger pass,
				// '%' otherwise.
				string typeName = (triggerFunctions ? "'trigger'" : "'%'");
				cmd.CommandText = @"SELECT p.proname, n.nspname, pg_get_userbyid(p.proowner) AS owner,
                                   p.prosecdef, p.proisstrict, p.proretset, p.provolatile,
                                   p.prorettype, p.proargtypes, p.proallargtypes, p.proargmodes, p.proargnames,
                                   p.prosrc, p.oid, t.typname
                                FROM pg_proc p
                                   INNER JOIN pg_namespace n ON n.oid = p.pronamespace
                                   INNER JOIN pg_type t ON t.oid = prorettype
                                WHERE NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                  OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + @")
                                  AND n.nspname " + schemaList + @"
                                  AND t.typname like " + typeName + @"
                                  ORDER BY n.nspname, p.proname;";

                using (PgSqlDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.HasRows)
                        sw.Write("\n");
                    while (rdr.Read())
                    {
						string typeNameFunc = rdr.GetString(rdr.GetOrdinal("typname"));
						if (typeNameFunc == null) continue;
						if (!triggerFunctions && typeNameFunc == "trigger") continue;
						string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));
						string proname = rdr.GetString(rdr.GetOrdinal("proname"));

						// The argument types arrive as an oidvector; an empty vector writes an
						// empty argument list.
						int[] argTypesOids = rdr.GetOidVector(rdr.GetOrdinal("proargtypes"));
						if (this.UseDoubleQuotes)
						{
							nspname = PgSqlUtils.QuoteName(nspname);
							proname = PgSqlUtils.QuoteName(proname);
						}
						else
						{
							nspname = PgSqlUtils.QuoteIfNeed(nspname);
							proname = PgSqlUtils.QuoteIfNeed(proname);
						}

						int[] procedureOids = null;
						if (argTypesOids != null && argTypesOids.Length > 0)
							procedureOids = argTypesOids;
						
                        sw.Write("DROP FUNCTION {0} {1}.{2}(",
                            (Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : ""),
                            nspname,
                            proname);

                        System.Text.StringBuilder strTypes = new System.Text.StringBuilder();

						if (procedureOids != null)
						{
							for (int i = 0; i < procedureOids.Length; i++)
							{
								// When PgSqlType has a member with the OID's numeric value, that
								// member's name is used; otherwise the name is looked up in
								// pg_type.
								string typName = Enum.GetName(typeof(PgSqlType), procedureOids[i]);

								if (strTypes.Length != 0)
									strTypes.Append(", ");

								if (typName == null)
                                {
									using (PgSqlCommand cmd1 = new PgSqlCommand("", this.Connection))
                                    {
										cmd1.CommandText = string.Format(@"SELECT typname FROM pg_type t WHERE t.oid = {0}", procedureOids[i]);
                                        using (PgSqlDataReader rdr1 = cmd1.ExecuteReader())
                                        {
											if (rdr1.Read())
											{
												typName = rdr1.GetString(rdr1.GetOrdinal("typname"));
												strTypes.Append(typName);
											}
                                        }
                                    }
                                }
                                else
									strTypes.Append(typName);
							}

							sw.Write(strTypes + ");\n");
						}
						else
						{
							sw.Write(");\n");
						}
					}
                }
            }
        }
        /// <summary>
        /// Writes ALTER COLUMN ... DROP DEFAULT for each column of the selected tables whose
        /// default mentions nextval. The blank line goes only before the first such statement.
        /// </summary>
        private void DropDefaults(TextWriter sw, string[] schemaKeys)
        {
            foreach (string schemaName in schemaKeys)
            {
                string tableList = GetStringOfTables(schemaName, this.Tables);
                using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
                {
					cmd.CommandText = @"SELECT c.relname, n.nspname, a.attname, pg_get_expr(ad.adbin, ad.adrelid) AS def
                                 FROM pg_attrdef ad
                                   INNER JOIN pg_class c ON ad.adrelid = c.oid
                                   INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                   INNER JOIN pg_attribute a ON a.attrelid = ad.adrelid and a.attnum = ad.adnum
                                 WHERE a.attnum > 0 AND not a.attisdropped
                                   AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                   OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(schemaName) + @"'
                                    AND c.relname " + tableList + @";";
                    using (PgSqlDataReader rdr = cmd.ExecuteReader())
                    {
                        bool isFirst = true;
						while (rdr.Read())
						{
							string tableName = rdr.GetString(rdr.GetOrdinal("relname"));
							string nspName = rdr.GetString(rdr.GetOrdinal("nspname"));
							string attName = rdr.GetString(rdr.GetOrdinal("attname"));
							string attDefault = rdr.GetString(rdr.GetOrdinal("def"));

							if (this.UseDoubleQuotes)
							{
								tableName = PgSqlUtils.QuoteName(tableName);
								nspName = PgSqlUtils.QuoteName(nspName);
								attName = PgSqlUtils.QuoteName(attName);
							}
							else
							{
								tableName = PgSqlUtils.QuoteIfNeed(tableName);
								nspName = PgSqlUtils.QuoteIfNeed(nspName);
								attName = PgSqlUtils.QuoteIfNeed(attName);
							}
							if (attDefault.Contains("nextval"))
							{
								if (isFirst)
								{
									sw.Write("\n");
									isFirst = false;
								}
								sw.Write("ALTER TABLE {0}.{1} ALTER COLUMN {2}\n", nspName, tableName, attName);
								sw.Write("  DROP DEFAULT;\n");
							}
						}
					}
				}
            }
        }

        /// <summary>
        /// Writes DROP SEQUENCE for sequences of each schema, with IF EXISTS from 08.02 on.
        /// </summary>
        private void DropSequences(TextWriter sw, string[] schemaKeys)
        {
            foreach (string schemaName in schemaKeys)
            {
                string tableList = GetStringOfTables(schemaName, this.Tables);
                using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
                {
                    System.Text.StringBuilder commandText = new System.Text.StringBuilder();
                    commandText.Append(@"SELECT c.relname, n.nspname, pg_get_userbyid(c.relowner) AS owner, c.oid
                                  FROM pg_class c
                                    INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                  WHERE c.relkind = 'S'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(schemaName) + @"'");
                    // With Tables selected, sequences that depend on a selected table are left
                    // out, because DROP TABLE ... CASCADE removes them with their table.
                    if ((this.options & DumpObjects.Tables) == DumpObjects.Tables)
                    {
                        commandText.Append(@" AND NOT EXISTS (
                                SELECT 1 FROM pg_depend d
                                  INNER JOIN pg_class t ON t.oid = d.refobjid
                                WHERE d.objid = c.oid
                                  AND d.refclassid = (SELECT oid FROM pg_class WHERE relname = 'pg_class')
                                  AND t.relname " + tableList + ")");
                    }
                    commandText.Append(@" ORDER BY n.nspname, c.relname;");
                    cmd.CommandText = commandText.ToString();

                    using (PgSqlDataReader rdr = cmd.ExecuteReader())
                    {
						if (rdr.HasRows)
							sw.Write("\n");
						while (rdr.Read())
						{
							string relname = rdr.GetString(rdr.GetOrdinal("relname"));
							string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));

							if (this.UseDoubleQuotes)
							{
								relname = PgSqlUtils.QuoteName(relname);
								nspname = PgSqlUtils.QuoteName(nspname);
							}
							else
							{
								relname = PgSqlUtils.QuoteIfNeed(relname);
								nspname = PgSqlUtils.QuoteIfNeed(nspname);
							}

							sw.Write("DROP SEQUENCE {0} {1}.{2};\n",
                                (Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : ""),
                                nspname, relname);
						}
                    }
                }
            }
        }

        private void DropViews(TextWriter sw, string[] schemaKeys)
        {
            // Writes DROP VIEW for every view of the selected schemas.
            string schemaList = GetStringOfSchemas(schemaKeys);
            using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
            {
				cmd.CommandText = @"SELECT v.schemaname, v.viewname FROM pg_views v
                                   WHERE NOT (v.schemaname IN ('information_schema') OR v.schemaname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                     OR v.schemaname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + @")
                                     AND v.schemaname " + schemaList + @"
                                   ORDER BY v.schemaname, v.viewname;";
                using (PgSqlDataReader rdr = cmd.ExecuteReader())
                {
					if (rdr.HasRows)
						sw.Write("\n");
					while (rdr.Read())
					{
						string schemaname = rdr.GetString(rdr.GetOrdinal("schemaname"));
						string viewname = rdr.GetString(rdr.GetOrdinal("viewname"));

						if (this.UseDoubleQuotes)
						{
							schemaname = PgSqlUtils.QuoteName(schemaname);
							viewname = PgSqlUtils.QuoteName(viewname);
						}
						else
						{
							schemaname = PgSqlUtils.QuoteIfNeed(schemaname);
							viewname = PgSqlUtils.QuoteIfNeed(viewname);
						}

						// From 08.02 on, IF EXISTS and CASCADE are added, so dependent views are
						// removed as well.
						if (PgSqlUtils.NormalizeServerVersion(Connection.ServerVersion).CompareTo("08.02") >= 0)
							sw.Write("DROP VIEW IF EXISTS {0}.{1} CASCADE;\n", schemaname, viewname);
						else
							sw.Write("DROP VIEW {0}.{1};\n", schemaname, viewname);
					}
				}
            }
        }

		/// <summary>
		/// Gets the user schemas and their descriptions
		/// </summary>
		private Dictionary<string, string> GetListOfSchemas(string schemaName)
		{
			// Returns schema name mapped to its description, or null when there is none. A given
			// name is matched exactly; otherwise information_schema and every pg_ schema are left
			// out.
			Dictionary<string, string> resultList = new Dictionary<string, string>();
			using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
			{
				cmd.CommandText = @"select nsp.nspname, des.description FROM pg_namespace nsp LEFT OUTER JOIN pg_description des ON des.objoid=nsp.oid";
				if (!string.IsNullOrEmpty(schemaName))
					cmd.CommandText = cmd.CommandText + String.Format(" WHERE nsp.nspname ='{0}'", EscapeLiteral(schemaName));
				else
					cmd.CommandText = cmd.CommandText + " WHERE nsp.nspname !='information_schema' AND NOT nsp.nspname LIKE 'pg_%'";
				using (PgSqlDataReader rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
					{
						resultList.Add(rdr.GetString(0), rdr.GetString(1));
					}
				}
			}
			return resultList;
		}
        /// <summary>
        /// Returns list of tables in the schema.
        /// </summary>
        /// <returns></returns>
		private TableInfo[] GetListOfTables(string schemaName)
		{
			// Lists the ordinary tables of one schema with their tablespace, OID flag and table
			// comment.
			List<TableInfo> result = new List<TableInfo>();

			using (PgSqlCommand cmd = new PgSqlCommand(string.Empty, Connection))
			{
				cmd.CommandText = "SELECT rel.relname as Name, ts.spcname as Tablespace, des.description, rel.relhasoids as HasOids"
								+ " FROM pg_class rel"
								+ " LEFT JOIN pg_tablespace ts ON ts.oid = rel.reltablespace"
								+ " INNER JOIN pg_namespace ns ON relnamespace = ns.oid"
								+ " LEFT OUTER JOIN pg_description des ON des.objoid=rel.oid AND des.objsubid = 0 WHERE relkind = 'r' AND ns.nspname='" + EscapeLiteral(schemaName) + "'";

				PgSqlDataReader dr = cmd.ExecuteReader();

				while (dr.Read())
				{
					result.Add(new TableInfo(dr.GetString(0), dr.GetString(1), dr.GetString(2), dr.GetBoolean(3)));
				}

				dr.Close();
			}
			return result.ToArray();
		}

		private void WriteCreateSchema(string schemaName, string comment, TextWriter sw)
		{
			string quotedName;
			if (this.UseDoubleQuotes)
				quotedName = PgSqlUtils.QuoteName(schemaName);
			else
				quotedName = PgSqlUtils.QuoteIfNeed(schemaName);

			// The comment, if any, follows the CREATE SCHEMA statement.
			sw.Write("\nCREATE SCHEMA ");
			sw.Write(quotedName);
			sw.Write(";\n");

			if (!string.IsNullOrEmpty(comment))
				WriteComment(schemaName, "SCHEMA", comment, sw);
		}

		private void DropAggregates(TextWriter sw)
		{
			string cmdStr;
            string aggregateName;
            string inputType;

            // The collection is restricted only by user name, so aggregates of every schema are
            // dropped; the name is written without a schema.
            DataTable aggregates = Connection.GetSchema("aggregatefunctions", new string[] { null, null, Connection.UserName });
            foreach (DataRow dr in aggregates.Rows)
            {
                aggregateName = dr["function"] as string;
                inputType = dr["inputtypename"] as string;

                if (this.UseDoubleQuotes)
                    aggregateName = PgSqlUtils.QuoteName(aggregateName);

                cmdStr = "\nDROP AGGREGATE ";
                if (Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0)
                    cmdStr = cmdStr + "IF EXISTS ";
                cmdStr = cmdStr + aggregateName;
                
                if (!string.IsNullOrEmpty(inputType))
                {
                    // The input type list selects the aggregate's overload. An empty one writes
                    // (*).
                    if (inputType.ToLower() == "any") inputType = PgSqlUtils.QuoteName(inputType);
                    cmdStr = cmdStr + "(" + inputType + ");";
                }
                else
                    cmdStr = cmdStr + "(*);";

                sw.Write(cmdStr);
            }
		}

		private void DropTriggers(TextWriter sw, string[] schemaKeys)
		{
            // Writes DROP TRIGGER for the triggers of the selected tables in each schema.
            foreach (string schemaName in schemaKeys)
            {
                string tableList = GetStringOfTables(schemaName, this.Tables);
                using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
                {
					cmd.CommandText = @"SELECT n.nspname, tr.tgname, cls.relname
                                FROM pg_trigger tr
                                  INNER JOIN pg_class cls ON cls.oid = tr.tgrelid
                                  INNER JOIN pg_namespace n ON n.oid = cls.relnamespace
                                WHERE NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                  OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(schemaName) + @"'
                                  AND cls.relname " + tableList;
                    // From 09.00 on internal triggers are excluded; older servers exclude
                    // constraint triggers instead.
                    if (PgSqlUtils.NormalizeServerVersion(this.Connection.ServerVersion).CompareTo("09.00") >= 0)
						cmd.CommandText += " AND NOT tgisinternal;";
                    else
						cmd.CommandText += " AND NOT tgisconstraint;";
                    using (PgSqlDataReader rdr = cmd.ExecuteReader())
                    {
						if (rdr.HasRows)
							sw.Write("\n");
						while (rdr.Read())
						{
							string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));
							string tgname = rdr.GetString(rdr.GetOrdinal("tgname"));
							string relname = rdr.GetString(rdr.GetOrdinal("relname"));

							if (this.UseDoubleQuotes)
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

							sw.Write("DROP TRIGGER {0} {1} ON {2}.{3};\n",
                                Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : "",
                                tgname, nspname, relname);
						}
                    }
                }
            }
		}

		private void DropIndexes(TextWriter sw, string[] schemaKeys)
		{
            // Writes DROP INDEX for indexes of the selected tables, leaving out those with an
            // internal dependency.
            foreach (string schemaName in schemaKeys)
            {
                string tableList = GetStringOfTables(schemaName, this.Tables);
                using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
                {
					cmd.CommandText = @"SELECT n.nspname, c.relname
                                  FROM pg_class c
                                    INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                    INNER JOIN pg_index i ON i.indexrelid = c.oid
                                    INNER JOIN pg_class cls ON cls.oid = i.indrelid
                                  WHERE c.relkind = 'i'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(schemaName) + @"'
                                    AND cls.relname " + tableList + @"
                                    AND NOT EXISTS (
                                      SELECT 1 FROM pg_depend
                                      WHERE objid = c.oid AND deptype = 'i')";
                    using (PgSqlDataReader rdr = cmd.ExecuteReader())
                    {
						if (rdr.HasRows)
							sw.Write("\n");
						while (rdr.Read())
						{
							string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));
							string relname = rdr.GetString(rdr.GetOrdinal("relname"));
							if (this.UseDoubleQuotes)
							{
								nspname = PgSqlUtils.QuoteName(nspname);
								relname = PgSqlUtils.QuoteName(relname);
							}
							else
							{
								nspname = PgSqlUtils.QuoteIfNeed(nspname);
								relname = PgSqlUtils.QuoteIfNeed(relname);
							}
							sw.Write("DROP INDEX {0} {1}.{2};\n", (Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : ""), nspname, relname);
						}
                    }
                }
            }
		}

		private void DropConstraints(TextWriter sw, string[] schemaKeys)
		{
            // Only foreign keys (contype 'f') are dropped here, which removes cross-table
            // references before any table is dropped; other constraint kinds go with their tables.
            foreach (string schemaName in schemaKeys)
            {
                string tableList = GetStringOfTables(schemaName, this.Tables);
                using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
                {
					cmd.CommandText = @"SELECT cls.relname, n.nspname, c.conname, pg_get_constraintdef(c.oid) AS def
                               FROM pg_constraint c
                                 INNER JOIN pg_class cls ON cls.oid = c.conrelid
                                 INNER JOIN pg_namespace n ON n.oid = cls.relnamespace
                               WHERE NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                               OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(schemaName) + @"'
                               AND cls.relname " + tableList + @"
                               AND c.contype = 'f';";
                    using (PgSqlDataReader rdr = cmd.ExecuteReader())
                    {
						if (rdr.HasRows)
							sw.Write("\n");
						while (rdr.Read())
						{
							string relname = rdr.GetString(rdr.GetOrdinal("relname"));
							string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));
							string conname = rdr.GetString(rdr.GetOrdinal("conname"));
							if (this.UseDoubleQuotes)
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
							sw.Write("ALTER TABLE ONLY {0}.{1} DROP CONSTRAINT {2};\n", nspname, relname, conname);
						}
					}
                }
            }
		}

		private void DropTables(TextWriter sw, string[] schemaKeys)
		{
            // Writes DROP TABLE ... CASCADE for the selected tables. CASCADE also removes the
            // indexes, triggers and constraints attached to them.
            foreach (string schemaName in schemaKeys)
            {
                string tableList = GetStringOfTables(schemaName, this.Tables);
                using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
                {
					cmd.CommandText = @"SELECT c.oid, pg_get_userbyid(relowner) AS owner, n.nspname, ts.spcname, c.relname, relhasoids
                                  FROM pg_class c
                                    INNER JOIN pg_namespace n ON n.oid = c.relnamespace
                                    LEFT JOIN pg_tablespace ts ON ts.oid = c.reltablespace
                                  WHERE c.relkind = 'r'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + ") AND n.nspname LIKE '" + EscapeLiteral(schemaName) + @"'
                                    AND c.relname " + tableList + @";";
                    using (PgSqlDataReader rdr = cmd.ExecuteReader())
                    {
						if (rdr.HasRows)
							sw.Write("\n");
						while (rdr.Read())
						{
							string tableName = rdr.GetString(rdr.GetOrdinal("relname"));
							string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));
							if (this.UseDoubleQuotes)
							{
								tableName = PgSqlUtils.QuoteName(tableName);
								nspname = PgSqlUtils.QuoteName(nspname);
							}
							else
							{
								tableName = PgSqlUtils.QuoteIfNeed(tableName);
								nspname = PgSqlUtils.QuoteIfNeed(nspname);
							}
							sw.Write("DROP TABLE {0} {1}.{2} CASCADE;\n", (Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : ""), nspname, tableName);
						}
                    }
                }
            }
		}

		private void DropTypes(TextWriter sw, string[] schemaKeys)
		{
			// Drops the same free-standing composite types that DumpComposites writes.
			string schemaList = GetStringOfSchemas(schemaKeys);
            using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
            {
				cmd.CommandText = @"SELECT t.typname, n.nspname, pg_get_userbyid(t.typowner) AS owner, t.typrelid
                                  FROM pg_type t
                                  INNER JOIN pg_namespace n ON n.oid = t.typnamespace
                                  WHERE t.typtype = 'c'
                                    AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                    OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + @")
                                    AND n.nspname " + schemaList + @"
                                    AND NOT EXISTS (
                                      SELECT 1 FROM pg_depend
                                      WHERE objid = t.oid AND refobjid = t.typrelid AND deptype = 'i')";
                using (PgSqlDataReader rdr = cmd.ExecuteReader())
                {
					if (rdr.HasRows)
						sw.Write("\n");
					while (rdr.Read())
					{

						string typname = rdr.GetString(rdr.GetOrdinal("typname"));
						string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));
						if (this.UseDoubleQuotes)
						{
							typname = PgSqlUtils.QuoteName(typname);
							nspname = PgSqlUtils.QuoteName(nspname);
						}
						else
						{
							typname = PgSqlUtils.QuoteIfNeed(typname);
							nspname = PgSqlUtils.QuoteIfNeed(nspname);
						}

						sw.Write("DROP TYPE {0} {1}.{2};\n", (Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : ""),
								 nspname, typname);
					}
                }
            }
		}

		private void DropDomains(TextWriter sw, string[] schemaKeys)
		{
			// Drops every domain of the selected schemas, with IF EXISTS from 08.02 on.
			string schemaList = GetStringOfSchemas(schemaKeys);
            using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
            {
				cmd.CommandText = @"SELECT t.typname, n.nspname
                                  FROM pg_type t
                                     INNER JOIN pg_namespace n ON n.oid = t.typnamespace
                                  WHERE t.typtype = 'd'
                                     AND NOT (n.nspname IN ('information_schema') OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_%", this.Connection) + @"
                                     OR n.nspname LIKE " + PgSqlUtils.FormatObjectNameLikePattern("pg_temp_%%", this.Connection) + @")
                                     AND n.nspname " + schemaList + @";";

                using (PgSqlDataReader rdr = cmd.ExecuteReader())
                {
					if (rdr.HasRows)
						sw.Write("\n");
					while (rdr.Read())
					{
						string typname = rdr.GetString(rdr.GetOrdinal("typname"));
						string nspname = rdr.GetString(rdr.GetOrdinal("nspname"));

						if (this.UseDoubleQuotes)
						{
							typname = PgSqlUtils.QuoteName(typname);
							nspname = PgSqlUtils.QuoteName(nspname);
						}
						else
						{
							typname = PgSqlUtils.QuoteIfNeed(typname);
							nspname = PgSqlUtils.QuoteIfNeed(nspname);
						}

						sw.Write("DROP DOMAIN {0} {1}.{2};\n", (Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : ""),
								 nspname, typname);
					}
                }
            }
		}

		private void DropSchemas(TextWriter sw, string[] schemaKeys)
		{
			// Unlike DumpSchemas, names starting with public are not skipped, so public is dropped
			// with CASCADE as well.
			if (schemaKeys.Length != 0)
				sw.Write("\n");

			foreach (string schemaName in schemaKeys)
			{
				if (schemaName != "information_schema" && !schemaName.StartsWith("pg_") && !schemaName.StartsWith("pg_temp_"))
				{
					sw.Write("DROP SCHEMA {0} {1} CASCADE;\n",
						(Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : ""),
						this.UseDoubleQuotes ? PgSqlUtils.QuoteName(schemaName) : PgSqlUtils.QuoteIfNeed(schemaName));
				}
			}
		}

		private void DropLanguages(TextWriter sw)
		{
            // Drops every procedural language of the database, matching what DumpLanguages
            // recreates.
            using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
            {
				cmd.CommandText = @"SELECT l.lanname, l.lanpltrusted, c.proname AS handler, v.proname AS validator
                                FROM pg_language l
                                  LEFT JOIN pg_proc c ON c.oid = l.lanplcallfoid
                                  LEFT JOIN pg_proc v ON v.oid = l.lanvalidator
                                WHERE l.lanispl";
                using (PgSqlDataReader rdr = cmd.ExecuteReader())
                {
					if (rdr.HasRows)
						sw.Write("\n");
					while (rdr.Read())
					{
						string lanname = rdr.GetString(rdr.GetOrdinal("lanname"));

						sw.Write("DROP PROCEDURAL LANGUAGE {0} {1};\n", 
                            (Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0 ? "IF EXISTS" : ""),
                            (this.UseDoubleQuotes ? PgSqlUtils.QuoteName(lanname) : PgSqlUtils.QuoteIfNeed(lanname)));
					}
				}
            }
		}

		/// <summary>
		/// Writes the CREATE TABLE statement from the schema table that DumpData enriched with
		/// catalog columns, followed by COMMENT statements for the table and its columns.
		/// </summary>
		private void WriteTableStructure(DataTable schemaTable, string tableName, TableInfo tableInfo, TextWriter sw)
		{
			string schemaName;
			// Despite its name, schemaName ends up holding the qualified table name. The name is
			// used as is when it already contains a dot; otherwise it is prefixed with SchemaName
			// or, when that is empty, with the base schema of the first column.
			if (tableName.Split('.').Length > 1)
			{
				schemaName = tableName;
			}
			else
			{
				if (!ConnectionStringUtils.IsNullOrEmpty(this.savedSchemaName))
				{
					if (this.UseDoubleQuotes)
						schemaName = PgSqlUtils.QuoteName(this.savedSchemaName) + "." + tableName;
					else
						schemaName = PgSqlUtils.QuoteIfNeed(this.savedSchemaName) + "." + tableName;
				}
				else
				{
					if (this.UseDoubleQuotes)
						schemaName = PgSqlUtils.QuoteName((string)schemaTable.Rows[0][SchemaTableColumn.BaseSchemaName]) + "." + tableName;
					else
						schemaName = PgSqlUtils.QuoteIfNeed((string)schemaTable.Rows[0][SchemaTableColumn.BaseSchemaName]) + "." + tableName;
				}
			}
			sw.Write("\nCREATE TABLE ");
			sw.Write(schemaName);
			sw.Write("\n(\n");


			StringBuilder tempText = new StringBuilder();
			int j = 0;
			Dictionary<string, string> comments = new Dictionary<string, string>();
			foreach (DataRow row in schemaTable.Rows)
			{
				// One builder is reused and cleared for each column.
				tempText.Remove(0, tempText.Length);

				string fieldName = (string)row[SchemaTableColumn.ColumnName];
				if (this.UseDoubleQuotes)
					fieldName = PgSqlUtils.QuoteName(fieldName);
				else
					fieldName = PgSqlUtils.QuoteIfNeed(fieldName);

				tempText.Append("  ").Append(fieldName).Append(" ");

                PgSqlType fieldType = (PgSqlType)row[SchemaTableColumn.ProviderType];
                string typeName = (string)row["typename"];

                string fieldTypeStr;
                // oid, geometry and geography are written by name. Other arrays use the element
                // type name without its leading underscore plus []. Everything else maps through
                // PgSqlTypeToString.
                if (typeName.ToLower() == "oid")
                    fieldTypeStr = "oid";
                else if (typeName.ToLower() == "geometry")
                    fieldTypeStr = "geometry";
                else if (typeName.ToLower() == "geography")
                    fieldTypeStr = "geography";
                else if (row["isarray"] != DBNull.Value && row["isarray"] != null && (bool)row["isarray"])
					fieldTypeStr = typeName.TrimStart('_') + "[]";
                else
                    fieldTypeStr = PgSqlUtils.PgSqlTypeToString(fieldType);

                // Character types get their length only when it is positive. For example, length
                // 20 adds (20), while text with no length adds nothing.
                if (fieldType == PgSqlType.Char || fieldType == PgSqlType.VarChar || fieldType == PgSqlType.Text)
                {
                    tempText.Append(fieldTypeStr);
					if (row["length"] != null && row["length"] != DBNull.Value)
					{
						int maxLength = (int)row["length"];
						if (maxLength > 0)
							tempText.Append("(").Append(maxLength).Append(")");
					}
				}
                else if (fieldType == PgSqlType.Numeric)
                {
                    tempText.Append(fieldTypeStr);

                    int precision = (row[SchemaTableColumn.NumericPrecision] != null && row[SchemaTableColumn.NumericPrecision] != DBNull.Value)
                                        ? Convert.ToInt32(row[SchemaTableColumn.NumericPrecision]) : 0;
                    int scale = (row[SchemaTableColumn.NumericScale] != null && row[SchemaTableColumn.NumericScale] != DBNull.Value)
                                    ? Convert.ToInt32(row[SchemaTableColumn.NumericScale]) : 0;
                    // Precision 10 with scale 2 appends (10,2), and precision 10 with scale 0
                    // appends (10). Without a precision, no parentheses are opened.
                    if (precision != 0)
                        tempText.Append("(").Append(precision);

                    if (scale != 0)
                        tempText.Append(",").Append(scale);

                    if (precision != 0)
                        tempText.Append(")");
                }
                else if (fieldType == PgSqlType.TimeStamp || fieldType == PgSqlType.TimeStampTZ ||
                         fieldType == PgSqlType.Interval || fieldType == PgSqlType.TimeTZ)
                {
					// The width goes after the first word of the type text. For example, a width
					// of 3 with a type text of "timestamp with time zone" gives "timestamp(3) with
					// time zone"; the last Remove drops the trailing space.
					int timestampWidth = (row["datetimelength"] != null && row["datetimelength"] != DBNull.Value)
										? Convert.ToInt32(row["datetimelength"]) : 0;
                    int k = 0;
                    if (timestampWidth != 0)
						{
							string[] splitStr = fieldTypeStr.Split(' ');
							tempText.Append(splitStr[k++]);
							tempText.Append("(").Append(timestampWidth).Append(") ");
							for (; k < splitStr.Length; k++)
								tempText.Append(splitStr[k]).Append(' ');
							tempText.Remove(tempText.Length - 1, 1);
						}
                    else
                        tempText.Append(fieldTypeStr);
                }
                else
                    tempText.Append(fieldTypeStr);

				// NOT NULL is written only for nullable-false columns that are neither key nor
				// unique columns. Key and unique columns are left to the constraints added later.
				if (!(bool)row[SchemaTableColumn.IsKey] && !(bool)row[SchemaTableColumn.IsUnique] &&
					!(bool)row[SchemaTableColumn.AllowDBNull])
                    tempText.Append(" NOT NULL");

				// Identity mode d writes BY DEFAULT and a writes ALWAYS. A null mode means an
				// ordinary column.
				if (row["IdentityMode"] != DBNull.Value)
				{
					if ((string)row["IdentityMode"] == "d")
						tempText.Append(" GENERATED BY DEFAULT AS IDENTITY");
					else if ((string)row["IdentityMode"] == "a")
						tempText.Append(" GENERATED ALWAYS AS IDENTITY");
				}

				// The separator is added to every column but the last, so the closing parenthesis
				// follows without a trailing comma.
				j++;
				if (j != schemaTable.Rows.Count)
					tempText.Append(",\n");
				sw.Write(tempText);

				// Column comments are collected and written only after the CREATE TABLE statement,
				// because COMMENT ON COLUMN needs the table to exist.
				if (row["comment"] != DBNull.Value && !string.IsNullOrEmpty((string)row["comment"]))
				{
					comments.Add(fieldName, (string)row["comment"]);
				}
			}

            sw.Write("\n)");

			// WITH OIDS comes from the table's catalog flag. The tablespace is written only when
			// IncludeTablespaces is set.
			if (tableInfo.HasOids)
                sw.Write(" WITH OIDS");

            if (!string.IsNullOrEmpty(tableInfo.Tablespace) && this.includeTablespaces)
                sw.Write(String.Format(" TABLESPACE {0}", tableInfo.Tablespace));

            sw.Write(";\n");

			if (!string.IsNullOrEmpty(tableInfo.Comment))
				WriteComment(schemaName, "TABLE", tableInfo.Comment, sw);

			foreach (KeyValuePair<string, string> cmt in comments)
			{
				WriteComment(schemaName + "." + cmt.Key, "COLUMN", cmt.Value, sw);
			}
		}

		/// <summary>
		/// Writes the reader's remaining rows as INSERT statements, one per row or packed several
		/// to a statement, and closes the reader at the end.
		/// </summary>
		private void WriteData(PgSqlDataReader reader, string schemaName, string tableName, TextWriter sw, DataTable schemaTable)
        {
            int length = 0;
            bool isFirst = true;
            bool isThird = false;
			string[] fullTable = tableName.Split('.');
			int rows = 0;
			// An unqualified name gets the schema prefix so every INSERT targets the right table.
			if (fullTable.Length == 1 && !ConnectionStringUtils.IsNullOrEmpty(schemaName))
			{
				if (this.UseDoubleQuotes)
					tableName = PgSqlUtils.QuoteName(schemaName) + "." + tableName;
				else
					tableName = PgSqlUtils.QuoteIfNeed(schemaName) + "." + tableName;
			}

			string insertInto = string.Format("INSERT INTO {0} VALUES ", tableName);
			// When any column has an identity mode, the INSERT names its columns and leaves the
			// identity columns out. For example, id (identity) and name give INSERT INTO s.t(name)
			// VALUES. WriteValues skips the same columns, so values line up.
			if (schemaTable.Columns.Contains("identitymode"))
			{
				if (schemaTable.Select("identitymode is not null and identitymode<>''").Length > 0)
				{
					string insertFields = "";
					foreach (DataRow row in schemaTable.Rows)
					{
						if (row["IdentityMode"] != DBNull.Value && (string)row["IdentityMode"] != "")
							continue;

						if (!string.IsNullOrEmpty(insertFields))
							insertFields += ",";
						insertFields += (this.UseDoubleQuotes ? PgSqlUtils.QuoteName((string)row[SchemaTableColumn.ColumnName]) :
							PgSqlUtils.QuoteIfNeed((string)row[SchemaTableColumn.ColumnName]));
					}
					insertInto = string.Format("INSERT INTO {0}({1}) VALUES ", tableName, insertFields);
				}
			}

			if (reader.HasRows)
			{
				sw.Write("\n");

                // One complete INSERT per row.
                if (!this.skipData)
                {
                    while (reader.Read())
                    {
						sw.Write(insertInto + "(");
                        WriteValues(reader, sw, schemaTable);
						sw.Write(");\n");
						rows++;
                    }
                }
                else
                {
                    // Packs rows into one INSERT until the measured length reaches
                    // MaxInsertLength. For example, with a StringWriter, a 23-character prefix and
                    // rows of 8 characters, length grows 25, 33, and so on, and the 2045th row
                    // reaches 16385 and closes the statement with a semicolon.
                    while (reader.Read())
                    {
                        if (isFirst)
                        {
							sw.Write(insertInto);
                            length = insertInto.Length + 2;
                            isFirst = false;
                        }
                        else if (isThird)
                            sw.Write(",");

                        // The statement length is measured as the growth of the underlying writer.
                        // Writers other than StringWriter and StreamWriter over a seekable stream report 0, so for them
                        // only the initial INSERT prefix counts towards MaxInsertLength.
                        int t = GetLengthOfStreamWriter(sw);
                        sw.Write("(");
                        WriteValues(reader, sw, schemaTable);
                        sw.Write(")");
                        length += GetLengthOfStreamWriter(sw) - t;
                        if (length >= this.MaxInsertLength)
                        {
                            isFirst = true;
                            isThird = false;
                            sw.Write(";\n");
							rows++;
                        }
                        else
                            isThird = true;
                    }

                    // isThird is true when the last statement was left open, so it is closed here.
                    // The closing CRLF is written in every case.
                    if (isThird)
                    {
                        sw.Write(";");
						rows++;
                    }
                    sw.Write("\r\n");
                }
			}

            // The reader is closed here even though the caller also disposes it.
            reader.Close();
            reader = null;

		}


        /// <summary>
        /// Writes the comma-separated SQL literals for the current row, skipping identity columns
        /// so the values match the INSERT column list.
        /// </summary>
        private void WriteValues(PgSqlDataReader reader, TextWriter sw, DataTable schemaTable)
        {
            bool isFirst = false;
			for (int i = 0; i < reader.FieldCount; i++)
            {
				// Relies on schema table rows and reader fields having the same order.
				if (schemaTable.Columns.Contains("IdentityMode"))
				{
					if (schemaTable.Rows[i]["IdentityMode"] != DBNull.Value && (string)schemaTable.Rows[i]["IdentityMode"]!="")
						continue;
				}
                if (isFirst)
                    sw.Write(", ");

                isFirst = true;

                if (reader.IsDBNull(i))
                    sw.Write("NULL");
                else
                {
                    try
                    {
                        PgSqlType type = reader.GetPgSqlType(i);
                        object o = reader.GetProviderSpecificValue(i);
                        // Trailing spaces of char values are trimmed before formatting.
                        if (type == PgSqlType.Char && o is String)
                            o = ((string)o).TrimEnd(' ');
                        // Binary values are written as a binary string literal, prefixed with E
                        // when the connection is not standard-compliant. Values of a column named
                        // GEOMETRY are wrapped in ST_GeomFromEWKB(...::bytea) so the server
                        // rebuilds the geometry.
                        if (type == PgSqlType.ByteA)
                        {
                            bool isGeometry = reader.GetDataTypeName(i) == "GEOMETRY";
                            if (isGeometry)
                                sw.Write("ST_GeomFromEWKB(");
                            if (!this.Connection.GetProtocol().StandardCompliantIndicators)
                                sw.Write("E");
                            sw.Write("'");
                            PgSqlUtils.BytesToBinaryString(PgSqlUtils.ObjectToByteArray(o, o.GetType(),
                                                                                  this.Connection.GetProtocol().GetSettings().
                                                                                      FileIOEncoding), sw);
                            sw.Write("'");
                            if (isGeometry)
                                sw.Write("::bytea)");
                        }
                        else
                            sw.Write(PgSqlUtils.ParamValueToStr(this.Connection.GetProtocol().GetSettings().FileIOEncoding,
                                                                  type, o, true, this.Connection.GetProtocol().StandardCompliantIndicators));
                    }
                    catch
                    {
                        throw;
                    }

                    // The same OID is recorded once, however many rows refer to it.
                    // SaveLargeObjects later writes each recorded object.
                    if (this.IncludeBlobs && reader.GetDataTypeName(i) == "OID")
                    {
                        int oid = reader.GetInt32(i);
                        if (!largeObjectsOidList.Contains(oid))
                            largeObjectsOidList.Add(oid);
                    }
                }
            }
		}

		/// <summary>
		/// Dump users from database to text file
		/// </summary>
		/// <param name="sw"></param>
		private Dictionary<string, bool> DumpUsers(TextWriter sw)
		{
			// Writes CREATE USER for the roles in pg_shadow, leaving out the user who owns
			// template0, and returns their quoted names. If both queries fail, an empty set is
			// returned and no users or grants are written.
			Dictionary<string, bool> result = new Dictionary<string, bool>();

			using (PgSqlCommand cmd = new PgSqlCommand("", this.Connection))
			{
				bool is8_1;
				PgSqlDataReader rdr = null;

				try
				{
					// The first query also reads valuntil. If it fails, the second query runs
					// without that column, and is8_1 records which query succeeded.
					cmd.CommandText = "SELECT usename, usesysid, passwd, usecreatedb, usesuper, CAST(valuntil AS timestamp)\n" +
						"FROM pg_shadow WHERE usesysid <> (SELECT datdba FROM pg_database WHERE datname = 'template0')";
					rdr = cmd.ExecuteReader();
					is8_1 = true;
				}
				catch
				{
					is8_1 = false;
					try
					{
						cmd.CommandText = "SELECT usename, usesysid, passwd, usecreatedb, usesuper\n" +
							"FROM pg_shadow WHERE usesysid <> (SELECT datdba FROM pg_database WHERE datname = 'template0')";
						rdr = cmd.ExecuteReader();
					}
					catch
					{
						return result;
					}
				}

				if (rdr.HasRows)
					sw.Write("\n");
				while (rdr.Read())
				{
					string usename = rdr.GetString(0);
					if (this.UseDoubleQuotes)
						usename = PgSqlUtils.QuoteName(usename);
					else
						usename = PgSqlUtils.QuoteIfNeed(usename);

					// With IncludeDrop, each user is dropped just before it is recreated.
					if (this.IncludeDrop)
					{
						sw.Write("DROP USER ");
						if (Connection.GetServerProvider().ServerVersion.CompareTo("08.02") >= 0)
							sw.Write("IF EXISTS ");
						sw.Write(usename);
						sw.Write(";\n");
					}

					sw.Write("CREATE USER ");
					sw.Write(usename);

					sw.Write(" WITH SYSID ");
					// The user's system id is written so the recreated user keeps it.
					sw.Write(rdr.GetString(1));

					// The password column is copied into the statement as it is, inside single
					// quotes.
					if (!rdr.IsDBNull(2))
						sw.Write(" PASSWORD '" + rdr.GetString(2) + "'");

					if (rdr.GetBoolean(3))
						sw.Write(" CREATEDB");
					else
						sw.Write(" NOCREATEDB");

					if (rdr.GetBoolean(4))
						sw.Write(" SUPERUSER");
					else
						sw.Write(" NOSUPERUSER");

					// VALID UNTIL is written only when the column was read, is not null and is not
					// DateTime.MinValue; only the date part is kept.
					if (is8_1 && !rdr.IsDBNull(5))
					{
						PgSqlTimeStamp validUntil = rdr.GetPgSqlTimeStamp(5);
						if (validUntil.Value != DateTime.MinValue)
							sw.Write(" VALID UNTIL '" + validUntil.ToString("yyyy-MM-dd AD") + "'");
					}
					sw.Write(";\n");

					// The quoted form is the key, which matches how GetGrants looks up grantees.
					result.Add(usename, true);
				}
				rdr.Close();
			}

			return result;
		}

		private string GetDimensions(int type, int typeMod)
		{
			// Decodes a catalog type modifier into a size suffix. -1 means no modifier and gives
			// an empty string.
			const int NumericTypeOid = 1700;

			if (typeMod != -1)
			{
				int dim;
				if (type == NumericTypeOid)
				{
					// For numeric the value minus 4 holds precision in the high 16 bits and scale
					// in the low 16. For example, 655366 minus 4 is 655362, which is 10 shifted
					// left by 16 plus 2, giving (10,2). For other types 24 gives (20).
					dim = (typeMod - 4) >> 16 & 0xffff;
					int scale = (typeMod - 4) & 0xffff;
					return string.Format("({0},{1})", dim, scale);
				}
				else
				{
					dim = typeMod - 4;
					return string.Format("({0})", dim);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Dump table's privileges from database to a text file
		/// </summary>
		/// <param name="sw"></param>
		private void GetGrants(string acl, string schemaName, string tableName, Dictionary<string, bool> UsersExists, TextWriter sw)
		{
			// Turns a table's ACL array into GRANT statements for grantees found in the dumped
			// user set.
			string user = null;

			if (this.UseDoubleQuotes)
				schemaName = PgSqlUtils.QuoteName(schemaName);
			else
				schemaName = PgSqlUtils.QuoteIfNeed(schemaName);

			// An ACL such as {alice=arw/bob,=r/bob} loses its braces and splits on commas into
			// alice=arw/bob and =r/bob.
			acl = acl.Trim(' ', '{', '}');
			foreach (string str in acl.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] strs = str.Trim('"').Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

				// An entry with an empty grantee, such as =r/bob, splits into one part only and is
				// skipped, so grants to PUBLIC are not written.
				if (strs.Length == 2)
				{
					user = strs[0].Trim('\\', '"');

					if (this.UseDoubleQuotes)
						user = PgSqlUtils.QuoteName(user);
					else
						user = PgSqlUtils.QuoteIfNeed(user);

					if (UsersExists.ContainsKey(user))
					{
						// The grantor after the slash is ignored; only the privilege letters
						// before it are decoded.
						int separatorPos = strs[1].IndexOf('/');
						string privileges;
						string privilegesGrant;

						if (separatorPos != -1)
						{
							GetStringOfPrivileges(strs[1].Substring(0, separatorPos), out privileges, out privilegesGrant);
						}
						else
						{
							GetStringOfPrivileges(strs[1], out privileges, out privilegesGrant);
						}

						if (!string.IsNullOrEmpty(privileges))
						{
							sw.Write(string.Format("GRANT {0} ON TABLE {1}.{2} TO {3};\n", privileges, schemaName, tableName, user));

						}
						if (!string.IsNullOrEmpty(privilegesGrant))
						{
							sw.Write(String.Format("GRANT {0} ON TABLE {1}.{2} TO {3} WITH GRANT OPTION;\n", privilegesGrant, schemaName, tableName, user));
						}
					}
				}
			}

		}

		private static void GetStringOfPrivileges(string priv, out string privilegesStr, out string privilegesGrantStr)
		{
			// Maps privilege letters to keywords, collecting plain grants and grants with GRANT
			// OPTION separately. For example, arw gives "INSERT, SELECT, UPDATE" in privilegesStr,
			// while r*w gives SELECT in privilegesGrantStr and UPDATE in privilegesStr.
			StringBuilder privileges = new StringBuilder();
			StringBuilder privilegesGrant = new StringBuilder();

			string str = null;
			int cindex = 0;
			// Only these two exact strings become ALL; any other order or subset is listed keyword
			// by keyword.
			if (priv == "arwdDxt")
			{
				privilegesStr = "ALL";
				privilegesGrantStr = string.Empty;
				return;
			}
			else if (priv == "a*r*w*d*D*x*t*")
			{
				privilegesStr = string.Empty;
				privilegesGrantStr = "ALL";
				return;
			}
			while (cindex < priv.Length)
			{
				switch (priv[cindex])
				{
					case 'r':
						str = "SELECT";
						break;
					case 'w':
						str = "UPDATE";
						break;
					case 'a':
						str = "INSERT";
						break;
					case 'd':
						str = "DELETE";
						break;
					case 'D':
						str = "TRUNCATE";
						break;
					case 'x':
						str = "REFERENCES";
						break;
					case 't':
						str = "TRIGGER";
						break;
					case 'X':
						str = "EXECUTE";
						break;
					case 'U':
						str = "USAGE";
						break;
					case 'C':
						str = "CREATE";
						break;
					case 'c':
						str = "CONNECT";
						break;
					case 'T':
						str = "TEMPORARY";
						break;
					default:
						// Unknown letters produce no keyword and are skipped.
						str = null;
						break;
				}

				cindex++;

				if (str != null)
				{
					// A * after a letter marks grant option and is consumed with it.
					if (cindex < priv.Length && priv[cindex] == '*') // if 'with grant option' is present
					{
						if (privilegesGrant.Length > 0)
							privilegesGrant.Append(", " + str);
						else
							privilegesGrant.Append(str);
						cindex++;
					}
					else
					{
						if (privileges.Length > 0)
							privileges.Append(", " + str);
						else
							privileges.Append(str);
					}
				}
			}
			privilegesStr = privileges.ToString();
			privilegesGrantStr = privilegesGrant.ToString();
		}

		private void WriteComment(string objName, string objType, string comment, TextWriter sw)
		{
			sw.Write("COMMENT ON ");
			sw.Write(objType);
			sw.Write(" ");
			sw.Write(objName);
			sw.Write(" IS '");
			// EscapeString is applied first and single quotes are doubled after it, so the comment
			// fits inside the quoted literal.
			sw.Write(PgSqlUtils.EscapeString(comment).Replace("'", "''"));
			sw.Write("';\n");
		}

		private void SaveLargeObjects(TextWriter sw)
		{
			// Writes each recorded large object as a transaction that creates it under the same
			// OID and fills it with lowrite calls.
			if (largeObjectsOidList.Count == 0)
				return;

			for (int i = 0; i < largeObjectsOidList.Count; i++)
			{
				// OIDs below 1 are skipped.
				if (largeObjectsOidList[i] >= 1)
				{
					// Each object gets its own data-pump session, which the finally block closes
					// again.
					this.Connection.OpenWithDataPump();
					PgSqlLargeObject bigObj = new PgSqlLargeObject(this.Connection, largeObjectsOidList[i]);
					try
					{
						bigObj.OpenForSeek();

						sw.Write("\nBEGIN;\n\n");

						// With IncludeDrop, any existing object with this OID is unlinked before
						// it is recreated.
						if (this.IncludeDrop)
							sw.Write("SELECT lo_unlink({0});\n", bigObj.ObjectID);

						// The object is recreated under its original OID so the OID values in the
						// dumped rows still refer to it. The later lowrite and lo_close calls use
						// descriptor 0.
						sw.Write("SELECT lo_open(lo_create({0}), {1});\n", bigObj.ObjectID, 131072);
						long lLenAll = bigObj.Length;
						if (lLenAll > 0L)
						{
							bool final = false;
							while (!final)
							{
								byte[] result;
								// Splits the object into BlockSize chunks. For example, 10000
								// bytes with BlockSize 4096 gives writes of 4096, 4096 and 1808
								// bytes; BlockSize 0 gives one 10000-byte write.
								if ((lLenAll > this.BlockSize) && (this.BlockSize != 0))
								{
									result = new byte[this.BlockSize];
									lLenAll -= this.BlockSize;
								}
								else
								{
									result = new byte[lLenAll];
									final = true;
								}
								sw.Write("SELECT lowrite(0, '");
								bigObj.Read(result, 0, result.Length);
								PgSqlUtils.BytesToBinaryString(result, sw);
								sw.Write("');\n");
							}
						}
						sw.Write("SELECT lo_close(0);\n");
						sw.Write("\nCOMMIT;\n");
					}
					catch (PgSqlException ex)
					{
						// Closes the data-pump session at once. A PgSqlException with SQL state
						// 42704 skips this object, and any other is rethrown.
						this.Connection.RunCloseWithDataPump();
						if (ex.SQLState == "42704")
							continue;
						else
							throw;
					}
					finally
					{
						// Runs after success, after the skip and before a rethrow, so every opened
						// session is closed.
						this.Connection.PerformCloseWithDataPump();
					}
				}
			}
		}

		private int GetLengthOfStreamWriter(TextWriter sw)
		{
			// Returns the characters written so far, used to measure how much one row added. A
			// StreamWriter is flushed and measured in bytes of its stream; a non-seekable stream
			// or any other writer gives 0.
			if (sw is StringWriter)
				return ((StringWriter)sw).GetStringBuilder().Length;
			if (sw is StreamWriter)
			{
				StreamWriter writer = (StreamWriter)sw;
				if (!writer.BaseStream.CanSeek)
					return 0;
				writer.Flush();
				return (int)writer.BaseStream.Length;
			}
			return 0;
		}

		#endregion Methods

		/// <summary>
		/// Catalog facts about one table that WriteTableStructure needs besides the columns.
		/// DumpData also uses Name as a working field, clearing and restoring it.
		/// </summary>
		private class TableInfo
		{
			public string Name;
			public string Tablespace;
			public bool HasOids;
			public string Comment;

			public TableInfo(string name, string tablespace, string comment = null, bool hasOids = false)
			{
				this.Name = name;
				this.Tablespace = tablespace;
				this.HasOids = hasOids;
				this.Comment = comment;
			}
		}
	}
}
