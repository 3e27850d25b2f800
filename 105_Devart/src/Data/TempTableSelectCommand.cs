/*
 * Runs a SELECT or UNION through one of two plans. In the first, the query is pushed down as one
 * direct command. In the second, each source table's rows are copied into a temporary table named
 * with a GUID, and the outer query then runs against those copies. The constructor runs Statement,
 * which picks the plan and builds the commands. ExecuteReader first fills the temporary tables
 * through _setCommand and then runs _executeCommand. ReleaseState runs the drop commands. The
 * nested classes load selected rows into insert parameters row by row, build column lists and
 * readers for composite or static queries, and defer the reader for detail queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
	abstract partial class TempTableSelectCommand<TConnection, TParameter> : CommandContextBase<TConnection>
		where TConnection : DataConnection
	{
		/// <summary>
		/// Drop commands for the temporary tables, run when the command is released.
		/// </summary>
		private QueryStatement _schemaCommand;
		/// <summary>
		/// Drop, create and fill sequence for each temporary table, run before every dataset read.
		/// </summary>
		private QueryStatement _setCommand;
		private QueryStatement _executeCommand;
		/// <summary>
		/// True when the reader path must rebuild parameters and wrap the reader, that is, for
		/// statements without source tables and for the temporary-table plan.
		/// </summary>
		private bool _datasetStatement;
		protected abstract SqlSelect TryPushDownSelect(SqlSelect query);
		protected abstract SqlSelect RewriteForTempTable(SqlSelect statement);
		protected abstract QueryStatement CreateDirectCommand(SqlSelect statement);
		/// <summary>
		/// The throwError flag makes Statement throw rather than fall back to the temporary-table
		/// plan or to a direct dataset command.
		/// </summary>
		internal TempTableSelectCommand(TConnection connection, SqlSelect statement, bool throwError, DataContext context = null)
			: base(connection, context)
		{
			if (statement == null)
				throw new ArgumentNullException("statement");
			this.Statement(statement, throwError);
		}
		internal TempTableSelectCommand(TConnection connection, SqlUnion statement, bool throwError, DataContext context = null)
			: base(connection, context)
		{
			if (statement == null)
				throw new ArgumentNullException("statement");
			this.Statement(statement, throwError);
		}
		/// <summary>
		/// The base version returns null, which makes RewriteToSelect split the query per table;
		/// derived classes can return a single rewritten select instead.
		/// </summary>
		protected virtual SqlSelect RewriteSelect(SqlSelect query)
		{
			return null;
		}
		protected virtual bool IsQueryable(TableInfo table)
		{
			return table.Queryable;
		}
		/// <summary>
		/// The temporary tables are dropped only when disposing: the drop sequence runs, and the
		/// using block then disposes it.
		/// </summary>
		protected override void ReleaseState(bool disposing)
		{
			if (disposing)
			{
				if (_setCommand != null)
				{
					_setCommand.Dispose();
					_setCommand = null;
				}
				_executeCommand.Dispose();
				_executeCommand = null;
				if (this._schemaCommand != null)
				{
					using (this._schemaCommand)
						this._schemaCommand.ExecuteNonQuery(null, CommandBehavior2.Default);
					this._schemaCommand = null;
				}
			}
			base.ReleaseState(disposing);
		}
		/// <summary>
		/// For dataset statements the temporary tables are refilled on every call, and the caller's
		/// parameters are copied into a new bag. When local failover is off, DateTime and DateTime2
		/// values of DateTime type are converted to local time. The resulting reader is passed
		/// through WrapReader.
		/// </summary>
		public override ConnectionContext ExecuteReader(IParameterSource context, CommandBehavior2 behavior)
		{
			if (_datasetStatement)
			{
				if (_setCommand != null)
				{
					QueryStatement dq = _setCommand;
					dq.ExecuteNonQuery(null, behavior);
				}
				ParameterBag parameters = null;
				if (context != null)
				{
					parameters = new ParameterBag();
					foreach (IParameterItem parameter in context)
					{
						parameters.AddParameter(parameter.GetName(), parameter.GetDbType(), null);
						if (!this.Context().LocalFailover() && parameter.GetValue() is DateTime)
						{
							if (parameter.GetDbType() == DbType.DateTime || parameter.GetDbType() == DbType.DateTime2)
							{
								parameters.GetParameter(parameter.GetName()).SetValue(((DateTime)parameter.GetValue()).ToLocalTime());
								continue;
							}
						}
						parameters.GetParameter(parameter.GetName()).SetValue(parameter.GetValue());
					}
				}
				return base.WrapReader(this._executeCommand.ExecuteReader(parameters, behavior));
			}
			return this._executeCommand.ExecuteReader(context, behavior);
		}
		private Exception ConstructMismatchException()
		{
			return new UnsupportedOperationError();
		}
		#region private members
		/// <summary>
		/// Chooses the plan. If no tables are found, the statement either throws or runs directly
		/// as a dataset. Each table must be queryable. The statement is then normalized and
		/// simplified, and a SELECT that can be pushed down becomes a direct command. Otherwise,
		/// unless throwError is set, the SELECT or UNION goes to the temporary-table plan, and any
		/// other kind of statement throws.
		/// </summary>
		void Statement(SqlNode statement, bool throwError)
		{
			TableInfo[] tableInfos = TableAnalyzer.GetTableInfo(this.DataSource(), statement);
			if (tableInfos == null || tableInfos.Length == 0)
			{
				if (throwError)
					throw ConstructMismatchException();
				_datasetStatement = true;
				_executeCommand = this.MetadataCache().CreateCommandExecutor(statement, null);
				return;
			}
			// Queryability is checked for every table before any rewriting, so one unqueryable
			// table fails construction with its name in the message.
			for (int i = 0; i < tableInfos.Length; i++)
				if (!IsQueryable(tableInfos[i]))
					throw CreateTableSelectError(tableInfos[i].Name);

			// The type check below uses the statement that results from these two rewrites, not
			// the original.
			statement = SelectNormalizer.Rewrite(this.DataSource(), statement);
			statement = SelectSimplifier.NormalizeSelectStatement(statement);
			if (statement.Type == SqlNodeType.Select)
			{
				SqlSelect selectStatement = TryPushDownSelect((SqlSelect)statement);
				if (selectStatement != null)
				{
					_executeCommand = CreateDirectCommand(selectStatement);
				}
				else
				{
					if (!throwError)
                    {
                        _executeCommand = RewriteToSelect((SqlSelect)statement, tableInfos);
						return;
                    }
					throw ConstructMismatchException();
				}
			}
			else if (statement.Type == SqlNodeType.Union)
			{
				if (!throwError)
                {
					_executeCommand = RewriteToSelect(statement, tableInfos);
					return;
				}
				throw ConstructMismatchException();
			}
			else
			{
				throw ConstructMismatchException();
			}
		}
		/// <summary>
		/// Builds one temporary table per source select. Each gets a command list that drops it,
		/// creates it and fills it with the select's rows, plus a separate drop command kept for
		/// release. The outer statement is then rewritten to read the temporary tables instead of
		/// the originals.
		/// </summary>
		private QueryStatement RewriteToSelect(SqlNode statement, TableInfo[] tables)
		{
			_datasetStatement = true;
			Dictionary<string, TableInfo> map = null;

			List<QueryStatement> executorTable = new List<QueryStatement>();
			List<QueryStatement> dropTable = new List<QueryStatement>();

			List<TableInfo> tablesList = new List<TableInfo>(tables.Length);
			for (int i = 0; i < tables.Length; i++)
			{
				tablesList.Add(tables[i]);
			}

			if (tablesList != null)
			{
				List<SqlSelect> allStatements = new List<SqlSelect>();

				bool addOrderByColumns = true;

				// The single-table shortcut is tried only for a plain SELECT; when it succeeds,
				// the statement is used as is and is not passed through RewriteForTempTable.
				if (tables.Length == 1 && statement.Type == SqlNodeType.Select)
				{
					SqlSelect stmt = RewriteSelect(ColumnRewriter.SetOrderByColumns(this.DataSource(), (SqlSelect)statement, tables[0]));
					if (stmt != null)
					{
						allStatements.Add(stmt);
						addOrderByColumns = false;
					}
				}

				// Otherwise the statement is split into one select per table in tablesList.
				if (addOrderByColumns)
					allStatements = ColumnRewriter.Split(this.DataSource(), statement, tablesList);

				Dictionary<string, string> aliasRenamingMap = new Dictionary<string, string>(tables.Length);
				for (int i = 0; i < allStatements.Count; i++)
				{
					SqlSelect stmt = allStatements[i];
					SqlTable from = (SqlTable)stmt.From;
					string tableName = from.Name;

					// The "N" format gives 32 hex digits without hyphens, so each temporary table
					// gets a name such as Orders_ followed by those digits.
					string nameTable = tableName + "_" + Guid.NewGuid().ToString("N");

					// On an adapter that is not case-sensitive the key is upper-cased, so "orders"
					// and "ORDERS" map to the same temporary table.
					aliasRenamingMap[(((SchemaObjectStore)this.Context().GetAdapter()).IsCaseSensitive() ? from.Name : from.Name.ToUpper())] = nameTable;
					TableInfo tbl = this.DataSource().GetObject(from.Name);

					SqlSelect selectStmt;
					if (addOrderByColumns)
					{
						selectStmt = RewriteForTempTable(stmt);
						if (selectStmt == null)
							throw ConstructMismatchException();
					}
					else
						selectStmt = stmt;
					// The columns are renamed c0, c1 and so on. CreateInsertStatement names its
					// parameters after these aliases, and ReaderSnapshot names its parameters
					// after each reader column's alias or name, so values read from the source
					// select can be matched to the insert by name.
					for (int j = 0; j < selectStmt.Columns.Count; j++)
					{
						var col = selectStmt.Columns[j];
						col.Alias = "c" + j;
					}
					QueryStatement createExecutor = this.MetadataCache().CreateCommandExecutor(this.CreateTempTable(selectStmt, nameTable), null);
					QueryStatement cleanUpExecutor = this.MetadataCache().CreateCommandExecutor(new SqlDropTable(nameTable), null);
					QueryStatement difillExecutor = this.MetadataCache().CreateCommandExecutor(new SqlDropTable(nameTable), null);

					QueryStatement selExecutor = CreateDirectCommand(selectStmt);
					QueryStatement fillExecutor = this.MetadataCache().CreateCommandExecutor(CreateInsertStatement(selectStmt, tbl, nameTable), null);

					QueryStatement executor = new ResultReaderCommand(selExecutor, fillExecutor, this.Context().LocalFailover());
					// The sequence is drop, create, then select-and-insert, so an existing table
					// with the same name is removed before it is recreated.
					executorTable.Add(new SequentialCommand(true, new QueryStatement[] { cleanUpExecutor, createExecutor, executor }));
					dropTable.Add(difillExecutor);
				}


				// The outer statement now refers to the temporary names, and map links each
				// temporary name back to the original table's TableInfo.
				statement = ColumnAliasRewriter.RenameAliases(statement, aliasRenamingMap, this.Context().LocalFailover(), ((SchemaObjectStore)this.Context().GetAdapter()).IsCaseSensitive());
				map = new Dictionary<string, TableInfo>();
				foreach (var entry in aliasRenamingMap)
					map[entry.Value] = this.DataSource().GetObject(entry.Key);
			}
			if (executorTable.Count > 0)
			{
				_setCommand = new SequentialCommand(false, executorTable.ToArray());
			}
			if (dropTable.Count > 0)
				this._schemaCommand = new SequentialCommand(false, dropTable.ToArray());
			return this.MetadataCache().CreateCommandExecutor(statement, map);
		}
		/// <summary>
		/// Each temporary column takes its length, precision and scale from the source table's
		/// column with the same name, and its type from the select column.
		/// </summary>
		private SqlTableDeclaration CreateTempTable(SqlSelect select, string name)
		{
			TableInfo table = this.DataSource().GetObject(((SqlTable)select.From).Name);
			SqlTableDeclaration tempTable = new SqlTableDeclaration(name);
			foreach (SqlColumn col in select.Columns)
			{
				ColumnInfo columnInfo = table.GetColumnInfo(col.Name);
				tempTable.ColumnDeclarations.Add(new SqlColumnDeclaration(col.Name, col.ColumnType, false, false)
				{
					Length = columnInfo.Length,
					Precision = columnInfo.Precision,
					Scale = columnInfo.Scale,
					Unique = false,
				});
			}
			return tempTable;
		}
		/// <summary>
		/// Builds INSERT INTO the temporary table with one parameter per selected column, named by
		/// the column's alias or, if it has none, its name.
		/// </summary>
		private SqlInsert CreateInsertStatement(SqlSelect statement, TableInfo table, string tableName)
		{
			SqlInsert insert = new SqlInsert();
			insert.Table = new SqlTable(tableName);

			for (int i = 0; i < statement.Columns.Count; i++)
			{
				SqlColumn column = statement.Columns[i];
				ColumnInfo columnInfo = table.GetColumnInfo(column.Name);
				string parameterName = column.Alias ?? column.Name;
				insert.AddColumn(new SqlColumn() { Name = column.Name, ColumnType = column.ColumnType });
				insert.AddValue(new SqlParameter(parameterName, DbTypeMapper.GetDbType(columnInfo.DbType)));
			}
			return insert;
		}
		protected static Exception CreateTableSelectError(string tableName)
		{
			return new InvalidOperationException(string.Format("Table '{0}' does not support SELECT statement.", tableName));
		}
		/// <summary>
		/// A dynamic query adds its key fields to the requested columns when they are missing, with
		/// names compared case-insensitively. It reads the base query through a recursive call and
		/// builds one deferred command per detail query over the selected fields. A static query is
		/// read from its own data, and any other query goes to CreateCommandCore.
		/// </summary>
		protected internal ReaderBase CreateCommand(TConnection connection, TableInfo table, ColumnList columns, QueryDescriptor query, IParameterSource parameters)
		{
			if (query is IDynamicQuery)
			{
				IDynamicQuery source = (IDynamicQuery)query;
				ColumnList allColumns = new ColumnList();
				foreach (ColumnInfo2 column in columns)
					allColumns.Add(column);
				foreach (ColumnInfo field in table.Fields.Where(f => source.KeyFields().Any(name => string.Equals(name, f.Name, StringComparison.InvariantCultureIgnoreCase))))
				{
					if (!allColumns.Any(c => string.Equals(field.Name, c.Name, StringComparison.InvariantCultureIgnoreCase)))
						allColumns.Add(new ColumnInfo2(field));
				}
				allColumns.MakeReadOnly();
				ColumnList selectedColumns = new ColumnList();
				foreach (ColumnInfo2 column in allColumns.Where(c => source.SelectedFields().Any(name => string.Equals(name, c.Name, StringComparison.InvariantCultureIgnoreCase))))
					selectedColumns.Add(column);
				selectedColumns.MakeReadOnly();
				return new CompositeReader(table, columns,
					CreateCommand(connection, table, allColumns, source.BaseQuery(), parameters),
					source.KeyFields(),
					source.DetailQueries().Select(q => new DeferredSelectCommand(this, q, table, selectedColumns)).ToArray(),
					parameters, source.Filter(), source.OrderBy(), source.Limit());
			}
			if (query is IStaticQuery)
				return new StaticQueryReader((IStaticQuery)query, columns, parameters);
			return CreateCommandCore(connection, table, columns, query, parameters);
		}
		/// <summary>
		/// Builds the result column list for a select whose main table is the leftmost table of its
		/// FROM.
		/// </summary>
		protected abstract class SelectColumnMapper : ExpressionStatementBase<TConnection, TParameter, SqlSelect>
		{
			public SelectColumnMapper(TConnection connection, SqlSelect statement)
				: base(connection, statement)
			{
			}
			protected override TableInfo CreateTable(SqlSelect statement)
			{
				SqlTable table = GetSourceTable(statement.From);
				return this.DataSource().GetObject(table.Name);
			}
			/// <summary>
			/// Plain columns take their metadata from the main table, or from the column's own
			/// table if that differs. Aggregates become read-only expression columns named by
			/// aggregation type. Other computed columns are left out of the list.
			/// </summary>
			protected override ColumnList CreateStatement(TableInfo table, SqlSelect statement)
			{
				ColumnList columns = new ColumnList();
				for (int i = 0; i < statement.Columns.Count; i++)
				{
					SqlColumn column = statement.Columns[i];
					if (!column.IsExpression)
					{
						ColumnInfo2 info;
						if (column.TableName == table.Name)
							info = DbTypeMapper.CreateColumn(table, column);
						else
							info = DbTypeMapper.CreateColumn(table.Metadata.GetObject(column.TableName), column);
						columns.Add(info);
					}
					else if (column.Expression.Type == SqlNodeType.AggregateFunction)
					{
						ColumnInfo2 info = new ColumnInfo2();
						info.IsExpression = true;
						info.IsReadOnly = true;
						SqlAggregateFunction aggregate = (SqlAggregateFunction)column.Expression;
						info.DbType = GetAggregateDbType(this.DataSource(), aggregate);
						info.Alias = column.Alias;
						info.Name = aggregate.AggregationType.ToString();
						columns.Add(info);
					}
				}
				columns.MakeReadOnly();
				return columns;
			}
			/// <summary>
			/// Example: COUNT gives Int64, while SUM over a Decimal column gives Decimal, because
			/// the type of the argument column is reused. The argument must be a plain column, and
			/// any other aggregation type throws.
			/// </summary>
			protected static DbType GetAggregateDbType(DataContext context, SqlAggregateFunction aggregate)
			{
				switch (aggregate.AggregationType)
				{
					case SqlAggregationType.Count:
						return DbType.Int64;
					case SqlAggregationType.Avg:
					case SqlAggregationType.Min:
					case SqlAggregationType.Max:
					case SqlAggregationType.Sum:
						SqlColumn column = (SqlColumn)aggregate.Argument;
						TableInfo table = context.GetObject(column.TableName);
						ColumnInfo columnInfo = table.GetColumnInfo(column.Name);
						return columnInfo.DbType;
					default:
						throw new InvalidOperationException(string.Format("Unsupported AggregationType '{0}'", aggregate.AggregationType));
				}
			}
			/// <summary>
			/// Follows the left side of nested joins down to the first table, and returns null for
			/// any other kind of source.
			/// </summary>
			protected static SqlTable GetSourceTable(SqlNode node)
			{
				if (node.Type == SqlNodeType.Table)
					return (SqlTable)node;
				if (node.Type == SqlNodeType.Join)
					return GetSourceTable(((SqlJoin)node).Left);
				return null;
			}
		}
		/// <summary>
		/// Holds a detail query and builds its reader through the owner's CreateCommand only when
		/// ExecuteReader is called, using the parameters passed to that call.
		/// </summary>
		private sealed class DeferredSelectCommand : CommandBase
		{
			private TempTableSelectCommand<TConnection, TParameter> _owner;
			private TConnection _connection;
			private QueryDescriptor _query;
			private TableInfo _table;
			private ColumnList _columns;
			internal DeferredSelectCommand(TempTableSelectCommand<TConnection, TParameter> owner, QueryDescriptor query, TableInfo table, ColumnList columns)
			{
				this._owner = owner;
				this._connection = owner.Context();
				this._table = table;
				this._columns = columns;
				this._query = query;
			}
			public override ConnectionContext ExecuteReader(IParameterSource parameters, CommandBehavior2 behavior)
			{
				return this._owner.CreateCommand(this._connection, this._table, this._columns, this._query, parameters);
			}
			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					this._table = null;
					this._query = null;
					this._columns = null;
				}
			}
		}
		/// <summary>
		/// Runs the source select and passes its rows, as parameters, to the insert command's
		/// enumerator. The source reader is disposed as soon as CreateEnumerator returns.
		/// </summary>
		private sealed class ResultReaderCommand : CommandBase
		{
			private QueryStatement _selectCommand;
			private QueryStatement _insertCommand;
			private bool _localFailover;
			internal ResultReaderCommand(QueryStatement selectCommand, QueryStatement insertCommand, bool localFailover)
			{
				this._selectCommand = selectCommand;
				this._insertCommand = insertCommand;
				this._localFailover = localFailover;
			}
			public override ConnectionContext ExecuteReader(IParameterSource parameters, CommandBehavior2 behavior)
			{
				using (ConnectionContext reader = this._selectCommand.ExecuteReader(parameters, behavior))
				{
					// With local failover the reader is passed through a ReaderWrapper; otherwise
					// ReaderSnapshot copies the values and converts DateTime values to local time.
					if (this._localFailover)
						return this._insertCommand.CreateEnumerator(new ReaderWrapper(reader));
					return this._insertCommand.CreateEnumerator(new ReaderSnapshot(reader));
				}
			}
			protected override void Dispose(bool disposing)
			{
				if (disposing && this._selectCommand != null)
				{
					this._selectCommand.Dispose();
					this._insertCommand.Dispose();
					this._selectCommand = null;
					this._insertCommand = null;
				}
			}
		}
		/// <summary>
		/// A parameter bag that holds one parameter per reader column, named by alias or name. Each
		/// Read moves the reader forward and overwrites every parameter's value with that row's
		/// value.
		/// </summary>
		private sealed class ReaderSnapshot : ParameterBag, IParameterCursor, IParameterSource
		{
			private ConnectionContext _reader;
			internal ReaderSnapshot(ConnectionContext reader)
			{
				this._reader = reader;
				foreach (ColumnInfo2 column in reader.GetColumns())
					AddParameter(column.Alias ?? column.Name, column.DbType, null);
			}
			/// <summary>
			/// DBNull becomes null, and the method returns false once the reader has no more rows.
			/// </summary>
			public bool Read()
			{
				if (this._reader.Read())
				{
					for (int i = 0; i < this._reader.FieldCount; i++)
					{
						if (this._reader.IsDBNull(i))
							GetParameter(this._reader.GetName(i)).SetValue(null);
						else
						{
							object value = this._reader.GetValue(i);
							// Only values of DateTime or DateTime2 columns that are DateTime
							// instances are converted; all other values are passed through
							// unchanged.
							if ((this._reader.GetColumns()[i].DbType == DbType.DateTime || this._reader.GetColumns()[i].DbType == DbType.DateTime2) && value is DateTime)
								value = ((DateTime)value).ToLocalTime();
							GetParameter(this._reader.GetName(i)).SetValue(value);
						}
					}
					return true;
				}
				return false;
			}
		}
		#endregion
	}
}
