/*
 * Answers SELECTs over the information-schema views SYS_TABLES, SYS_COLUMNS,
 * SYS_TABLE_CONSTRAINTS, SYS_REFERENTIAL_CONSTRAINTS and SYS_KEY_COLUMN_USAGE by building the rows
 * in memory from the connection's metadata objects. A rewriter first copies the statement, and
 * returns null if anything is outside a narrow subset: one table, plain columns, and equality
 * filters joined by AND. The row builder then collects those equality filters as column-to-value
 * pairs in CreateResult. ReadResult turns them into strings and chooses which tables, columns and
 * keys to emit. The rows are handed back through a cursor.
 */
using System;
using System.Collections.Generic;
using Devart.Data.Expressions;
using System.Linq;

namespace Devart.Data
{
	
	/// <summary>
	/// Query type for information-schema statements; it creates the rewriter and the row builder
	/// and hands them the command's connection.
	/// </summary>
	internal class InformationSchemaQuery<T0>
		: TempTableReaderBase<T0, string>
		where T0 : IDataCommand
	{
		internal InformationSchemaQuery(T0 command, SqlSelect statement) : base(command, statement, false, command.Connection)
		{
		}
		internal InformationSchemaQuery(T0 command, SqlUnion union) : base(command, union, false, command.Connection)
		{
		}
		/// <summary>
		/// Each select gets its own row builder bound to the same connection; the builder computes
		/// the rows itself instead of sending the statement anywhere.
		/// </summary>
		protected override IDataReaderCore BuildSelectCommand(SqlSelect statement)
		{
			return new InformationSchemaRowBuilder(base.GetConnection(), statement);
		}
		/// <summary>
		/// Returns null whenever the rewriter rejects any part of the statement, because casting a
		/// null result to SqlSelect keeps it null.
		/// </summary>
		protected override SqlSelect RewriteSelect(SqlSelect statement)
		{
			T0 connection = base.GetConnection();
			// The using block disposes the rewriter, which clears its references, so it is never
			// reused after this call.
			using ( FilterPushdownRewriter rewriter = new FilterPushdownRewriter(connection.Connection) )
			{
				return (SqlSelect)statement.Accept(rewriter);
			}
		}
		/// <summary>
		/// The clauses are cleared on the clone only, so the caller's statement keeps them and just
		/// FROM and the column list stay on the copy.
		/// </summary>
		protected override SqlSelect RewriteTempSelect(SqlSelect statement)
		{
			SqlSelect copy = (SqlSelect)statement.Clone();
			copy.OrderBy = null;
			copy.GroupBy = null;
			copy.Having = null;
			copy.IsDistinct = false;
			copy.Limit = null;
			copy.Where = null;
			return copy;
		}

		/// <summary>
		/// Produces the rows for one information-schema select; CreateResult must run before
		/// ReadResult because it is what creates filterValues.
		/// </summary>
		protected class InformationSchemaRowBuilder
			: StatementExecutorBase<T0, string, SqlSelect>
		{
			/// <summary>
			/// Maps a filtered column name to the node on the right of its equality; the map is
			/// case-insensitive, so "table_name" and "TABLE_NAME" are the same key.
			/// </summary>
			private Dictionary<string, object> filterValues;
			public InformationSchemaRowBuilder(T0 command, SqlSelect statement)
				: base(command, statement)
			{
			}
			/// <summary>
			/// FROM must be a SqlTable, or the cast throws; the metadata object is looked up by
			/// that table's name through the connection.
			/// </summary>
			protected override ISchemaProvider ResolveTable(SqlSelect statement)
			{
				SqlTable table = (SqlTable)statement.From;
				return GetConnection().Connection.GetColumn(table.Name);
			}

			
			/// <summary>
			/// The map is recreated on every call so filters from an earlier execution do not carry
			/// over; the returned view name is what BuildReader switches on.
			/// </summary>
			protected override string CreateResult(SqlSelect statement, IParameterCollection parameters)
			{
				filterValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				if (statement.Where != null)
					CollectFilterConditions(statement.Where);
				return TargetTable.Name;
			}

			
			/// <summary>
			/// Parameter nodes are resolved by name in the collection supplied at execution, and
			/// any other node is read as a constant. Example: TABLE_NAME = :t with :t bound to
			/// "Account" gives filters["TABLE_NAME"] = "Account".
			/// </summary>
			protected override IDataRecordReader ReadResult(IParameterCollection parameters)
			{
				Dictionary<string, string> filters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach ( KeyValuePair<string, object> filter in filterValues )
					if ( ((SqlNode)filter.Value).Type == SqlNodeType.Parameter )
						filters.Add(filter.Key, parameters[((SqlParameter)filter.Value).Name].Value.ToString());
					else
						filters.Add(filter.Key, ((SqlConstant)filter.Value).Value.ToString());
				return BuildReader(filters);
			}

			
			/// <summary>
			/// Each case takes either the one table named by a filter or every non-hidden table,
			/// reads its remaining filters and wraps the rows in a cursor with ResultMapping. A
			/// null or unknown view name falls through to the throw.
			/// </summary>
			private IDataRecordReader BuildReader(Dictionary<string, string> filters)
			{
				string tableName;
				if ( (tableName = TargetTable.Name) != null )
				{
					string value;
					IEnumerable<ISchemaProvider> tables;
					switch ( tableName )
					{
					// A TABLE_NAME filter is looked up directly without checking Hidden, so a
					// hidden table named explicitly is still returned; the unfiltered listing
					// leaves hidden tables out.
					case "SYS_TABLES":
						if ( filters.TryGetValue("TABLE_NAME", out value) )
							tables = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(value) };
						else
							tables = from dr in GetConnection().Parameters.GetNames()
								 where !dr.Hidden
								 select dr;
						return new JsonTokenArrayCursor(BuildTableRows(tables.ToArray()), ResultMapping, 0);
					// With TABLE_NAME, every field of that table is listed, hidden ones included;
					// without it, both hidden tables and hidden fields are skipped.
					case "SYS_COLUMNS":
						IEnumerable<ColumnMetadata> columns;
						if ( filters.TryGetValue("TABLE_NAME", out value) )
						{
							ISchemaProvider table = GetConnection().Parameters.GetColumn(value);
							columns = table.Fields;
						}
						else
						{
							columns = from dg in GetConnection().Parameters.GetNames()
								 where !dg.Hidden
								 from dh in dg.Fields
								 where !dh.Hidden
								 select dh;
						}
						// COLUMN_NAME is matched with ==, which is case-sensitive, unlike the
						// lookup of the filter key itself.
						if ( filters.TryGetValue("COLUMN_NAME", out value) )
							columns = (from dg in columns
								  where dg.Name == value
								  select dg);
						return new JsonTokenArrayCursor(BuildColumnRows(columns.ToArray()), ResultMapping, 0);
					case "SYS_TABLE_CONSTRAINTS":
						if ( filters.TryGetValue("TABLE_NAME", out value) )
							tables = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(value) };
						else
							tables = from di in GetConnection().Parameters.GetNames()
								 where !di.Hidden
								 select di;
						// An empty string means no name filter, because the Build methods test
						// names with IsNullOrEmpty.
						string constraintName = "";
						if ( filters.TryGetValue("CONSTRAINT_NAME", out value) )
							constraintName = value;
						// Code 0 means any kind, 1 primary key, 2 unique key and 3 foreign key.
						// The strings must match exactly; any other value leaves 0, so every kind
						// of constraint is returned.
						int constraintType = 0;
						if ( filters.TryGetValue("CONSTRAINT_TYPE", out value) )
							if ( value == "PRIMARY KEY" )
								constraintType = 1;
							else if ( value == "UNIQUE KEY" )
								constraintType = 2;
							else if ( value == "FOREIGN KEY" )
								constraintType = 3;
						return new JsonTokenArrayCursor(BuildTableConstraintRows(tables.ToArray(), constraintName, constraintType), ResultMapping, 0);
					// This view filters tables by OBJECT rather than TABLE_NAME, which matches the
					// column this view emits for the owning table.
					case "SYS_REFERENTIAL_CONSTRAINTS":
						if ( filters.TryGetValue("OBJECT", out value) )
							tables = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(value) };
						else
							tables = from dr in GetConnection().Parameters.GetNames()
								 where !dr.Hidden
								 select dr;
						string foreignKeyName = "", uniqueConstraintName = "", relatedObject = "";
						if ( filters.TryGetValue("CONSTRAINT_NAME", out value) )
							foreignKeyName = value;
						if ( filters.TryGetValue("UNIQUE_CONSTRAINT_NAME", out value) )
							uniqueConstraintName = value;
						if ( filters.TryGetValue("RELATED_OBJECT", out value) )
							relatedObject = value;
						return new JsonTokenArrayCursor(BuildReferentialConstraintRows(tables.ToArray(), foreignKeyName, uniqueConstraintName, relatedObject), ResultMapping, 0);
					case "SYS_KEY_COLUMN_USAGE":
						if ( filters.TryGetValue("TABLE_NAME", out value) )
						{
							tables = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(value) };
						}
						else
						{
							 tables = from dr in GetConnection().Parameters.GetNames()
								  where !dr.Hidden
								  select dr;
						}
						string keyConstraintName = "";
						if ( filters.TryGetValue("CONSTRAINT_NAME", out value) )
							keyConstraintName = value;
						return new JsonTokenArrayCursor(BuildKeyColumnUsageRows(tables.ToArray(), keyConstraintName), ResultMapping, 0);
					}
				}
				throw new InvalidOperationException(string.Format("Unsupported information schema object '{0}'.", TargetTable.Name));
			}

			
			/// <summary>
			/// One row per table, in input order. ALLOWED_OPERATIONS is a bitmask: create 1, update
			/// 2, delete 4. For example, a table that can be created and deleted but not updated
			/// gives 1 | 4 = 5.
			/// </summary>
			private Newtonsoft.Json.Linq.n[] BuildTableRows(ISchemaProvider[] tables)
			{
				Newtonsoft.Json.Linq.n[] rows = new Newtonsoft.Json.Linq.n[tables.Length];
				for ( int index = 0; index < tables.Length; index++ )
				{
					ISchemaProvider table = tables[index];
					Newtonsoft.Json.Linq.n row = new Newtonsoft.Json.Linq.n();
					row.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(table.Name));
					row.Add("TABLE_TYPE", Newtonsoft.Json.Linq.f.b("TABLE"));
					row.Add("CUSTOM", Newtonsoft.Json.Linq.f.a(table.Custom));
					row.Add("CAN_QUERY", Newtonsoft.Json.Linq.f.a(table.Queryable));
					int operations = 0;
					if ( table.Createable )
						operations |= 1;
					if ( table.Updateable )
						operations |= 2;
					if ( table.Deletable )
						operations |= 4;
					row.Add("ALLOWED_OPERATIONS", Newtonsoft.Json.Linq.f.a(operations));
					row.Add("API_NAME", Newtonsoft.Json.Linq.f.b(table.Name));
					rows[index] = row;
				}
				return rows;
			}

			
			/// <summary>
			/// One row per column, in input order; TABLE_NAME comes from the column's Parent, so
			/// the rows do not depend on how the columns were selected.
			/// </summary>
			private Newtonsoft.Json.Linq.n[] BuildColumnRows(ColumnMetadata[] columns)
			{
				Newtonsoft.Json.Linq.n[] rows = new Newtonsoft.Json.Linq.n[columns.Length];
				for ( int index = 0; index < columns.Length; index++ )
				{
					ColumnMetadata column = columns[index];
					Newtonsoft.Json.Linq.n row = new Newtonsoft.Json.Linq.n();
					row.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(column.Parent.Name));
					row.Add("COLUMN_NAME", Newtonsoft.Json.Linq.f.b(column.Name));
					// The 1-based position is found by comparing references against the parent's
					// Fields, so the third field gets 3. If the column is not among them, the row
					// has no ORDINAL_POSITION key.
					int position = 1;
					foreach ( ColumnMetadata field in column.Parent.Fields )
					{
						if ( ReferenceEquals(field, column) )
						{
							row.Add("ORDINAL_POSITION", Newtonsoft.Json.Linq.f.a(position));
							break;
						}
						position++;
					}
					row.Add("IS_NULLABLE", Newtonsoft.Json.Linq.f.b(column.Nullable ? "YES" : "NO"));
					row.Add("DATA_TYPE", Newtonsoft.Json.Linq.f.b(DbTypeMapper.c(column.DbType)));
					row.Add("DB_TYPE", Newtonsoft.Json.Linq.f.a((int)column.DbType));
					row.Add("NATIVE_TYPE", Newtonsoft.Json.Linq.f.a(column.NativeType));
					row.Add("CHARACTER_MAXIMUM_LENGTH", Newtonsoft.Json.Linq.f.a(column.Length));
					row.Add("NUMERIC_PRECISION", Newtonsoft.Json.Linq.f.a(column.Precision));
					row.Add("NUMERIC_SCALE", Newtonsoft.Json.Linq.f.a(column.Scale));
					row.Add("HAS_DEFAULT", Newtonsoft.Json.Linq.f.a(column.HasDefault));
					row.Add("COLUMN_DEFAULT", Newtonsoft.Json.Linq.f.b(column.DefaultValue));
					row.Add("IS_COMPUTED", Newtonsoft.Json.Linq.f.a(column.Computed));
					// True when the column is marked Unique, or when it is the only primary field
					// of its table. With a composite primary key of A and B, A reports false
					// unless A itself is Unique.
					row.Add("IS_UNIQUE", Newtonsoft.Json.Linq.f.a(column.Unique ? true : ((column.Primary && column.Parent.Fields.Where(j => j.Primary).Count() == 1) ? true : false)));
					// Columns use only bits 1 (create) and 2 (update); there is no delete bit at
					// column level.
					int operations = 0;
					if ( column.Createable )
						operations |= 1;
					if ( column.Updateable )
						operations |= 2;
					row.Add("ALLOWED_OPERATIONS", Newtonsoft.Json.Linq.f.a(operations));
					row.Add("API_NAME", Newtonsoft.Json.Linq.f.b(column.Name));
					row.Add("IS_REQUIRED", Newtonsoft.Json.Linq.f.b(column.Required ? "YES" : "NO"));
					rows[index] = row;
				}
				return rows;
			}

			/// <summary>
			/// Emits the primary and unique key rows of each table first, then, for kinds 0 and 3,
			/// one row per foreign key.
			/// </summary>
			private Newtonsoft.Json.Linq.n[] BuildTableConstraintRows(ISchemaProvider[] tables, string constraintName, int constraintType)
			{
				List<Newtonsoft.Json.Linq.n> rows = new List<Newtonsoft.Json.Linq.n>();
				for ( int index = 0; index < tables.Length; index++ )
				{
					ISchemaProvider table = tables[index];
					// Kind 3 skips the key section for every table through continue; kinds 0 to 2
					// go on to pick key columns.
					switch ( constraintType )
					{
					case 0:
					case 1:
					case 2:
						break;
					default:
						continue;
					}
					IEnumerable<ColumnMetadata> keyColumns;
					if ( constraintType == 1 )
						keyColumns = table.Fields.Where(i => i.Primary);
					else if ( constraintType == 2 )
						keyColumns = from h in table.Fields where h.Unique select h;
					else
						keyColumns = from g in table.Fields where g.Primary || g.Unique select g;
					if ( !string.IsNullOrEmpty(constraintName) )
						keyColumns = keyColumns.Where(k => string.Equals(k.UniqueKeyName, constraintName));
					// Columns are grouped by UniqueKeyName, so a key of two columns sharing one
					// name yields a single constraint row.
					foreach ( var keyGroup in keyColumns.GroupBy(k => k.UniqueKeyName, k => k) )
					{
						Newtonsoft.Json.Linq.n row = new Newtonsoft.Json.Linq.n();
						row.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(keyGroup.Key));
						row.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(table.Name));
						// A group is reported as PRIMARY KEY only when every column in it is
						// primary; a mixed group is reported as UNIQUE KEY.
						row.Add("CONSTRAINT_TYPE", Newtonsoft.Json.Linq.f.b((keyGroup.All(d => d.Primary)) ? "PRIMARY KEY" : "UNIQUE KEY"));
						row.Add("IS_DEFERRABLE", Newtonsoft.Json.Linq.f.b("NO"));
						row.Add("INITIALLY_DEFERRED", Newtonsoft.Json.Linq.f.b("NO"));
						rows.Add(row);
					}
				}
				if ( constraintType == 0 || constraintType == 3 )
				{
					// Foreign keys come from each chosen table's ParentRelations; TABLE_NAME is
					// taken from the key's Object rather than from the loop table.
					IEnumerable<IKey> foreignKeys = (from i in tables from j in i.ParentRelations select j);
					if ( !string.IsNullOrEmpty(constraintName) )
						foreignKeys = foreignKeys.Where(k => string.Equals(k.ForeignKeyName, constraintName));

					foreach ( var foreignKey in foreignKeys )
					{
						Newtonsoft.Json.Linq.n foreignKeyRow = new Newtonsoft.Json.Linq.n();
						foreignKeyRow.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(foreignKey.ForeignKeyName));
						foreignKeyRow.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(foreignKey.Object.Name));
						foreignKeyRow.Add("CONSTRAINT_TYPE", Newtonsoft.Json.Linq.f.b("FOREIGN KEY"));
						foreignKeyRow.Add("IS_DEFERRABLE", Newtonsoft.Json.Linq.f.b("NO"));
						foreignKeyRow.Add("INITIALLY_DEFERRED", Newtonsoft.Json.Linq.f.b("NO"));
						rows.Add(foreignKeyRow);
					}
				}
				return rows.ToArray();
			}
			/// <summary>
			/// The filters chain lazily as Where clauses and are evaluated only when the foreach
			/// enumerates the keys.
			/// </summary>
			private Newtonsoft.Json.Linq.n[] BuildReferentialConstraintRows(ISchemaProvider[] tables, string constraintName, string uniqueConstraintName, string relatedObject)
			{
				List<Newtonsoft.Json.Linq.n> rows = new List<Newtonsoft.Json.Linq.n>();
				IEnumerable<IKey> foreignKeys = (from i in tables from j in i.ParentRelations select j);
				if ( !string.IsNullOrEmpty(constraintName) )
					foreignKeys = foreignKeys.Where(k => string.Equals(k.ForeignKeyName, constraintName));
				if ( !string.IsNullOrEmpty(uniqueConstraintName) )
					foreignKeys = foreignKeys.Where(k => k.Object.Metadata.Contains(k.RelatedObject) && k.Object.Metadata.GetColumn(k.RelatedObject).HasTable(k.RelatedField) && string.Equals(k.Object.Metadata.GetColumn(k.RelatedObject).GetTable(k.RelatedField).UniqueKeyName, uniqueConstraintName));
				if ( !string.IsNullOrEmpty(relatedObject) )
					foreignKeys = foreignKeys.Where(k => string.Equals(k.RelatedObject, relatedObject));
				foreach ( var foreignKey in foreignKeys )
				{
					Newtonsoft.Json.Linq.n row = new Newtonsoft.Json.Linq.n();
					row.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(foreignKey.ForeignKeyName));
					// The same existence check guards row creation, so a key whose related object
					// or field cannot be resolved produces no row even without filters.
					if ( foreignKey.Object.Metadata.Contains(foreignKey.RelatedObject) && foreignKey.Object.Metadata.GetColumn(foreignKey.RelatedObject).HasTable(foreignKey.RelatedField) )
					{
						row.Add("UNIQUE_CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(foreignKey.Object.Metadata.GetColumn(foreignKey.RelatedObject).GetTable(foreignKey.RelatedField).UniqueKeyName));
						row.Add("OBJECT", Newtonsoft.Json.Linq.f.b(foreignKey.Object.Name));
						row.Add("FIELD", Newtonsoft.Json.Linq.f.b(foreignKey.Field.Name));
						row.Add("RELATED_OBJECT", Newtonsoft.Json.Linq.f.b(foreignKey.RelatedObject));
						row.Add("RELATED_FIELD", Newtonsoft.Json.Linq.f.b(foreignKey.RelatedField));
						row.Add("MATCH_OPTION", Newtonsoft.Json.Linq.f.b("NONE"));
						row.Add("UPDATE_RULE", Newtonsoft.Json.Linq.f.b("NO ACTION"));
						// UPDATE_RULE is always NO ACTION; DELETE_RULE is CASCADE only when the
						// key has CascadeDelete set.
						row.Add("DELETE_RULE", Newtonsoft.Json.Linq.f.b((foreignKey.CascadeDelete) ? "CASCADE" : "NO ACTION"));
						rows.Add(row);
					}
				}
				return rows.ToArray();
			}

			
			/// <summary>
			/// Emits one row per key column of each table, then one row per foreign key of those
			/// tables.
			/// </summary>
			private Newtonsoft.Json.Linq.n[] BuildKeyColumnUsageRows(ISchemaProvider[] tables, string constraintName)
			{
				List<Newtonsoft.Json.Linq.n> rows = new List<Newtonsoft.Json.Linq.n>();
				for ( int index = 0; index < tables.Length; index++ )
				{
					ISchemaProvider table = tables[index];
					IEnumerable<ColumnMetadata> keyColumns = from g in table.Fields where g.Primary || g.Unique select g;
					// With a constraint name, the selection is rebuilt from all of the table's
					// Fields that have that UniqueKeyName; it does not narrow the
					// primary-or-unique set built on the previous line.
					if ( !string.IsNullOrEmpty(constraintName) )
						keyColumns = table.Fields.Where(k => string.Equals(k.UniqueKeyName, constraintName));
					foreach ( var keyGroup in keyColumns.GroupBy(k => k.UniqueKeyName, k => k) )
					{
						// Positions restart at 1 for each group and follow the fields' order
						// within the group. A key over X then Y gives X = 1 and Y = 2.
						int position = 1;
						foreach ( var field in keyGroup )
						{
							Newtonsoft.Json.Linq.n row = new Newtonsoft.Json.Linq.n();
							row.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(keyGroup.Key));
							row.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(table.Name));
							row.Add("COLUMN_NAME", Newtonsoft.Json.Linq.f.b(field.Name));
							row.Add("ORDINAL_POSITION", Newtonsoft.Json.Linq.f.a(position));
							rows.Add(row);
							position++;
						}
					}
				}
				// Each foreign key exposes a single Field, so every foreign-key row has position
				// 1.
				IEnumerable<IKey> foreignKeys = (from h in tables from i in h.ParentRelations select i);
				if ( !string.IsNullOrEmpty(constraintName) )
					foreignKeys = foreignKeys.Where(k => string.Equals(k.ForeignKeyName, constraintName));
				foreach ( var foreignKey in foreignKeys )
				{
					Newtonsoft.Json.Linq.n foreignKeyRow = new Newtonsoft.Json.Linq.n();
					foreignKeyRow.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(foreignKey.ForeignKeyName));
					foreignKeyRow.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(foreignKey.Object.Name));
					foreignKeyRow.Add("COLUMN_NAME", Newtonsoft.Json.Linq.f.b(foreignKey.Field.Name));
					foreignKeyRow.Add("ORDINAL_POSITION", Newtonsoft.Json.Linq.f.a(1));
					rows.Add(foreignKeyRow);
				}
				return rows.ToArray();

			}

			/// <summary>
			/// Recurses through AND and OR nodes into both sides. Every other binary is read as a
			/// column on the left and a value on the right, which the rewriter guarantees by
			/// swapping sides. The first value for a column is kept: A = 1 AND A = 2 records 1. Any
			/// node that is not binary throws.
			/// </summary>
			internal void CollectFilterConditions(SqlNode node)
			{
				if ( IsLogicalOperation(node) )
				{
					CollectFilterConditions(((SqlBinary)node).Left);
					CollectFilterConditions(((SqlBinary)node).Right);
					return;
				}
				if ( node.Type == SqlNodeType.Binary )
				{
					SqlBinary binary = (SqlBinary)node;
					string columnName = ((SqlColumn)binary.Left).Name;
					if ( filterValues.ContainsKey(columnName) )
					{
						return;
					}
					filterValues.Add(columnName, (object)binary.Right);
					return;
				}
				throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", ((object)node.Type).ToString()));
			}

			/// <summary>
			/// True only for binary nodes whose operation is And or Or; the other comparison
			/// operators are handled as leaf conditions.
			/// </summary>
			private static bool IsLogicalOperation(SqlNode node)
			{
				if ( node.Type == SqlNodeType.Binary )
					if ( ((SqlBinary)node).Operation == BinaryOperation.And || ((SqlBinary)node).Operation == BinaryOperation.Or )
						return true;
				return false;
			}
			/// <summary>
			/// Expression columns are skipped. A column whose table name differs from the target is
			/// resolved through table.Metadata. The collection is sealed once it is filled.
			/// </summary>
			protected override ColumnInfoCollection BuildReturning(ISchemaProvider table, SqlSelect statement)
			{
				ColumnInfoCollection columns = new ColumnInfoCollection();
				for ( int i = 0; i < statement.Columns.Count; i++ )
					if ( !statement.Columns[i].IsExpression )
					{
                        ColumnInfo column;
						if (statement.Columns[i].TableName == table.Name)
							column = TypeMapper.BuildResultColumn(table, statement.Columns[i]);
						else
							column = TypeMapper.BuildResultColumn(table.Metadata.GetColumn(statement.Columns[i].TableName), statement.Columns[i]);
						columns.Add(column);
					}
				columns.Seal();
				return columns;
			}
		}
		/// <summary>
		/// Copies a select into a new tree and returns null as soon as anything is unsupported;
		/// that null propagates up to VisitSelect and from there to RewriteSelect. It keeps only
		/// one table, plain columns, and equalities between a filterable column and a constant or
		/// parameter, joined by AND.
		/// </summary>
		private sealed class FilterPushdownRewriter
			: SqlRewriter
		{
			/// <summary>
			/// Metadata source used to look up the FROM table; table is set by VisitSelect before
			/// the WHERE is visited, and VisitBinary reads it.
			/// </summary>
			private IColumnCollection columns;
			private ISchemaProvider table;
			/// <summary>
			/// Names of the columns that already have a condition, so that a second condition on
			/// the same column rejects the statement.
			/// </summary>
			private List<string> filteredColumns;
			internal FilterPushdownRewriter(IColumnCollection metadata)
			{
				columns = metadata;
				this.filteredColumns = new List<string>();
			}

			
			/// <summary>
			/// Clears the per-statement state so the rewriter can take another statement; the
			/// metadata source is kept.
			/// </summary>
			internal void Reset()
			{
				this.table = null;
				this.filteredColumns = new List<string>();
			}

			
			public override void Dispose()
			{
				columns = null;
				this.table = null;
				this.filteredColumns = null;
			}

			
			/// <summary>
			/// Any of these clauses rejects the statement, because the row builder cannot evaluate
			/// them. The copy is built in a fixed order: FROM, then the columns, then WHERE,
			/// because visiting the WHERE needs table.
			/// </summary>
			internal override SqlNode VisitSelect(SqlSelect statement)
			{
				if ( statement.Limit != null )
					return null;
				if ( statement.GroupBy != null )
					return null;
				if ( statement.Having != null )
					return null;
				if ( statement.IsDistinct )
					return null;
				if ( statement.Scoped )
					return null;
				if ( statement.OrderBy != null )
					return null;
				SqlSelect cw = new SqlSelect();
				// Joins and unions visit to null, and any other node fails the as-cast, so only a
				// single table passes.
				cw.From = Visit(statement.From) as SqlTable;
				if ( cw.From == null )
					return null;
				table = columns.GetColumn(((SqlTable)cw.From).Name);
				for ( int cx = 0; cx < statement.Columns.Count; cx++ )
				{
					SqlColumn cy = statement.Columns[cx];
					cy = Visit(cy) as SqlColumn;
					if ( cy == null )
						return null;
					cw.AddColumn(cy);
				}
				if ( statement.Where != null )
				{
					// A WHERE on a table that does not allow filtering rejects the statement, even
					// if every condition in it is otherwise valid.
					if ( !table.Filtrable )
						return null;
					cw.Where = Visit(statement.Where);
					if ( cw.Where == null )
						return null;
				}
				return cw;
			}

			
			/// <summary>
			/// Nodes whose Type is not Table are rejected even when they are SqlTable instances;
			/// only the name and alias are copied.
			/// </summary>
			internal override SqlNode VisitTable(SqlTable expr)
			{
				if ( expr.Type != SqlNodeType.Table )
					return null;
				SqlTable cw = new SqlTable();
				cw.Name = expr.Name;
				cw.Alias = expr.Alias;
				return cw;
			}

			
			/// <summary>
			/// Computed columns are rejected; plain columns go through the base copy.
			/// </summary>
			internal override SqlNode VisitColumn(SqlColumn expr)
			{
				if ( expr.IsExpression )
					return null;
				return (SqlColumn)base.VisitColumn(expr);
			}

			
			internal override SqlNode VisitOrderItem(OrderItem node)
			{
				return null;
			}

			
			/// <summary>
			/// Fresh copies of the leaves keep the rewritten tree from sharing nodes with the input
			/// statement.
			/// </summary>
			internal override SqlNode VisitConstant(SqlConstant expr)
			{
				SqlConstant cw = new SqlConstant();
				cw.Value = expr.Value;
				cw.ValueType = expr.ValueType;
				return cw;
			}

			
			/// <summary>
			/// The name is kept because ReadResult looks up the parameter value by this name at
			/// execution.
			/// </summary>
			internal override SqlNode VisitParameter(SqlParameter expr)
			{
				SqlParameter cw = new SqlParameter();
				cw.Name = expr.Name;
				cw.DataType = expr.DataType;
				return cw;
			}

			
			internal override SqlNode VisitNull(SqlNull expr)
			{
				return (SqlNull)expr.Clone();
			}

			
			/// <summary>
			/// Arithmetic is rejected. Nested binaries are accepted only under AND: A = 'x' AND B =
			/// 'y' passes, while A = 'x' OR B = 'y' returns null. LIKE, IN, unary and unknown
			/// left-hand sides are rejected.
			/// </summary>
			internal override SqlNode VisitBinary(SqlBinary expr)
			{
				if ( expr.IsArithmetic )
					return null;
				SqlNodeType cw = expr.Left.Type;
				SqlNodeType cx = expr.Right.Type;
				
				SqlNode cz, da;
				switch ( cw )
				{
					case SqlNodeType.Unary:
					case SqlNodeType.Like:
					case SqlNodeType.In:
						return null;
					case SqlNodeType.Binary:
						if ( cx != SqlNodeType.Binary || expr.Operation != BinaryOperation.And )
							return null;
						 cz = Visit(expr.Left);
						 da = Visit(expr.Right);
						if ( cz == null || da == null )
							return null;
						break;
					case SqlNodeType.Column:
						if ( cx != SqlNodeType.Constant && cx != SqlNodeType.Parameter )
							return null;
						SqlColumn db = (SqlColumn)expr.Left;
						ColumnMetadata dc = table.GetTable(db.Name);
						// Filtering the same column twice, as in TABLE_NAME = 'A' AND TABLE_NAME =
						// 'B', rejects the whole statement.
						if ( filteredColumns.Contains(dc.Name) )
							return null;
						if ( !dc.Filterable )
							return null;
						if ( expr.Operation != BinaryOperation.Equals )
							return null;
						cz = Visit(expr.Left);
						if ( cz == null )
							return null;
						da = Visit(expr.Right);
						if ( da == null )
							return null;
						// The column is recorded only after both sides have been copied, so a
						// failed copy does not block a later condition.
						filteredColumns.Add(dc.Name);
						break;
					case SqlNodeType.Constant:
					case SqlNodeType.Parameter:
						if ( cx != SqlNodeType.Column )
							return null;
						SqlColumn de = (SqlColumn)expr.Right;
						ColumnMetadata df = table.GetTable(de.Name);
						if ( filteredColumns.Contains(df.Name) )
							return null;
						if ( !df.Filterable )
							return null;
						if ( expr.Operation != BinaryOperation.Equals )
							return null;
						// The sides are swapped so the column ends up on the left and the value on
						// the right, which is the order CollectFilterConditions expects. The same
						// filterability, operator and single-use checks apply as for a column first.
						cz = Visit(expr.Right);
						if ( cz == null )
							return null;
						da = Visit(expr.Left);
						if ( da == null )
							return null;
						filteredColumns.Add(df.Name);
						break;
					default:
						return null;
				}
				// The new node keeps the original operation with the copied sides, column first.
				SqlBinary dd = new SqlBinary();
				dd.Operation = expr.Operation;
				dd.Left = cz;
				dd.Right = da;
				return dd;
			}

			
			/// <summary>
			/// LIKE, unary, IN, BETWEEN, joins, unions, CASE, EXISTS, aggregates and LIMIT all
			/// return null, so any of them anywhere in the statement rejects it.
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
		}
	}
}
