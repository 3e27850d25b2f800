/*
 * Answers SELECTs against the virtual schema tables SYS_TABLES, SYS_COLUMNS,
 * SYS_TABLE_CONSTRAINTS, SYS_KEY_COLUMN_USAGE and SYS_REFERENTIAL_CONSTRAINTS by building rows
 * from the connection's metadata. The builder first passes the statement through
 * FilterPushdownRewriter, which copies it only when it is a plain single-table projection whose
 * WHERE is column equalities joined by AND; anything else yields null. SchemaRowSource then stores
 * those equalities in its _filters map in CreateResult, resolves them to strings in ReadResult,
 * and filters non-hidden BigQueryTable entries in BuildQueryParameters. The matches become JSON
 * rows passed to JsonTokenArrayCursor together with the mapping that BuildReturning builds.
 * CreateResult must run before ReadResult, because ReadResult reads the map that CreateResult
 * fills.
 */
namespace Devart.Data.BigQuery
{
    #region Using Directives

    using Devart.Data;
    using Devart.Data.Expressions;
    using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Data;

    #endregion

	#region InformationSchemaBuilder

	/// <summary>
	/// Plugs the schema row source into the temp-table reader pipeline: the rewrite hooks shape the
	/// statement, and BuildSelectCommand supplies the executor that produces the rows.
	/// </summary>
	internal class InformationSchemaBuilder<T> : TempTableReaderBase<T, string>
		where T : IDataCommand
	{
		#region Constructors

		/// <summary>
		/// Both constructors read services.Connection while calling the base constructor, so
		/// services must be usable before the base constructor runs.
		/// </summary>
		internal InformationSchemaBuilder(T services, SqlSelect statement) : base(services, statement, false, services.Connection)
		{
		}

		internal InformationSchemaBuilder(T services, SqlUnion statement) : base(services, statement, false, services.Connection)
		{
		}			

		#endregion

		#region SqlStatement Construction Routine Overrides

		/// <summary>
		/// Each call creates a new SchemaRowSource bound to GetConnection(), so every statement
		/// gets its own _filters map.
		/// </summary>
		protected override IDataReaderCore BuildSelectCommand(SqlSelect statement)
		{
			return new SchemaRowSource(GetConnection(), statement);
		}

		protected override SqlSelect RewriteSelect(SqlSelect sourceStatement)
		{
			var services = GetConnection();
			// The rewriter is created for each call and disposed by the using block even if Accept
			// throws; a statement the rewriter rejects comes back from the cast as null.
			using (var rewriter = new FilterPushdownRewriter(services.Connection))
			{
			    return (SqlSelect)sourceStatement.Accept(rewriter);
			}
		}

		protected override SqlSelect RewriteTempSelect(SqlSelect select)
		{
			// Works on a clone so the caller's statement keeps its clauses; only the FROM and the
			// column list survive the reset below.
			SqlSelect countStatement = (SqlSelect)select.Clone();
			countStatement.OrderBy = null;
			countStatement.GroupBy = null;
			countStatement.Having = null;
			countStatement.IsDistinct = false;
			countStatement.Limit = null;
			countStatement.Where = null;
			return countStatement;
		}

		#endregion

		#region SchemaRowSource

		/// <summary>
		/// Executes one SELECT on a SYS_ table. _filters carries the WHERE equalities from
		/// CreateResult to ReadResult, and BuildQueryParameters chooses the rows by table name.
		/// </summary>
		protected class SchemaRowSource : StatementExecutorBase<T, string, SqlSelect>
		{
			/// <summary>
			/// Encodes the CONSTRAINT_TYPE filter. Any (0) is used when the filter is absent or
			/// holds an unrecognized string such as 'CHECK', and in that case every kind of
			/// constraint is returned.
			/// </summary>
			private const int ConstraintTypeAny = 0;
			private const int ConstraintTypePrimaryKey = 1;
			private const int ConstraintTypeUniqueKey = 2;
			private const int ConstraintTypeForeignKey = 3;

			/// <summary>
			/// Maps a column name to the constant or parameter node it was compared with. Keys
			/// ignore case, so TABLE_NAME and table_name count as one filter. The map is recreated
			/// on each CreateResult.
			/// </summary>
			private System.Collections.Generic.Dictionary<string, object> _filters;

			/// <summary>
			/// True only for AND and OR nodes, which CollectEqualityFilters recurses into instead
			/// of reading them as column = value. OR is recursed the same way as AND, so the
			/// equalities on both sides land in one map.
			/// </summary>
			private static bool filtrableColumn(SqlNode expr)
			{
				if (expr.Type != SqlNodeType.Binary)
					return false;
				SqlBinary bi = expr as SqlBinary;
				return bi.Operation == BinaryOperation.And || bi.Operation == BinaryOperation.Or;
			}

			public SchemaRowSource(T host, SqlSelect select) : base(host, select)
			{
			}

			#region SqlHandler overrides

			protected override ISchemaProvider ResolveTable(SqlSelect s)
			{
				// A FROM that is not a SqlTable makes this cast throw InvalidCastException; the
				// table name is looked up through Connection.GetColumn.
				SqlTable table = (SqlTable)s.From;
				return this.GetConnection().Connection.GetColumn(table.Name);
			}

			protected override string CreateResult(SqlSelect select, IParameterCollection context)
			{
				// Rebuilding the map here keeps filters from an earlier statement out of this one.
				// The returned name is the SYS_ name that BuildQueryParameters switches on.
				this._filters = new System.Collections.Generic.Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				if (select.Where != null)
					this.CollectEqualityFilters(select.Where);

				return this.TargetTable.Name;
			}

			protected override IDataRecordReader ReadResult(IParameterCollection context)
			{
				// Turns each filter node into a string: parameters are looked up by name in
				// context, and constants use Value.ToString(). For example, TABLE_SCHEMA = @ds
				// with @ds set to "sales" gives {"TABLE_SCHEMA": "sales"}. A null value makes
				// ToString throw NullReferenceException.
				System.Collections.Generic.Dictionary<string, string> specialParametersResult = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                foreach (var kvp in _filters)
                {
                    if (((SqlNode)kvp.Value).Type == SqlNodeType.Parameter)
                        specialParametersResult.Add(kvp.Key, context[((SqlParameter)kvp.Value).Name].Value.ToString());
                    else
                        specialParametersResult.Add(kvp.Key, ((SqlConstant)kvp.Value).Value.ToString());
                }

                return this.BuildQueryParameters(specialParametersResult);
			}

			#endregion

			private IDataRecordReader BuildQueryParameters(System.Collections.Generic.Dictionary<string, string> parameters)
			{
				// The switch is case-sensitive, and so are the == comparisons against metadata
				// below, so TABLE_NAME = 'orders' does not match a table named Orders. Filter keys
				// that a branch does not read are ignored; for example, TABLE_TYPE has no effect
				// in SYS_COLUMNS.
				switch (this.TargetTable.Name)
				{
					// Each branch starts from non-hidden metadata entries. OfType drops any entry
					// that is not a BigQueryTable.
					case "SYS_TABLES":
						{
							// The Where calls compose lazily and capture the local strings;
							// nothing is evaluated until ToArray.
							IEnumerable<BigQueryTable> resultTable = this.GetConnection().Parameters.GetNames()
								.Where(t => !t.Hidden)
								.OfType<BigQueryTable>();

							string tableCatalog;
							if (parameters.TryGetValue("TABLE_CATALOG", out tableCatalog))
								resultTable = resultTable.Where(table => table.Project == tableCatalog);

							string tableSchema;
							if (parameters.TryGetValue("TABLE_SCHEMA", out tableSchema))
								resultTable = resultTable.Where(table => table.DataSet == tableSchema);

							string tableName;
							if (parameters.TryGetValue("TABLE_NAME", out tableName))
								resultTable = resultTable.Where(table => table.Table == tableName);

							string tableType;
							// The string "VIEW" (exact case) keeps tables that allow none of
							// update, insert or delete, and any other value keeps tables that
							// allow all three. A table that is updatable but not deletable
							// therefore matches neither 'VIEW' nor 'TABLE'.
							if (parameters.TryGetValue("TABLE_TYPE", out tableType))
								resultTable = resultTable.Where(table => (tableType.Equals("VIEW")) ?
									(!table.IsUpdatable && !table.IsInsertable && !table.IsDeletable) : (table.IsUpdatable && table.IsInsertable && table.IsDeletable));

							return new JsonTokenArrayCursor(this.CreateRow(resultTable.ToArray()), this.ResultMapping, 0);
						}
					case "SYS_COLUMNS":
						{
							IEnumerable<BigQueryTable> columnTables = this.GetConnection().Parameters.GetNames()
								.Where(t => !t.Hidden)
								.OfType<BigQueryTable>();

							string tableCatalog;
							if (parameters.TryGetValue("TABLE_CATALOG", out tableCatalog))
								columnTables = columnTables.Where(table => table.Project == tableCatalog);

							string tableSchema;
							if (parameters.TryGetValue("TABLE_SCHEMA", out tableSchema))
								columnTables = columnTables.Where(table => table.DataSet == tableSchema);

							string tableName;
							if (parameters.TryGetValue("TABLE_NAME", out tableName))
								columnTables = columnTables.Where(table => table.Table == tableName);

							// Flattens the Fields of each matched table in table order.
							// COLUMN_NAME is then compared with string.Equals, which is ordinal
							// and case-sensitive.
							IEnumerable<ColumnMetadata> resultColumn = columnTables.SelectMany(table => table.Fields);

							string columnName;
							if (parameters.TryGetValue("COLUMN_NAME", out columnName))
								resultColumn = resultColumn.Where(column => string.Equals(column.Name, columnName));

							return new JsonTokenArrayCursor(this.CreateRow(resultColumn.ToArray()), this.ResultMapping, 0);
						}
					case "SYS_TABLE_CONSTRAINTS":
						{
							IEnumerable<BigQueryTable> tables = this.GetConnection().Parameters.GetNames()
								.Where(t => !t.Hidden)
								.OfType<BigQueryTable>();

							string tableCatalog;
							if (parameters.TryGetValue("TABLE_CATALOG", out tableCatalog))
								tables = tables.Where(table => table.Project == tableCatalog);

							string tableSchema;
							if (parameters.TryGetValue("TABLE_SCHEMA", out tableSchema))
								tables = tables.Where(table => table.DataSet == tableSchema);

							string tableName;
							if (parameters.TryGetValue("TABLE_NAME", out tableName))
								tables = tables.Where(table => table.Table == tableName);

							// Constraint catalog and schema test the same Project and DataSet
							// properties as the table filters, so supplying both with different
							// values returns no rows.
							string constraintCatalog;
							if (parameters.TryGetValue("CONSTRAINT_CATALOG", out constraintCatalog))
								tables = tables.Where(table => table.Project == constraintCatalog);

							string constraintSchema;
							if (parameters.TryGetValue("CONSTRAINT_SCHEMA", out constraintSchema))
								tables = tables.Where(table => table.DataSet == constraintSchema);

							string value;
							// An empty name means no name filter, because
							// CreateRowForPrimaryAndUniqueKeys checks it with IsNullOrEmpty.
							var constraint_name = "";
							if (parameters.TryGetValue("CONSTRAINT_NAME", out value))
								constraint_name = value;

							var constraint_type = ConstraintTypeAny;
							if (parameters.TryGetValue("CONSTRAINT_TYPE", out value))
							{
								// Only the exact strings below are recognized; for example,
								// 'primary key' in lower case leaves the type as Any.
								if (value == "PRIMARY KEY")
									constraint_type = ConstraintTypePrimaryKey;
								else if (value == "UNIQUE KEY")
									constraint_type = ConstraintTypeUniqueKey;
								else if (value == "FOREIGN KEY")
									constraint_type = ConstraintTypeForeignKey;
							}

							return new JsonTokenArrayCursor(this.CreateRowForPrimaryAndUniqueKeys(tables.ToArray(), constraint_name, constraint_type), this.ResultMapping, 0);
						}
					case "SYS_KEY_COLUMN_USAGE":
						{
							IEnumerable<BigQueryTable> _tables = this.GetConnection().Parameters.GetNames()
								.Where(t => !t.Hidden)
								.OfType<BigQueryTable>();

							string tableCatalog;
							if (parameters.TryGetValue("TABLE_CATALOG", out tableCatalog))
								_tables = _tables.Where(table => table.Project == tableCatalog);

							string tableSchema;
							if (parameters.TryGetValue("TABLE_SCHEMA", out tableSchema))
								_tables = _tables.Where(table => table.DataSet == tableSchema);

							string tableName;
							if (parameters.TryGetValue("TABLE_NAME", out tableName))
								_tables = _tables.Where(table => table.Table == tableName);

							string constraintCatalog;
							if (parameters.TryGetValue("CONSTRAINT_CATALOG", out constraintCatalog))
								_tables = _tables.Where(table => table.Project == constraintCatalog);

							string constraintSchema;
							if (parameters.TryGetValue("CONSTRAINT_SCHEMA", out constraintSchema))
								_tables = _tables.Where(table => table.DataSet == constraintSchema);

							string value;
							var _constraint_name = "";
							if (parameters.TryGetValue("CONSTRAINT_NAME", out value))
								_constraint_name = value;
							return new JsonTokenArrayCursor(this.CreateRowForKeyColumnUsage(_tables.ToArray(), _constraint_name), this.ResultMapping, 0);
						}
					case "SYS_REFERENTIAL_CONSTRAINTS":
						// Always returns an empty cursor, whatever filters were given.
						return new JsonTokenArrayCursor(new Newtonsoft.Json.Linq.n[0], this.ResultMapping, 0);
					default:
						// Any other name throws, including a different casing such as sys_tables.
						throw new InvalidOperationException(string.Format("Unsupported information schema object '{0}'.", this.TargetTable.Name));
				}
			}

			/// <summary>
			/// Writes one JSON object per table. ALLOWED_OPERATIONS is a bit mask: update 1, insert
			/// 2, delete 4, so a table that is updatable and deletable gets 5.
			/// </summary>
			private Newtonsoft.Json.Linq.n[] CreateRow(BigQueryTable[] tables)
			{
				System.Collections.Generic.List<Newtonsoft.Json.Linq.n> list = new System.Collections.Generic.List<Newtonsoft.Json.Linq.n>();
				int index = 0;
				for (index = 0; index < tables.Length; index++)
				{
					var table = tables[index];
					Newtonsoft.Json.Linq.n data = new Newtonsoft.Json.Linq.n();
					data.Add("TABLE_CATALOG", Newtonsoft.Json.Linq.JToken.FromObject(table.Project));
					data.Add("TABLE_SCHEMA", Newtonsoft.Json.Linq.JToken.FromObject(table.DataSet));
					data.Add("TABLE_NAME", Newtonsoft.Json.Linq.JToken.FromObject(table.Table));
					data.Add("TABLE_TYPE", Newtonsoft.Json.Linq.JToken.FromObject("TABLE"));
					data.Add("CUSTOM", Newtonsoft.Json.Linq.JToken.FromObject(table.IsHidden));
					data.Add("CAN_QUERY", Newtonsoft.Json.Linq.JToken.FromObject(table.IsSortable));
					int ops = 0;
					if (table.IsUpdatable)
						ops |= 1;
					if (table.IsInsertable)
						ops |= 2;
					if (table.IsDeletable)
						ops |= 4;
					data.Add("ALLOWED_OPERATIONS", Newtonsoft.Json.Linq.JToken.FromObject(ops));
					data.Add("API_NAME", Newtonsoft.Json.Linq.JToken.FromObject(table.Name));
					list.Add(data);
				}
				return list.ToArray();
			}

			/// <summary>
			/// Writes one object per column, with catalog, schema and table taken from the parent
			/// cast to BigQueryTable.
			/// </summary>
			private Newtonsoft.Json.Linq.n[] CreateRow(ColumnMetadata[] columns)
			{
				System.Collections.Generic.List<Newtonsoft.Json.Linq.n> list = new System.Collections.Generic.List<Newtonsoft.Json.Linq.n>();

				for (int index = 0; index < columns.Length; index++)
				{
					ColumnMetadata column = columns[index];
					BigQueryTable parent = (BigQueryTable)column.Parent;
					Newtonsoft.Json.Linq.n data = new Newtonsoft.Json.Linq.n();
					data.Add("TABLE_CATALOG", Newtonsoft.Json.Linq.JToken.FromObject(parent.Project));
					data.Add("TABLE_SCHEMA", Newtonsoft.Json.Linq.JToken.FromObject(parent.DataSet));
					data.Add("TABLE_NAME", Newtonsoft.Json.Linq.JToken.FromObject(parent.Table));
					data.Add("COLUMN_NAME", Newtonsoft.Json.Linq.JToken.FromObject(column.Name));
					// ORDINAL_POSITION is the 1-based position found by a reference scan of the
					// parent's Fields, so the third field gets 3. If the column is not found by
					// reference, the key is left out of the row.
					int ordinal = 1;
					foreach (var otherColumn in column.Parent.Fields)
					{
						if (object.ReferenceEquals(otherColumn, column))
						{
							data.Add("ORDINAL_POSITION", Newtonsoft.Json.Linq.JToken.FromObject(ordinal));
							break;
						}
						ordinal++;
					}
					data.Add("IS_NULLABLE", Newtonsoft.Json.Linq.JToken.FromObject(column.Nullable ? "YES" : "NO"));
					data.Add("DATA_TYPE", Newtonsoft.Json.Linq.JToken.FromObject(DbTypeMapper.c(column.DbType)));
					data.Add("DB_TYPE", Newtonsoft.Json.Linq.JToken.FromObject((int)column.DbType));
					data.Add("NATIVE_TYPE", Newtonsoft.Json.Linq.JToken.FromObject(column.NativeType));
					data.Add("CHARACTER_MAXIMUM_LENGTH", Newtonsoft.Json.Linq.JToken.FromObject(column.Length));
					data.Add("NUMERIC_PRECISION", Newtonsoft.Json.Linq.JToken.FromObject(column.Precision));
					data.Add("NUMERIC_SCALE", Newtonsoft.Json.Linq.JToken.FromObject(column.Scale));
					data.Add("HAS_DEFAULT", Newtonsoft.Json.Linq.JToken.FromObject(column.HasDefault));
					data.Add("COLUMN_DEFAULT", Newtonsoft.Json.Linq.JValue.CreateString(column.DefaultValue));
					data.Add("IS_COMPUTED", Newtonsoft.Json.Linq.JToken.FromObject(column.Computed));
					// True when the column is Unique, or when it is the only Primary column of its
					// table. With a two-column primary key, each column stays false unless it is
					// Unique on its own.
					data.Add("IS_UNIQUE", Newtonsoft.Json.Linq.JToken.FromObject((column.Unique || (column.Primary && column.Parent.Fields.Count(cl => cl.Primary) == 1))));
					// Uses its own bit layout, create 1 and update 2 (so 3 when both apply), which
					// differs from the table-level mask.
					int operations = 0;
					if (column.Createable)
						operations |= 1;
					if (column.Updateable)
						operations |= 2;
					data.Add("ALLOWED_OPERATIONS", Newtonsoft.Json.Linq.JToken.FromObject(operations));
					data.Add("API_NAME", Newtonsoft.Json.Linq.JToken.FromObject(column.Name));
					data.Add("IS_REQUIRED", Newtonsoft.Json.Linq.JToken.FromObject(column.Required ? "YES" : "NO"));
					list.Add(data);
				}
				return list.ToArray();
			}

			/// <summary>
			/// Produces one row per key name among each table's primary and unique columns, then
			/// one row per foreign-key entry. Catalog and schema are reported under the owning
			/// table's project and dataset.
			/// </summary>
			private Newtonsoft.Json.Linq.n[] CreateRowForPrimaryAndUniqueKeys(BigQueryTable[] tables, string constraint_name, int constraint_type)
			{
				System.Collections.Generic.List<Newtonsoft.Json.Linq.n> list = new System.Collections.Generic.List<Newtonsoft.Json.Linq.n>();
				for (int index = 0; index < tables.Length; index++)
				{
					var table = tables[index];
					// This test does not depend on the table, so a FOREIGN KEY request skips the
					// primary/unique pass for every table.
					if (constraint_type != ConstraintTypeAny && constraint_type != ConstraintTypePrimaryKey && constraint_type != ConstraintTypeUniqueKey)
						continue;

					IEnumerable<ColumnMetadata> source;
					if (constraint_type == ConstraintTypePrimaryKey)
						source = table.Fields.Where(column => column.Primary);
					else if (constraint_type == ConstraintTypeUniqueKey)
						source = table.Fields.Where(column => column.Unique);
					else
						source = table.Fields.Where(column => column.Primary || column.Unique);

					// A non-empty name selects fields by UniqueKeyName alone, which takes the
					// place of the type-based selection above.
					if (!string.IsNullOrEmpty(constraint_name))
						source = table.Fields.Where(column => string.Equals(column.UniqueKeyName, constraint_name));

					// Groups by key name, so a key that spans three columns yields a single row.
					var keys = from column in source
							   group column by column.UniqueKeyName;
					foreach (var key in keys)
					{
						Newtonsoft.Json.Linq.n data = new Newtonsoft.Json.Linq.n();
						data.Add("CONSTRAINT_CATALOG", Newtonsoft.Json.Linq.JToken.FromObject(table.Project));
						data.Add("CONSTRAINT_SCHEMA", Newtonsoft.Json.Linq.JToken.FromObject(table.DataSet));
						data.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.JToken.FromObject(key.Key));
						data.Add("TABLE_CATALOG", Newtonsoft.Json.Linq.JToken.FromObject(table.Project));
						data.Add("TABLE_SCHEMA", Newtonsoft.Json.Linq.JToken.FromObject(table.DataSet));
						data.Add("TABLE_NAME", Newtonsoft.Json.Linq.JToken.FromObject(table.Table));
						// PRIMARY KEY only when every column in the group is Primary. A group that
						// holds one Primary column and one Unique-only column is reported as
						// UNIQUE KEY.
						data.Add("CONSTRAINT_TYPE", Newtonsoft.Json.Linq.JToken.FromObject((key.All(column => column.Primary)) ? "PRIMARY KEY" : "UNIQUE KEY"));
						data.Add("IS_DEFERRABLE", Newtonsoft.Json.Linq.JToken.FromObject("NO"));
						data.Add("INITIALLY_DEFERRED", Newtonsoft.Json.Linq.JToken.FromObject("NO"));
						list.Add(data);
					}
				}

				if (constraint_type == ConstraintTypeAny || constraint_type == ConstraintTypeForeignKey)
				{
					// Each IKey entry becomes its own row, with no grouping by ForeignKeyName. The
					// owner comes from key_column.Object rather than from the table being
					// iterated.
					IEnumerable<IKey> foreignKeys = tables.SelectMany(table => table.UniqueKeys);
					if (!string.IsNullOrEmpty(constraint_name))
						foreignKeys = foreignKeys.Where(key_column => string.Equals(key_column.ForeignKeyName, constraint_name));

					foreach (var key_column in foreignKeys)
					{
						BigQueryTable owner = (BigQueryTable)key_column.Object;
						Newtonsoft.Json.Linq.n data2 = new Newtonsoft.Json.Linq.n();
						data2.Add("CONSTRAINT_CATALOG", Newtonsoft.Json.Linq.JToken.FromObject(owner.Project));
						data2.Add("CONSTRAINT_SCHEMA", Newtonsoft.Json.Linq.JToken.FromObject(owner.DataSet));
						data2.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.JToken.FromObject(key_column.ForeignKeyName));
						data2.Add("TABLE_CATALOG", Newtonsoft.Json.Linq.JToken.FromObject(owner.Project));
						data2.Add("TABLE_SCHEMA", Newtonsoft.Json.Linq.JToken.FromObject(owner.DataSet));
						data2.Add("TABLE_NAME", Newtonsoft.Json.Linq.JToken.FromObject(owner.Table));
						data2.Add("CONSTRAINT_TYPE", Newtonsoft.Json.Linq.JToken.FromObject("FOREIGN KEY"));
						data2.Add("IS_DEFERRABLE", Newtonsoft.Json.Linq.JToken.FromObject("NO"));
						data2.Add("INITIALLY_DEFERRED", Newtonsoft.Json.Linq.JToken.FromObject("NO"));
						list.Add(data2);
					}
				}
				return list.ToArray();
			}

