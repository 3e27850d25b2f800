/*
 * Builds a command for a SELECT or UNION. The statement either runs directly or, when the provider
 * cannot run it as written, over temporary copies of each table it reads. Initialize checks the
 * tables and rewrites the statement. It then either builds a direct select or calls
 * CreateSelectComplexStatement, which prepares batches that drop, create and fill one uniquely
 * named temp table per source table, and renames the statement to read those tables. Read runs the
 * fill batch before the select, and ReleaseResources runs the drop batch. CreateReader turns an
 * expression tree into nested readers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
	abstract partial class TempTableReaderBase<T, P> : ProviderCommandBase<T>
		where T : IDataCommand
	{
		/// <summary>
		/// Drop, create and fill batch for all temp tables; stays null when the select runs
		/// directly.
		/// </summary>
		private IDataReaderCore _insertStatement;
		private IDataReaderCore _selectStatement;
		/// <summary>
		/// Batch of DROP TABLE commands run once, on release.
		/// </summary>
		private IDataReaderCore _cleanupStatement;
		/// <summary>
		/// True when the select was loaded through the context: either the no-table fallback or the
		/// temp-table path. Read then runs the fill batch first and copies parameters.
		/// </summary>
		private bool _finalized;

		protected abstract SqlSelect RewriteSelect(SqlSelect statement);
		protected abstract SqlSelect RewriteTempSelect(SqlSelect statement);
		protected abstract IDataReaderCore BuildSelectCommand(SqlSelect statement);

		internal TempTableReaderBase(T provider, SqlSelect statement, bool throwIfNotSupported, IColumnCollection metadata = null)
			: base(provider, metadata)
		{
			if (statement == null) throw new ArgumentNullException("statement");
			Initialize(statement, throwIfNotSupported);
		}
		internal TempTableReaderBase(T provider, SqlUnion statement, bool throwIfNotSupported, IColumnCollection metadata = null)
			: base(provider, metadata)
		{
			if (statement == null) throw new ArgumentNullException("statement");
			Initialize(statement, throwIfNotSupported);
		}

		/// <summary>
		/// A null result means no single-request plan exists, so each table goes through
		/// RewriteTempSelect.
		/// </summary>
		protected virtual SqlSelect TransformSelect(SqlSelect statement)
		{
			return null;
		}
		protected virtual bool CanQueryTable(ISchemaProvider table)
		{
			return table.Queryable;
		}

		protected override void ReleaseResources(bool disposing)
		{
			if (disposing)
			{
				if (_insertStatement != null)
				{
					_insertStatement.Dispose();
					_insertStatement = null;
				}
				_selectStatement.Dispose();
				_selectStatement = null;
				if (_cleanupStatement != null)
				{
					// Skip executes the drops before the batch is disposed, so temp tables are
					// removed on release.
					using (_cleanupStatement)
					{
						_cleanupStatement.Skip(null, FetchMode.Buffered);
					}
					_cleanupStatement = null;
				}
			}
			base.ReleaseResources(disposing);
		}

		public override IDataRecordReader Read(IParameterCollection parameters, FetchMode fetchMode)
		{
			if (_finalized)
			{
				// Fills the temp tables first, so the select reads current rows.
				if (_insertStatement != null)
					_insertStatement.Skip(null, fetchMode);
				// Parameters are copied into a fresh collection. On an unprepared connection,
				// DateTime values typed DateTime or DateTime2 become local time, and all other
				// values are copied unchanged. Without input parameters, null is passed on.
				ParameterCollection newParams = null;
				if (parameters != null)
				{
					newParams = new ParameterCollection();
					foreach (IParameter p in parameters)
					{
						newParams.Add(p.Name, p.DbType, null);
						if (!GetConnection().IsPrepared && (p.Value is DateTime))
						{
							if ((p.DbType == DbType.DateTime) || (p.DbType == DbType.DateTime2))
								newParams[p.Name].Value = ((DateTime)p.Value).ToLocalTime();
							else
								newParams[p.Name].Value = p.Value;
						}
						else
							newParams[p.Name].Value = p.Value;
					}
				}
				return base.Await(_selectStatement.Read(newParams, fetchMode));
			}
			return _selectStatement.Read(parameters, fetchMode);
		}

		private Exception GetNotSupportedException()
		{
			return new ServiceSelectException();
		}

		private void Initialize(SqlNode statement, bool throwIfNotSupported)
		{
			var queryTables = TableResolver.ResolveTables(GetMetadataSource(), statement);

			// With no resolvable tables, the statement is loaded unchanged unless the caller asked
			// for an exception.
			if (queryTables == null || queryTables.Length == 0)
			{
				if (throwIfNotSupported)
					throw GetNotSupportedException();
				else
				{
					_finalized = true;
					_selectStatement = GetContext().Load(statement, null);
					return;
				}
			}

			// Every table must be queryable before any rewriting; the first one that fails names
			// the exception.
			for (int i = 0; i < queryTables.Length; i++)
			{
				if (!CanQueryTable(queryTables[i]))
					throw CreateTableNotSupportedException(queryTables[i].Name);
			}

			statement = AliasRewriter.RewriteStatement(GetMetadataSource(), statement);
			statement = SqlStatementRewriter.RewriteStatement(statement);
			if (statement.Type == SqlNodeType.Select)
			{
				// A null from RewriteSelect means the select cannot run as is, so it falls back to
				// temp tables unless throwIfNotSupported is set.
				SqlSelect selectStatement = RewriteSelect((SqlSelect)statement);
				if (selectStatement != null)
				{
					_selectStatement = BuildSelectCommand(selectStatement);
					return;
				}
				else
				{
					if (!throwIfNotSupported)
						_selectStatement = CreateSelectComplexStatement(statement, queryTables);
					else
						throw GetNotSupportedException();
				}
			}
			else if (statement.Type == SqlNodeType.Union)
			{
				// A UNION never gets a direct command; it always uses temp tables or throws.
				if (!throwIfNotSupported)
					_selectStatement = CreateSelectComplexStatement(statement, queryTables);
				else
					throw GetNotSupportedException();
			}
			else
				throw GetNotSupportedException();
		}
		private IDataReaderCore CreateSelectComplexStatement(SqlNode statement, ISchemaProvider[] queryTables)
		{
			_finalized = true;

			Dictionary<string, ISchemaProvider> sqlTables = null;
			List<IDataReaderCore> insertStatements = new List<IDataReaderCore>();
			List<IDataReaderCore> cleanupStatements = new List<IDataReaderCore>();
			List<ISchemaProvider> selectTables = new List<ISchemaProvider>(queryTables.Length);

			for (int i = 0; i < queryTables.Length; i++)
			{
				selectTables.Add(queryTables[i]);
			}
			{
				List<SqlSelect> selectCommands = new List<SqlSelect>();
				// A single-table SELECT whose TransformSelect succeeds uses that one command as
				// built. Otherwise CollectSelects yields one select per table, each passed through
				// RewriteTempSelect.
				bool bMake2Requests = true;
				if ((queryTables.Length == 1) && (statement.Type == SqlNodeType.Select))
				{
					var command = TransformSelect(SelectBuilder.BuildSelectColumns(GetMetadataSource(), (SqlSelect)statement, queryTables[0]));
					if (command != null)
					{
						selectCommands.Add(command);
						bMake2Requests = false;
					}
				}

				if (bMake2Requests)
					selectCommands = SelectBuilder.CollectSelects(GetMetadataSource(), statement, selectTables);

                Dictionary<string, string> replaceMap = new Dictionary<string, string>(queryTables.Length);
				for (int j = 0; j < selectCommands.Count; j++)
				{
					SqlSelect selectStatement = selectCommands[j];
					SqlTable table = (SqlTable)selectStatement.From;
					string tableName = table.Name;
					// A table named Orders gets a temp name of Orders_ followed by the 32 hex
					// digits of a new Guid.
					string tempTableName = tableName + "_" + Guid.NewGuid().ToString("N");
					// The key is the table name as written on case-sensitive connections,
					// otherwise uppercased, for example ORDERS. This matches the casing flag
					// passed to Rename below.
					replaceMap[((SchemaObjectCache)GetConnection().Parameters).IsCaseSensitive() ? table.Name : table.Name.ToUpper()] = tempTableName;

					ISchemaProvider sourceTable = GetMetadataSource().GetColumn(table.Name);

					if (bMake2Requests)
					{ // make 2 requests

						selectStatement = RewriteTempSelect(selectStatement);
						if (selectStatement == null)
							throw GetNotSupportedException();
					}
					// Aliases c0, c1, ... become the parameter names in CreateInsertStatement. The
					// row set built from the select reader uses alias before name too, so each
					// value reaches its insert parameter by that alias.
					for (int k = 0; k < selectStatement.Columns.Count; k++)
					{
						SqlColumn column = (SqlColumn)selectStatement.Columns[k];
						column.Alias = "c" + k;
					}

					IDataReaderCore createTableStatement = GetContext().Load(CreateTempTable(selectStatement, tempTableName), null);
					// Two separate drop commands: one clears any existing table ahead of CREATE
					// inside this table's batch, the other is kept for cleanup.
					IDataReaderCore dropTableStatement = GetContext().Load(new SqlDropTable(tempTableName), null);
					IDataReaderCore dropTableStatement2 = GetContext().Load(new SqlDropTable(tempTableName), null);
					IDataReaderCore selectStmt = BuildSelectCommand(selectStatement);

					IDataReaderCore insertStmt = GetContext().Load(CreateInsertStatement(selectStatement, sourceTable, tempTableName), null);
					// Per-table order: drop, create, then a chained read of the source select
					// feeding the insert.
					insertStatements.Add(new OperationBatch(true, new IDataReaderCore[] { dropTableStatement, createTableStatement, new ChainedReader(selectStmt, insertStmt, GetConnection().IsPrepared) }));
					cleanupStatements.Add(dropTableStatement2);
				}

				// The rewritten statement reads the temp tables; sqlTables gives each temp name
				// the source table's schema for loading.
				statement = SqlTableRenamer.Rename(statement, replaceMap, GetConnection().IsPrepared, ((SchemaObjectCache)GetConnection().Parameters).IsCaseSensitive());
				sqlTables = new Dictionary<string, ISchemaProvider>();
				foreach (KeyValuePair<string, string> kvp in replaceMap)
					sqlTables[kvp.Value] = GetMetadataSource().GetColumn(kvp.Key);
			}

			// With no collected selects, neither batch is created and the renamed statement is
			// loaded alone.
			if (insertStatements.Count > 0)
				_insertStatement = new OperationBatch(false, insertStatements.ToArray());
			if (cleanupStatements.Count > 0)
				_cleanupStatement = new OperationBatch(false, cleanupStatements.ToArray());
			return GetContext().Load(statement, sqlTables);
		}

		/// <summary>
		/// Column names and types come from the select. Length, precision and scale come from the
		/// source table's metadata, and no column is unique.
		/// </summary>
		private SqlTableDeclaration CreateTempTable(SqlSelect statement, string tableName)
		{
			ISchemaProvider table = GetMetadataSource().GetColumn(((SqlTable)statement.From).Name);

			SqlTableDeclaration tempTable = new SqlTableDeclaration(tableName);
			foreach (SqlColumn column in statement.Columns)
			{
				ColumnMetadata field = table.GetTable(column.Name);
				tempTable.ColumnDeclarations.Add(new SqlColumnDeclaration(column.Name, column.ColumnType, false, false) { Length = field.Length, Precision = field.Precision, Scale = field.Scale, Unique = false });
			}
			return tempTable;
		}

		/// <summary>
		/// One column and one parameter per select column, the parameter named by alias or name and
		/// typed from the source column's DbType.
		/// </summary>
		private SqlInsert CreateInsertStatement(SqlSelect statement, ISchemaProvider table, string tableName)
		{
			SqlInsert insertStatement = new SqlInsert();
			insertStatement.Table = new SqlTable(tableName);
			for (int i = 0; i < statement.Columns.Count; i++)
			{
				var selectColumn = statement.Columns[i];
				var tableColumn = table.GetTable(selectColumn.Name);
				insertStatement.AddColumn(new SqlColumn { Name = selectColumn.Name, ColumnType = selectColumn.ColumnType });
				var paramName = selectColumn.Alias ?? selectColumn.Name;
				insertStatement.AddValue(new SqlParameter(paramName, TypeMapper.ToSqlDataType(tableColumn.DbType)));
			}
			return insertStatement;
		}

		#region Errors

		protected static Exception CreateTableNotSupportedException(string tableName)
		{
			return new InvalidOperationException(string.Format("Table '{0}' does not support SELECT statement.", tableName));
		}

		#endregion

		#region ExecutorCreation

		/// <summary>
		/// A CompositeExpression reads its head with the requested fields plus any plan columns
		/// they lack. Each operand is wrapped in a DeferredReader that calls back into this method
		/// when read. A RowBuffer is served directly, and anything else goes to the default reader.
		/// </summary>
		protected internal RecordReaderBase CreateReader(T provider, ISchemaProvider table, ColumnInfoCollection fields, ExpressionBase expression, IParameterCollection parameters)
		{
			if (expression is CompositeExpression)
			{
				var plan = (CompositeExpression)expression;
				var readFields = new ColumnInfoCollection();
				foreach (ColumnInfo column in fields)
					readFields.Add(column);
				// Plan columns are added only if absent, ignoring case: fields {Id} with plan
				// columns {id, Name} give {Id, Name}.
				foreach (var field in table.Fields.Where(f => plan.ColumnNames.Any(v => string.Equals(v, f.Name, StringComparison.InvariantCultureIgnoreCase))))
				{
					if (!readFields.Any((c) => string.Equals(field.Name, c.Name, StringComparison.InvariantCultureIgnoreCase)))
						readFields.Add(new ColumnInfo(field));
				}
				readFields.Seal();

				var selectedFields = new ColumnInfoCollection();
				// Operands receive only the read columns named in plan.Aliases.
				foreach (var column in readFields.Where(c => plan.Aliases.Any(v => string.Equals(v, c.Name, StringComparison.InvariantCultureIgnoreCase))))
					selectedFields.Add(column);
				selectedFields.Seal();

				return new ParameterizedDataReader(
					table,
					fields,
					this.CreateReader(provider, table, readFields, plan.Head, parameters),
					plan.ColumnNames,
					plan.Operands.Select(operand => new DeferredReader(this, operand, table, selectedFields)).ToArray(),
					parameters,
					plan.IsOuter,
					plan.IsNegated,
					plan.IsStrict);
			}
			if (expression is RowBuffer)
				return new RowBufferReader((RowBuffer)expression, fields, parameters);
			return this.CreateDefaultReader(provider, table, fields, expression, parameters);
		}
		#endregion

		protected abstract class SelectSourceBase : StatementExecutorBase<T, P, SqlSelect>
		{
			public SelectSourceBase(T provider, SqlSelect statement)
				: base(provider, statement)
			{
			}

			protected override ISchemaProvider ResolveTable(SqlSelect statement)
			{
				SqlTable table = FindSourceTable(statement.From);
				return GetMetadataSource().GetColumn(table.Name);
			}

			/// <summary>
			/// Plain columns are typed from their table, which is this table or another found by
			/// name in its metadata. Aggregates become read-only expression columns named after the
			/// aggregation type. Other expressions are left out, so the result can hold fewer
			/// columns than the select list.
			/// </summary>
			protected override ColumnInfoCollection BuildReturning(ISchemaProvider table, SqlSelect statement)
			{
				ColumnInfoCollection result = new ColumnInfoCollection();
				for (int i = 0; i < statement.Columns.Count; i++)
				{
					SqlColumn column = statement.Columns[i];
					if (!column.IsExpression)
					{
						ColumnInfo info;
						if (column.TableName == table.Name)
							info = TypeMapper.BuildResultColumn(table, column);
						else
							info = TypeMapper.BuildResultColumn(table.Metadata.GetColumn(column.TableName), column);
						result.Add(info);
					}
					else if (column.Expression.Type == SqlNodeType.AggregateFunction)
					{
						ColumnInfo info = new ColumnInfo();
						info.IsExpression = true;
						info.IsReadOnly = true;
						SqlAggregateFunction aggregate = (SqlAggregateFunction)column.Expression;
						info.DbType = GetAggregateDbType(GetMetadataSource(), aggregate);
						info.Alias = column.Alias;
						info.Name = aggregate.AggregationType.ToString();
						result.Add(info);
					}
				}
				result.Seal();
				return result;
			}

			/// <summary>
			/// COUNT is always Int64. AVG, MIN, MAX and SUM take their argument column's type, so
			/// SUM(Price) over a Decimal column is Decimal; the argument is cast to SqlColumn.
			/// Other kinds throw.
			/// </summary>
			protected static DbType GetAggregateDbType(IColumnCollection metadata, SqlAggregateFunction function)
			{
				switch (function.AggregationType)
				{
					case SqlAggregationType.Count:
						return DbType.Int64;
					case SqlAggregationType.Avg:
					case SqlAggregationType.Min:
					case SqlAggregationType.Max:
					case SqlAggregationType.Sum:
						SqlColumn column = (SqlColumn)function.Argument;
						ISchemaProvider table = metadata.GetColumn(column.TableName);
						ColumnMetadata field = table.GetTable(column.Name);
						return field.DbType;
					default:
						throw new InvalidOperationException(string.Format("Unsupported AggregationType '{0}'", function.AggregationType));
				}
			}

			/// <summary>
			/// Follows the left side of joins: (A JOIN B) JOIN C yields A. Any other node gives
			/// null.
			/// </summary>
			protected static SqlTable FindSourceTable(SqlNode node)
			{
				if (node.Type == SqlNodeType.Table)
					return (SqlTable)node;
				if (node.Type == SqlNodeType.Join)
					return FindSourceTable(((SqlJoin)node).Left);
				return null;
			}
		}

		/// <summary>
		/// Defers building an operand's reader until Read supplies the parameters, and reuses the
		/// owner's CreateReader.
		/// </summary>
		private sealed class DeferredReader : DbCommandBase
		{
			private TempTableReaderBase<T, P> _owner;
			private T _provider;
			private ExpressionBase _expression;
			private ISchemaProvider _table;
			private ColumnInfoCollection _fields;

			internal DeferredReader(TempTableReaderBase<T, P> owner, ExpressionBase expression, ISchemaProvider table, ColumnInfoCollection fields)
			{
				_owner = owner;
				_provider = owner.GetConnection();
				_table = table;
				_fields = fields;
				_expression = expression;
			}

			public override IDataRecordReader Read(IParameterCollection parameters, FetchMode fetchMode)
			{
				return _owner.CreateReader(_provider, _table, _fields, _expression, parameters);
			}

			protected override void ReleaseResources(bool disposing)
			{
				if (disposing)
				{
					_table = null;
					_expression = null;
					_fields = null;
				}
			}
		}

		private sealed class ChainedReader : DbCommandBase
		{
			private IDataReaderCore _source;
			private IDataReaderCore _target;
			private bool _readOnly;

			internal ChainedReader(IDataReaderCore source, IDataReaderCore target, bool readOnly)
			{
				_source = source;
				_target = target;
				_readOnly = readOnly;
			}

			/// <summary>
			/// The source reader is disposed once the target's ReadRow returns. The flag, taken
			/// from the connection's IsPrepared, picks ReaderParameters over a BufferedRowSet.
			/// </summary>
			public override IDataRecordReader Read(IParameterCollection parameters, FetchMode fetchMode)
			{
				using (IDataRecordReader reader = _source.Read(parameters, fetchMode))
				{
					if (_readOnly)
						return _target.ReadRow(new ReaderParameters(reader));
					return _target.ReadRow(new BufferedRowSet(reader));
				}
			}

			protected override void ReleaseResources(bool disposing)
			{
				// The null check lets a repeated release pass without disposing twice.
				if (disposing && _source != null)
				{
					_source.Dispose();
					_target.Dispose();
					_source = null;
					_target = null;
				}
			}
		}

		private sealed class BufferedRowSet : ParameterCollection, IReadOnlyParameterCollection
		{
			private IDataRecordReader _reader;

			/// <summary>
			/// Creates one parameter per schema column, keyed by alias or name, starting as null.
			/// </summary>
			internal BufferedRowSet(IDataRecordReader reader)
			{
				_reader = reader;
				foreach (ColumnInfo column in reader.Schema)
					Add(column.Alias ?? column.Name, column.DbType, null);
			}

			public bool IsReadOnly()
			{
				// Each call advances the reader and copies its values into the parameters, with
				// DBNull as null and DateTime or DateTime2 values as local time. It returns false
				// when no row remains.
				if (_reader.NextResult())
				{
					for (int i = 0; i < _reader.FieldCount; i++)
					{
						if (_reader.IsDBNull(i))
							this[_reader.GetName(i)].Value = null;
						else
						{
							object value = _reader.GetValue(i);
							DbType dbType = _reader.Schema[i].DbType;
							if ((dbType == DbType.DateTime || dbType == DbType.DateTime2) && value is DateTime)
								value = ((DateTime)value).ToLocalTime();
							this[_reader.GetName(i)].Value = value;
						}
					}
					return true;
				}
				return false;
			}
		}
	}
}
