/*
 * Runs a SELECT or UNION either as one native cursor or by copying each source table into a
 * temporary local table and running the statement locally. Initialize picks the path at
 * construction. On the local path it builds a drop/create/fill sequence for each table (held in
 * populateCommand), a drop for each table (held in cleanupCommand), and a final command over the
 * renamed tables. OpenReader runs the population before each read and adjusts DateTime parameters;
 * Dispose drops the temp tables. CreateReader turns result descriptions into readers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
	/// <summary>
	/// Base class for all query converters that support SELECT statement.
	/// </summary>
	internal abstract class TempTableQueryBase<TConnection, TResult> : QueryContextBase<TConnection>
		where TConnection : IConnection
	{
		/// <summary>
		/// Holds the drop/create/fill sequences for every table; null unless the local path
		/// produced at least one table copy.
		/// </summary>
		private DateTimeConstants populateCommand;
		/// <summary>
		/// The command that yields the rows: a native cursor or a local command over the temp
		/// tables. It is set on every path that returns normally from Initialize.
		/// </summary>
		private DateTimeConstants command;
		/// <summary>
		/// Holds the drop commands for all temp tables, run once from Dispose.
		/// </summary>
		private DateTimeConstants cleanupCommand;
		/// <summary>
		/// True when command runs locally, which makes OpenReader populate the temp tables and
		/// convert parameters first.
		/// </summary>
		private bool usesLocalCommand;

		/// <summary>
		/// Tries to convert the query subtree into a native query.
		/// </summary>
		/// <param name="statement">The statement.</param>
		/// <returns>
		/// The converted statement or <c>null</c>.
		/// </returns>
		protected abstract SqlSelect RewriteSelect(SqlSelect statement);

		/// <summary>
		/// Returns a copy of the select statement without the ORDER BY clause.
		/// </summary>
		/// <param name="statement">The statement.</param>
		/// <returns></returns>
		protected abstract SqlSelect StripToProjection(SqlSelect statement);

		/// <summary>
		/// Builds the command that reads rows for a statement needing no local processing; used for
		/// the native result and for each temp-table fill.
		/// </summary>
		protected abstract DateTimeConstants CreateCursor(SqlSelect statement);

		/// <summary>
		/// Initializes a new instance of the <see cref="TempTableQueryBase{TConnection, TResult}"/> class.
		/// </summary>
		/// <param name="selectStatement">The select statement.</param>
		/// <param name="allowNativeQuery">If <c>true</c> if native query support is requried.</param>
		internal TempTableQueryBase(TConnection connection, SqlSelect selectStatement, bool allowNativeQuery, ConnectionInfo settings = null)
			: base(connection, settings)
		{
			if (selectStatement == null)
				throw new ArgumentNullException("statement");
			this.Initialize(selectStatement, allowNativeQuery);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TempTableQueryBase{TConnection, TResult}"/> class.
		/// </summary>
		/// <param name="unionStatement">The statement.</param>
		/// <param name="allowNativeQuery">If <c>true</c> if native query support is requried.</param>
		internal TempTableQueryBase(TConnection connection, SqlUnion unionStatement, bool allowNativeQuery, ConnectionInfo settings = null)
			: base(connection, settings)
		{
			if (unionStatement == null)
				throw new ArgumentNullException("statement");
			this.Initialize(unionStatement, allowNativeQuery);
		}

		/// <summary>
		/// Hook for a single-table query that can run as one statement after planning. The default
		/// null makes CreateLocalCommand split and strip as usual.
		/// </summary>
		protected virtual SqlSelect TryRewriteSelect(SqlSelect statement)
		{
			return null;
		}

		/// <summary>
		/// Any table failing this check makes Initialize throw the error from
		/// CreateTableMissingError.
		/// </summary>
		protected virtual bool IsQueryable(DeleteCommand table)
		{
			return table.Queryable;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (populateCommand != null)
				{
					populateCommand.Dispose();
					populateCommand = null;
				}
				// command is disposed without a null check; the constructor only completes after
				// Initialize has assigned it.
				command.Dispose();
				command = null;
				if (cleanupCommand != null)
				{
					// Running the drops before disposal removes the temp tables that
					// populateCommand created.
					using (cleanupCommand)
					{
						cleanupCommand.ExecuteNonQuery(null, CommandFlags.Default);
					}
					cleanupCommand = null;
				}
			}
			base.Dispose(disposing);
		}

		public override DataRecordBase OpenReader(IParameterMap parameters, CommandFlags flags)
		{
			if (usesLocalCommand)
			{
				// Population runs on every open, so each reader sees freshly copied data.
				if (populateCommand != null)
					populateCommand.ExecuteNonQuery(null, flags);

				// Parameters are copied into a new buffer so the caller's values are not altered;
				// a null parameter map stays null.
				RowBuffer localParameters = null;
				if (parameters != null)
				{
					localParameters = new RowBuffer();
					foreach (RowItem item in parameters)
					{
						localParameters.AddItem(item.Name, item.DbType, null);
						// When the connection does not use UTC, DateTime and DateTime2 values
						// become local time. This matches the copied rows, which MetadataCatalog
						// also converts to local time.
						if (!this.ExactTargetQueryFactory.UseUtc && item.Value is DateTime &&
							(item.DbType == DbType.DateTime || item.DbType == DbType.DateTime2))
						{
							localParameters.GetItem(item.Name).Value = ((DateTime)item.Value).ToLocalTime();
							continue;
						}
						localParameters.GetItem(item.Name).Value = item.Value;
					}
				}
				// Only local readers go through RegisterReader; the native reader below is
				// returned as is.
				return base.RegisterReader(command.OpenReader(localParameters, flags));
			}
			return command.OpenReader(parameters, flags);
		}

		private Exception CreateUnsupportedError()
		{
			return new UnsupportedStatementException();
		}

		/// <summary>
		/// A statement with no table dependency has nothing to copy, so it runs locally as is,
		/// unless a native query is required, in which case it is rejected.
		/// </summary>
		private void Initialize(SqlNode statement, bool allowNativeQuery)
		{
			DeleteCommand[] tables = TableDependencies.GetTables(this.GetSettings, statement);
			if (tables == null || tables.Length == 0)
			{
				if (allowNativeQuery)
					throw this.CreateUnsupportedError();
				usesLocalCommand = true;
				command = this.GetCommandFactory.CreateCommand(statement, null);
				return;
			}

			foreach (DeleteCommand table in tables)
			{
				// Every table must pass IsQueryable before any rewriting happens; the first
				// failure throws with that table's name.
				if (!this.IsQueryable(table))
					throw CreateTableMissingError(table.Name);
			}

			// Aliases are resolved and the tree simplified first, so RewriteSelect and the planner
			// see the normalised form.
			statement = ColumnAliasRewriter.Rewrite(this.GetSettings, statement);
			statement = NodeSimplifier.Simplify(statement);

			if (statement.Type == SqlNodeType.Select)
			{
				// allowNativeQuery works as a requirement: when true, a select that cannot be
				// rewritten natively throws instead of going through temp tables.
				SqlSelect nativeStatement = RewriteSelect((SqlSelect)statement);
				if (nativeStatement != null)
				{
					command = CreateCursor(nativeStatement);
					return;
				}
				if (!allowNativeQuery)
				{
					command = this.CreateLocalCommand(statement, tables);
					return;
				}
				throw this.CreateUnsupportedError();
			}

			// A union never gets a native form here; it either runs locally or fails.
			if (statement.Type == SqlNodeType.Union)
			{
				if (!allowNativeQuery)
				{
					command = this.CreateLocalCommand(statement, tables);
					return;
				}
				throw this.CreateUnsupportedError();
			}

			throw this.CreateUnsupportedError();
		}

		private DateTimeConstants CreateLocalCommand(SqlNode statement, DeleteCommand[] tables)
		{
			usesLocalCommand = true;
			List<DateTimeConstants> populateCommands = new List<DateTimeConstants>();
			List<DateTimeConstants> dropCommands = new List<DateTimeConstants>();
			List<DeleteCommand> tableList = new List<DeleteCommand>(tables);

			List<SqlSelect> selects = new List<SqlSelect>();
			bool split = true;
			// A single-table SELECT is planned for that table and offered to TryRewriteSelect. A
			// non-null answer is used unchanged as the only fill query, and StripToProjection is
			// skipped.
			if (tables.Length == 1 && statement.Type == SqlNodeType.Select)
			{
				SqlSelect single = this.TryRewriteSelect(TempTablePlanner.Split(this.GetSettings, (SqlSelect)statement, tables[0]));
				if (single != null)
				{
					selects.Add(single);
					split = false;
				}
			}
			if (split)
				selects = TempTablePlanner.Split(this.GetSettings, statement, tableList);

			Dictionary<string, string> tableNames = new Dictionary<string, string>(tables.Length);
			foreach (SqlSelect select in selects)
			{
				SqlTable sourceTable = (SqlTable)select.From;
				// The temp name is the source name, an underscore and the GUID as 32 hex digits,
				// e.g. Orders_ followed by 32 hex digits.
				string tempName = sourceTable.Name + "_" + Guid.NewGuid().ToString("N");
				bool caseSensitive = ((IdentifierPolicy)this.ExactTargetQueryFactory.Info).CaseSensitive;
				// Keys are upper-cased on case-insensitive connections, and TableRenamer receives
				// the same flag when matching names.
				tableNames[caseSensitive ? sourceTable.Name : sourceTable.Name.ToUpper()] = tempName;
				DeleteCommand sourceMetadata = this.GetSettings.GetTable(sourceTable.Name);

				SqlSelect projection = select;
				if (split)
				{
					projection = StripToProjection(select);
					if (projection == null)
						throw this.CreateUnsupportedError();
				}

				// Columns are renamed by position, so three columns become c0, c1 and c2;
				// CreateInsert names its parameters after these aliases.
				for (int i = 0; i < projection.Columns.Count; i++)
					projection.Columns[i].Alias = "c" + i;

				DateTimeConstants createTable = this.GetCommandFactory.CreateCommand(this.CreateTableDeclaration(projection, tempName), null);
				DateTimeConstants dropBefore = this.GetCommandFactory.CreateCommand(new SqlDropTable(tempName), null);
				DateTimeConstants dropAfter = this.GetCommandFactory.CreateCommand(new SqlDropTable(tempName), null);
				DateTimeConstants selectCommand = CreateCursor(projection);
				DateTimeConstants insertCommand = this.GetCommandFactory.CreateCommand(this.CreateInsert(projection, sourceMetadata, tempName), null);
				// The fill command streams the projection's cursor into the insert, converting
				// DateTime values according to UseUtc.
				DateTimeConstants fill = new CombinedCommand(selectCommand, insertCommand, this.ExactTargetQueryFactory.UseUtc);

				// For each table the order is drop, create, fill. Dropping first lets the sequence
				// rerun on every OpenReader after an earlier fill has created the table.
				populateCommands.Add(new CommandSequence(true, new DateTimeConstants[] { dropBefore, createTable, fill }));
				dropCommands.Add(dropAfter);
			}

			// The outer statement is rewritten to read the temp tables. tempTables maps each temp
			// name back to its source table's metadata for the local command.
			statement = TableRenamer.Rename(statement, tableNames, this.ExactTargetQueryFactory.UseUtc,
				((IdentifierPolicy)this.ExactTargetQueryFactory.Info).CaseSensitive);
			Dictionary<string, DeleteCommand> tempTables = new Dictionary<string, DeleteCommand>();
			foreach (KeyValuePair<string, string> pair in tableNames)
				tempTables[pair.Value] = this.GetSettings.GetTable(pair.Key);

			if (populateCommands.Count > 0)
				populateCommand = new CommandSequence(false, populateCommands.ToArray());
			if (dropCommands.Count > 0)
				cleanupCommand = new CommandSequence(false, dropCommands.ToArray());

			return this.GetCommandFactory.CreateCommand(statement, tempTables);
		}

		/// <summary>
		/// Each projected column is looked up by name on the FROM table, and its Length, Precision
		/// and Scale are copied; Unique is always false.
		/// </summary>
		private SqlTableDeclaration CreateTableDeclaration(SqlSelect statement, string tableName)
		{
			DeleteCommand table = this.GetSettings.GetTable(((SqlTable)statement.From).Name);
			SqlTableDeclaration declaration = new SqlTableDeclaration(tableName);
			foreach (SqlColumn column in statement.Columns)
			{
				ColumnMetadata field = table.GetField(column.Name);
				SqlColumnDeclaration columnDeclaration = new SqlColumnDeclaration(column.Name, column.ColumnType, false, false);
				columnDeclaration.Length = field.Length;
				columnDeclaration.Precision = field.Precision;
				columnDeclaration.Scale = field.Scale;
				columnDeclaration.Unique = false;
				declaration.ColumnDeclarations.Add(columnDeclaration);
			}
			return declaration;
		}

		private SqlInsert CreateInsert(SqlSelect statement, DeleteCommand table, string tableName)
		{
			SqlInsert insert = new SqlInsert();
			insert.Table = new SqlTable(tableName);
			foreach (SqlColumn column in statement.Columns)
			{
				ColumnMetadata field = table.GetField(column.Name);
				SqlColumn target = new SqlColumn();
				target.Name = column.Name;
				target.ColumnType = column.ColumnType;
				insert.AddColumn(target);
				// The parameter name is the alias (c0, c1 and so on after CreateLocalCommand) or
				// else the column name, typed from the source field's DbType through ColumnMapper.
				insert.AddValue(new SqlParameter(column.Alias ?? column.Name, ColumnMapper.ToParameterType(field.DbType)));
			}
			return insert;
		}

		protected static Exception CreateTableMissingError(string tableName)
		{
			return new InvalidOperationException(string.Format("Table '{0}' does not support SELECT statement.", tableName));
		}

		/// <summary>
		/// Handles three cases: a ReplaceableSource becomes a TableMappedCommand with deferred
		/// dependents, an ExportFormat becomes an ExactTargetClient, and anything else goes to
		/// CreateResult.
		/// </summary>
		protected internal RecordReaderBase CreateReader(TConnection connection, DeleteCommand table, ColumnCollection columns, ResultBase result, IParameterMap parameters)
		{
			ReplaceableSource source = result as ReplaceableSource;
			if (source != null)
			{
				// The main reader gets the requested columns plus any key column missing from
				// them, compared case-insensitively; e.g. columns [Name] with KeyColumns [ID] give
				// [Name, ID].
				ColumnCollection allColumns = new ColumnCollection();
				foreach (ColumnInfo column in columns)
					allColumns.Add(column);

				IEnumerable<ColumnMetadata> keyFields = table.Fields.Where(field =>
					source.KeyColumns.Any(name => string.Equals(name, field.Name, StringComparison.InvariantCultureIgnoreCase)));
				foreach (ColumnMetadata field in keyFields)
				{
					if (!allColumns.Any(column => string.Equals(field.Name, column.Name, StringComparison.InvariantCultureIgnoreCase)))
						allColumns.Add(new ColumnInfo(field));
				}
				allColumns.MakeReadOnly();

				// Dependents receive only those collected columns that are listed in
				// OutputColumns.
				ColumnCollection outputColumns = new ColumnCollection();
				foreach (ColumnInfo column in allColumns.Where(c =>
					source.OutputColumns.Any(name => string.Equals(name, c.Name, StringComparison.InvariantCultureIgnoreCase))))
					outputColumns.Add(column);
				outputColumns.MakeReadOnly();

				// Dependents are not opened here. Each DeferredReader calls back into CreateReader
				// when it is opened, using the parameters passed at that point.
				DeferredReader[] dependents = source.Dependents
					.Select(dependent => new DeferredReader(this, dependent, table, outputColumns))
					.ToArray();

				// The main result is resolved recursively, so it can itself be any of the three
				// cases.
				return new TableMappedCommand(table, columns,
					this.CreateReader(connection, table, allColumns, source.Main, parameters),
					source.KeyColumns, dependents, parameters,
					source.TargetName, source.Mode, source.Options);
			}

			if (result is ExportFormat)
				return new ExactTargetClient((ExportFormat)result, columns, parameters);

			return CreateResult(connection, table, columns, result, parameters);
		}

		/// <summary>
		/// Default for subclasses that produce no other kind of result; it always throws
		/// NotSupportedException.
		/// </summary>
		protected virtual RecordReaderBase CreateResult(TConnection connection, DeleteCommand table, ColumnCollection columns, ResultBase result, IParameterMap parameters)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Shared column mapping for statement commands: the input is the first table in FROM, and
		/// the output columns come from the select list.
		/// </summary>
		protected abstract class ColumnMapperBase : SqlNodeCommand<TConnection, TResult, SqlSelect>
		{
			public ColumnMapperBase(TConnection connection, SqlSelect statement)
				: base(connection, statement)
			{
			}

			protected override DeleteCommand CreateInput(SqlSelect statement)
			{
				// FindTable follows the left side of joins, so the leftmost table becomes the
				// input.
				SqlTable table = FindTable(statement.From);
				return this.GetSettings.GetTable(table.Name);
			}

			protected override ColumnCollection CreateParameters(DeleteCommand table, SqlSelect statement)
			{
				ColumnCollection columns = new ColumnCollection();
				foreach (SqlColumn column in statement.Columns)
				{
					// A plain column comes from the input table, or from another table's metadata
					// when it is qualified with that table's name.
					if (!column.IsExpression)
					{
						DeleteCommand owner = column.TableName == table.Name
							? table
							: table.Metadata.GetTable(column.TableName);
						columns.Add(ColumnMapper.CreateColumn(owner, column));
					}
					else if (column.Expression.Type == SqlNodeType.AggregateFunction)
					{
						// An aggregate becomes a read-only expression column named after its
						// aggregation type; e.g. SUM(Amount) AS Total gives Name Sum and Alias
						// Total. Other expressions are not mapped at all.
						SqlAggregateFunction function = (SqlAggregateFunction)column.Expression;
						ColumnInfo info = new ColumnInfo();
						info.IsExpression = true;
						info.IsReadOnly = true;
						info.DbType = GetAggregateDbType(this.GetSettings, function);
						info.Alias = column.Alias;
						info.Name = function.AggregationType.ToString();
						columns.Add(info);
					}
				}
				columns.MakeReadOnly();
				return columns;
			}

			protected static DbType GetAggregateDbType(ConnectionInfo metadata, SqlAggregateFunction function)
			{
				// COUNT is always Int64. AVG, MIN, MAX and SUM take the DbType of their argument
				// column, which must be a SqlColumn for the cast to succeed, so AVG over an Int32
				// column reports Int32.
				switch (function.AggregationType)
				{
					case SqlAggregationType.Count:
						return DbType.Int64;
					case SqlAggregationType.Avg:
					case SqlAggregationType.Min:
					case SqlAggregationType.Max:
					case SqlAggregationType.Sum:
						SqlColumn argument = (SqlColumn)function.Argument;
						return metadata.GetTable(argument.TableName).GetField(argument.Name).DbType;
					default:
						throw new InvalidOperationException(string.Format("Unsupported AggregationType '{0}'", function.AggregationType));
				}
			}

			protected static SqlTable FindTable(SqlNode node)
			{
				if (node.Type == SqlNodeType.Table)
					return (SqlTable)node;
				if (node.Type == SqlNodeType.Join)
					return FindTable(((SqlJoin)node).Left);
				// Any other node type yields null.
				return null;
			}
		}

		/// <summary>
		/// Holds everything a dependent reader needs until it is opened.
		/// </summary>
		private sealed class DeferredReader : SoapResult
		{
			private TempTableQueryBase<TConnection, TResult> owner;
			private TConnection connection;
			private ResultBase result;
			private DeleteCommand table;
			private ColumnCollection columns;

			internal DeferredReader(TempTableQueryBase<TConnection, TResult> owner, ResultBase result, DeleteCommand table, ColumnCollection columns)
			{
				this.owner = owner;
				this.connection = owner.ExactTargetQueryFactory;
				this.table = table;
				this.columns = columns;
				this.result = result;
			}

			public override DataRecordBase OpenReader(IParameterMap parameters, CommandFlags flags)
			{
				return owner.CreateReader(connection, table, columns, result, parameters);
			}

			/// <summary>
			/// Clears table, result and columns only; the owner and connection references are kept.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					table = null;
					result = null;
					columns = null;
				}
			}
		}

		/// <summary>
		/// Fill step for one temp table: reads the source cursor and feeds it to the insert through
		/// a row adapter chosen by useUtc.
		/// </summary>
		private sealed class CombinedCommand : SoapResult
		{
			private DateTimeConstants source;
			private DateTimeConstants target;
			private bool useUtc;

			internal CombinedCommand(DateTimeConstants source, DateTimeConstants target, bool useUtc)
			{
				this.source = source;
				this.target = target;
				this.useUtc = useUtc;
			}

			public override DataRecordBase OpenReader(IParameterMap parameters, CommandFlags flags)
			{
				// The source reader is disposed as soon as WrapReader returns, so the target has
				// to consume the rows within that call.
				using (DataRecordBase reader = source.OpenReader(parameters, flags))
				{
					if (useUtc)
						return target.WrapReader(new ReaderWrapper(reader));
					// When UTC is not used, MetadataCatalog converts DateTime values to local time
					// as the rows are copied.
					return target.WrapReader(new MetadataCatalog(reader));
				}
			}

			protected override void Dispose(bool disposing)
			{
				// Guarded by source, so a second Dispose does nothing; source and target are
				// always set and cleared together.
				if (disposing && source != null)
				{
					source.Dispose();
					target.Dispose();
					source = null;
					target = null;
				}
			}
		}

		/// <summary>
		/// A RowBuffer with one item per reader field, keyed by alias or name, and refilled by each
		/// ReadRow.
		/// </summary>
		private sealed class MetadataCatalog : RowBuffer, IRowReader
		{
			private DataRecordBase reader;

			internal MetadataCatalog(DataRecordBase reader)
			{
				this.reader = reader;
				foreach (ColumnInfo column in reader.GetFields())
					this.AddItem(column.Alias ?? column.Name, column.DbType, null);
			}

			public bool ReadRow()
			{
				// Returns false once the reader is exhausted, leaving the last row's values in
				// place.
				if (!reader.ReadNext())
					return false;

				for (int i = 0; i < reader.FieldCount; i++)
				{
					// Items are looked up by GetName(i), which has to match the alias-or-name key
					// used in the constructor.
					string name = reader.GetName(i);
					if (reader.IsDBNull(i))
					{
						// DBNull becomes null in the buffer.
						this.GetItem(name).Value = null;
						continue;
					}
					object value = reader.GetValue(i);
					DbType dbType = reader.GetFields()[i].DbType;
					// Parsed as a DateTime type, or a DateTime2 type holding a DateTime value;
					// only these values are converted with ToLocalTime.
					if (dbType == DbType.DateTime || dbType == DbType.DateTime2 && value is DateTime)
						value = ((DateTime)value).ToLocalTime();
					this.GetItem(name).Value = value;
				}
				return true;
			}
		}
	}
} // Namespace Devart.Data