			/// <summary>
			/// Writes one row per column of each primary or unique key group, then one row per
			/// foreign-key entry. It takes no constraint-type parameter, so both kinds are always
			/// included.
			/// </summary>
			private Newtonsoft.Json.Linq.n[] CreateRowForKeyColumnUsage(BigQueryTable[] tables, string constraint_name)
			{
				System.Collections.Generic.List<Newtonsoft.Json.Linq.n> list = new System.Collections.Generic.List<Newtonsoft.Json.Linq.n>();
				int index = 0;
				BigQueryTable table;
				int ordinal;
				for (index = 0; index < tables.Length; index++)
				{
					table = tables[index];
					IEnumerable<ColumnMetadata> source = table.Fields.Where(column => column.Primary || column.Unique);
					if (!string.IsNullOrEmpty(constraint_name))
						source = table.Fields.Where(column => string.Equals(column.UniqueKeyName, constraint_name));

					var keys2 = from column in source
								group column by column.UniqueKeyName;
					foreach (var key in keys2)
					{
						// Numbering restarts for each group and follows the order of Fields,
						// because GroupBy keeps source order; a key "pk" on (a, b) gives a at 1
						// and b at 2.
						ordinal = 1;
						foreach (var key_column_contraint in key)
						{
							Newtonsoft.Json.Linq.n data = new Newtonsoft.Json.Linq.n();
							data.Add("CONSTRAINT_CATALOG", Newtonsoft.Json.Linq.JToken.FromObject(table.Project));
							data.Add("CONSTRAINT_SCHEMA", Newtonsoft.Json.Linq.JToken.FromObject(table.DataSet));
							data.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.JToken.FromObject(key.Key));
							data.Add("TABLE_CATALOG", Newtonsoft.Json.Linq.JToken.FromObject(table.Project));
							data.Add("TABLE_SCHEMA", Newtonsoft.Json.Linq.JToken.FromObject(table.DataSet));
							data.Add("TABLE_NAME", Newtonsoft.Json.Linq.JToken.FromObject(table.Table));
							data.Add("COLUMN_NAME", Newtonsoft.Json.Linq.JToken.FromObject(key_column_contraint.Name));
							data.Add("ORDINAL_POSITION", Newtonsoft.Json.Linq.JToken.FromObject(ordinal));
							list.Add(data);
							ordinal++;
						}
					}
				}

				// Foreign-key entries contribute a single column each, taken from
				// key_column.Field, so ORDINAL_POSITION is fixed at 1.
				IEnumerable<IKey> foreignKeys = tables.SelectMany(t => t.UniqueKeys);
				if (!string.IsNullOrEmpty(constraint_name))
					foreignKeys = foreignKeys.Where(key_column => string.Equals(key_column.ForeignKeyName, constraint_name));

				foreach (var key_column in foreignKeys)
				{
					BigQueryTable owner = (BigQueryTable)key_column.Object;
					Newtonsoft.Json.Linq.n data = new Newtonsoft.Json.Linq.n();
					data.Add("CONSTRAINT_CATALOG", Newtonsoft.Json.Linq.JToken.FromObject(owner.Project));
					data.Add("CONSTRAINT_SCHEMA", Newtonsoft.Json.Linq.JToken.FromObject(owner.DataSet));
					data.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.JToken.FromObject(key_column.ForeignKeyName));
					data.Add("TABLE_CATALOG", Newtonsoft.Json.Linq.JToken.FromObject(owner.Project));
					data.Add("TABLE_SCHEMA", Newtonsoft.Json.Linq.JToken.FromObject(owner.DataSet));
					data.Add("TABLE_NAME", Newtonsoft.Json.Linq.JToken.FromObject(owner.Table));
					data.Add("COLUMN_NAME", Newtonsoft.Json.Linq.JToken.FromObject(key_column.Field.Name));
					data.Add("ORDINAL_POSITION", Newtonsoft.Json.Linq.JToken.FromObject(1));
					list.Add(data);
				}
				return list.ToArray();
			}

			#region Filter collection

			/// <summary>
			/// Walks AND/OR nodes down to their leaves. Every other binary is read as column =
			/// value with the column on the Left, which is the form FilterPushdownRewriter emits.
			/// The first value for a name wins and later duplicates are dropped. A non-binary node
			/// throws InvalidOperationException naming its node type.
			/// </summary>
			internal void CollectEqualityFilters(SqlNode node)
			{
				if (filtrableColumn(node))
				{
					SqlBinary bi = (SqlBinary)node;
					CollectEqualityFilters(bi.Left);
					CollectEqualityFilters(bi.Right);
				}
				else if (node.Type == SqlNodeType.Binary)
				{
					SqlBinary bi = (SqlBinary)node;
					string key = ((SqlColumn)bi.Left).Name;
					if (this._filters.ContainsKey(key))
						return;
					this._filters.Add(key, bi.Right);
				}
				else
				{
					throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", node.Type.ToString()));
				}
			}

			#endregion

			protected override ColumnInfoCollection BuildReturning(ISchemaProvider table, SqlSelect select)
			{
				// Skips expression columns. Columns from the target table map against it, and any
				// other table name is resolved through table.Metadata.GetColumn. Seal is called
				// only after every column has been added.
				ColumnInfoCollection result = new ColumnInfoCollection();
				for (int i = 0; i < select.Columns.Count; i++)
				{
					if (select.Columns[i].IsExpression)
						continue;
					ColumnInfo mapping;
					if (select.Columns[i].TableName == table.Name)
						mapping = TypeMapper.BuildResultColumn(table, select.Columns[i]);
					else
						mapping = TypeMapper.BuildResultColumn(table.Metadata.GetColumn(select.Columns[i].TableName), select.Columns[i]);
					result.Add(mapping);
				}
				result.Seal();
				return result;
			}
		}

		#endregion

		#region FilterPushdownRewriter

		/// <summary>
		/// Copies a SELECT node by node and yields null as soon as any part cannot be pushed down;
		/// a null returned at any depth makes the whole result null.
		/// </summary>
		private sealed class FilterPushdownRewriter : SqlRewriter
		{
			private IColumnCollection schemaSource;
			private ISchemaProvider currentTable;
			/// <summary>
			/// Names of columns already used in an equality. A second comparison on the same
			/// column, as in TABLE_NAME = 'a' AND TABLE_NAME = 'b', rejects the statement. The list
			/// persists across statements on one instance until Reset is called.
			/// </summary>
			private System.Collections.Generic.List<string> columnsForFilter;

			internal FilterPushdownRewriter(IColumnCollection schemaSource)
			{
				this.schemaSource = schemaSource;
				this.columnsForFilter = new System.Collections.Generic.List<string>();
			}

			/// <summary>
			/// Clears the per-statement state so the instance can be reused; schemaSource is kept.
			/// </summary>
			internal void Reset()
			{
				this.currentTable = null;
				this.columnsForFilter = new System.Collections.Generic.List<string>();
			}

			/// <summary>
			/// Drops every reference, so the instance cannot be used again after disposal.
			/// </summary>
			public override void Dispose()
			{
				this.schemaSource = null;
				this.currentTable = null;
				this.columnsForFilter = null;
			}

			#region SqlRewriter overrides

			internal override SqlNode VisitSelect(SqlSelect statement)
			{
				// Any LIMIT, GROUP BY, HAVING, DISTINCT, scoping or ORDER BY rejects the statement
				// before any node is copied.
				if (statement.Limit != null)
					return null;
				if (statement.GroupBy != null)
					return null;
				if (statement.Having != null)
					return null;
				if (statement.IsDistinct)
					return null;
				if (statement.Scoped)
					return null;
				if (statement.OrderBy != null)
					return null;

				SqlSelect result = new SqlSelect();

				// A FROM that is a join or any other non-table node fails the as-cast and rejects
				// the statement.
				result.From = Visit(statement.From) as SqlTable;
				if (result.From == null)
					return null;

				// currentTable must be set before WHERE is visited, because VisitBinary resolves
				// column names through it.
				this.currentTable = this.schemaSource.GetColumn(((SqlTable)result.From).Name);

				for (int i = 0; i < statement.Columns.Count; i++)
				{
					SqlColumn expr = statement.Columns[i];
					expr = Visit(expr) as SqlColumn;
					if (expr == null)
						return null;
					result.AddColumn(expr);
				}

				if (statement.Where != null)
				{
					// On a table that is not Filtrable, any WHERE rejects the statement, even a
					// single equality.
					if (!this.currentTable.Filtrable)
						return null;
					result.Where = Visit(statement.Where);
					if (result.Where == null)
						return null;
				}

				return result;
			}

			internal override SqlNode VisitTable(SqlTable expr)
			{
				if (expr.Type != SqlNodeType.Table)
					return null;
				// Only Name and Alias are copied into the new node.
				SqlTable result = new SqlTable();
				result.Name = expr.Name;
				result.Alias = expr.Alias;
				return result;
			}

			internal override SqlNode VisitColumn(SqlColumn expr)
			{
				// Computed select-list columns reject the statement; plain columns go to the base
				// visitor.
				if (expr.IsExpression)
					return null;
				return (SqlColumn)base.VisitColumn(expr);
			}

			internal override SqlNode VisitOrderItem(OrderItem node)
			{
				return null;
			}

			/// <summary>
			/// Constants and parameters are copied into new nodes, so the rewritten tree shares
			/// none of these nodes with the source.
			/// </summary>
			internal override SqlNode VisitConstant(SqlConstant expr)
			{
				SqlConstant result = new SqlConstant();
				result.Value = expr.Value;
				result.ValueType = expr.ValueType;
				return result;
			}

			internal override SqlNode VisitParameter(SqlParameter expr)
			{
				SqlParameter result = new SqlParameter();
				result.Name = expr.Name;
				result.DataType = expr.DataType;
				return result;
			}

			internal override SqlNode VisitNull(SqlNull expr)
			{
				return (SqlNull)expr.Clone();
			}

			/// <summary>
			/// Accepts column = constant or column = parameter, a constant or parameter compared
			/// with a column, and AND nodes that join two binary nodes. Anything else
			/// returns null.
			/// </summary>
			internal override SqlNode VisitBinary(SqlBinary expr)
			{
				// Arithmetic is rejected before the shape of the operands is examined.
				if (expr.IsArithmetic)
					return null;
				SqlNodeType leftType = expr.Left.Type;
				SqlNodeType rightType = expr.Right.Type;

				SqlNode left, right;

				switch (leftType)
				{
					case SqlNodeType.Column:
						switch (rightType)
						{
							case SqlNodeType.Constant:
							case SqlNodeType.Parameter:
								SqlColumn sColumn = (SqlColumn)expr.Left;
								ColumnMetadata column = this.currentTable.GetTable(sColumn.Name);
								// The duplicate check runs before the Filterable and operator
								// checks. The name is recorded only after both sides have been
								// visited successfully.
								if (columnsForFilter.Contains(column.Name))
									return null;
								if (!column.Filterable)
									return null;
								if (expr.Operation != BinaryOperation.Equals)
									return null;
								left = Visit(expr.Left); if (left == null) return null;
								right = Visit(expr.Right); if (right == null) return null;
								columnsForFilter.Add(column.Name);
								break;
							default:
								return null;
						}
						break;
					case SqlNodeType.Constant:
					case SqlNodeType.Parameter:
						if (rightType != SqlNodeType.Column)
							return null;
						SqlColumn rColumn = (SqlColumn)expr.Right;
						ColumnMetadata rColumnInfo = this.currentTable.GetTable(rColumn.Name);
						if (columnsForFilter.Contains(rColumnInfo.Name))
							return null;
						if (!rColumnInfo.Filterable)
							return null;
						if (expr.Operation != BinaryOperation.Equals)
							return null;
						// For constant = column, the sides are swapped so the output always puts
						// the column first; 'sales' = TABLE_SCHEMA becomes TABLE_SCHEMA = 'sales'.
						// The operator is already known to be Equals, so the swap does not change
						// the meaning.
						left = Visit(expr.Right); if (left == null) return null;
						right = Visit(expr.Left); if (right == null) return null;
						columnsForFilter.Add(rColumnInfo.Name);
						break;
					case SqlNodeType.Binary:
						// Only AND joins two binaries; OR is rejected here, so a pushed-down WHERE
						// never contains OR. Both sides are visited before the null check, so
						// names from the left side may stay in columnsForFilter even when the
						// right side fails.
						if (rightType != SqlNodeType.Binary)
							return null;
						if (expr.Operation != BinaryOperation.And)
							return null;
						left = Visit(expr.Left);
						right = Visit(expr.Right);
						if (left == null || right == null)
							return null;
						break;
					// LIKE, IN and unary left operands are rejected, just like the default case.
					case SqlNodeType.Unary:
	                case SqlNodeType.Like:
	                case SqlNodeType.In:
						return null;
					default:
						return null;
				}
				// A new node is built so the source tree stays unchanged.
				SqlBinary result = new SqlBinary();
				result.Operation = expr.Operation;
				result.Left = left;
				result.Right = right;
				return result;
			}

			/// <summary>
			/// This and the visitors below reject LIKE, unary, IN, BETWEEN, joins, unions, CASE,
			/// EXISTS, aggregates and LIMIT wherever they occur, which makes the whole statement
			/// non-pushable.
			/// </summary>
			internal override SqlNode VisitLike(SqlLike expr)
			{
				return null;
			}

			internal override SqlNode VisitUnary(SqlUnary expr)
			{
				return null;
			}

			internal override SqlNode VisitIn(SqlIn expr)
			{
				return null;
			}

			internal override SqlNode VisitBetween(SqlBetween expr)
			{
				return null;
			}

			internal override SqlNode VisitJoin(SqlJoin expr)
			{
				return null;
			}

			internal override SqlNode VisitUnion(SqlUnion expr)
			{
				return null;
			}

			internal override SqlNode VisitCase(SqlCase expr)
			{
				return null;
			}

			internal override SqlNode VisitExists(SqlExists expr)
			{
				return null;
			}

			internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
			{
				return null;
			}

			internal override SqlNode VisitLimit(SqlLimit expr)
			{
				return null;
			}

			#endregion
		}

		#endregion
	}
	#endregion
}
