using System;
using System.Collections.Generic;
using Devart.Data.Expressions;
using System.Linq;

namespace Devart.Data
{
	
	/// <summary>
	/// Answers queries against the SYS_* information schema objects by building the rows in memory
	/// from connection metadata. Only simple selects are pushed down, as decided by
	/// FilterPushdownRewriter.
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
		protected override IDataReaderCore BuildSelectCommand(SqlSelect statement)
		{
			return new InformationSchemaRowBuilder(base.GetConnection(), statement);
		}
		/// <summary>
		/// The rewriter returns null for any select it cannot push down, so the cast result may be
		/// null.
		/// </summary>
		protected override SqlSelect RewriteSelect(SqlSelect statement)
		{
			T0 connection = base.GetConnection();
			using ( FilterPushdownRewriter rewriter = new FilterPushdownRewriter(connection.Connection) )
			{
				return (SqlSelect)statement.Accept(rewriter);
			}
		}
		protected override SqlSelect RewriteTempSelect(SqlSelect statement)
		{
			// The copy keeps only the source and the column list. Ordering, grouping, distinct,
			// limit and filter are all stripped from it.
			SqlSelect copy = (SqlSelect)statement.Clone();
			copy.OrderBy = null;
			copy.GroupBy = null;
			copy.Having = null;
			copy.IsDistinct = false;
			copy.Limit = null;
			copy.Where = null;
			return copy;
		}

		protected class InformationSchemaRowBuilder
			: StatementExecutorBase<T0, string, SqlSelect>
		{
			private Dictionary<string, object> filterValues;
			public InformationSchemaRowBuilder(T0 command, SqlSelect statement)
				: base(command, statement)
			{
			}
			protected override ISchemaProvider ResolveTable(SqlSelect statement)
			{
				SqlTable table = (SqlTable)statement.From;
				return GetConnection().Connection.GetColumn(table.Name);
			}

			
			protected override string CreateResult(SqlSelect statement, IParameterCollection parameters)
			{
				// Filter keys are matched case-insensitively. The dictionary is rebuilt on every
				// call, so filters never carry over between executions.
				filterValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				if (statement.Where != null)
					CollectFilterConditions(statement.Where);
				return TargetTable.Name;
			}

			
			protected override IDataRecordReader ReadResult(IParameterCollection parameters)
			{
				Dictionary<string, string> filters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				// Parameter values are read from the collection passed at read time, not at
				// prepare time. Every filter value, constant or parameter, is compared as its
				// ToString() form.
				foreach ( KeyValuePair<string, object> filter in filterValues )
					if ( ((SqlNode)filter.Value).Type == SqlNodeType.Parameter )
						filters.Add(filter.Key, parameters[((SqlParameter)filter.Value).Name].Value.ToString());
					else
						filters.Add(filter.Key, ((SqlConstant)filter.Value).Value.ToString());
				return BuildReader(filters);
			}

			
			private IDataRecordReader BuildReader(Dictionary<string, string> filters)
			{
				string cy;
				// Any object name other than the five SYS_* names falls through to the exception
				// below.
				if ( (cy = TargetTable.Name) != null )
				{
					string cw;
					IEnumerable<ISchemaProvider> db;
					switch ( cy )
					{
					case "SYS_TABLES":
						// With a TABLE_NAME filter only that one table is listed, hidden or not.
						// Without it, every non-hidden table is listed.
						if ( filters.TryGetValue("TABLE_NAME", out cw) )
							db = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(cw) };
						else
							db = from dr in GetConnection().Parameters.GetNames()
								 where !dr.Hidden
								 select dr;
						return new JsonTokenArrayCursor(BuildTableRows(db.ToArray()), ResultMapping, 0);
					case "SYS_COLUMNS":
						IEnumerable<ColumnMetadata> df;
						if ( filters.TryGetValue("TABLE_NAME", out cw) )
						{
							ISchemaProvider de = GetConnection().Parameters.GetColumn(cw);
							df = de.Fields;
						}
						else
						{
							df = from dg in GetConnection().Parameters.GetNames()
								 where !dg.Hidden
								 from dh in dg.Fields
								 where !dh.Hidden
								 select dh;
						}
						// COLUMN_NAME is matched case-sensitively here, unlike the filter keys.
						if ( filters.TryGetValue("COLUMN_NAME", out cw) )
							df = (from dg in df
								  where dg.Name == cw
								  select dg);
						return new JsonTokenArrayCursor(BuildColumnRows(df.ToArray()), ResultMapping, 0);
					case "SYS_TABLE_CONSTRAINTS":
						if ( filters.TryGetValue("TABLE_NAME", out cw) )
							db = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(cw) };
						else
							db = from di in GetConnection().Parameters.GetNames()
								 where !di.Hidden
								 select di;
						// An empty string means "no filter", because the row builders test with
						// IsNullOrEmpty.
						string dl = "";
						if ( filters.TryGetValue("CONSTRAINT_NAME", out cw) )
							dl = cw;
						int dm = 0;
						// Constraint type codes: 0 = any, 1 = primary, 2 = unique, 3 = foreign. An
						// unrecognised type string leaves 0, so every type is returned.
						if ( filters.TryGetValue("CONSTRAINT_TYPE", out cw) )
							if ( cw == "PRIMARY KEY" )
								dm = 1;
							else if ( cw == "UNIQUE KEY" )
								dm = 2;
							else if ( cw == "FOREIGN KEY" )
								dm = 3;
						return new JsonTokenArrayCursor(BuildTableConstraintRows(db.ToArray(), dl, dm), ResultMapping, 0);
					case "SYS_REFERENTIAL_CONSTRAINTS":
						if ( filters.TryGetValue("OBJECT", out cw) )
							db = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(cw) };
						else
							db = from dr in GetConnection().Parameters.GetNames()
								 where !dr.Hidden
								 select dr;
						string dr1 = "", ds = "", dt = "";
						if ( filters.TryGetValue("CONSTRAINT_NAME", out cw) )
							dr1 = cw;
						if ( filters.TryGetValue("UNIQUE_CONSTRAINT_NAME", out cw) )
							ds = cw;
						if ( filters.TryGetValue("RELATED_OBJECT", out cw) )
							dt = cw;
						return new JsonTokenArrayCursor(BuildReferentialConstraintRows(db.ToArray(), dr1, ds, dt), ResultMapping, 0);
					case "SYS_KEY_COLUMN_USAGE":
						if ( filters.TryGetValue("TABLE_NAME", out cw) )
						{
							db = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(cw) };
						}
						else
						{
							 db = from dr in GetConnection().Parameters.GetNames()
								  where !dr.Hidden
								  select dr;
						}
						string dy = "";
						if ( filters.TryGetValue("CONSTRAINT_NAME", out cw) )
							dy = cw;
						return new JsonTokenArrayCursor(BuildKeyColumnUsageRows(db.ToArray(), dy), ResultMapping, 0);
					}
				}
				throw new InvalidOperationException(string.Format("Unsupported information schema object '{0}'.", TargetTable.Name));
			}

			
			private Newtonsoft.Json.Linq.n[] BuildTableRows(ISchemaProvider[] tables)
			{
				Newtonsoft.Json.Linq.n[] cw = new Newtonsoft.Json.Linq.n[tables.Length];
				for ( int cx = 0; cx < tables.Length; cx++ )
				{
					ISchemaProvider cy = tables[cx];
					Newtonsoft.Json.Linq.n cz = new Newtonsoft.Json.Linq.n();
					cz.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(cy.Name));
					cz.Add("TABLE_TYPE", Newtonsoft.Json.Linq.f.b("TABLE"));
					cz.Add("CUSTOM", Newtonsoft.Json.Linq.f.a(cy.Custom));
					cz.Add("CAN_QUERY", Newtonsoft.Json.Linq.f.a(cy.Queryable));
					// Permission bit flags: create = 1, update = 2, delete = 4. For example, a
					// table that is creatable and deletable reports 5.
					int da = 0;
					if ( cy.Createable )
						da |= 1;
					if ( cy.Updateable )
						da |= 2;
					if ( cy.Deletable )
						da |= 4;
					cz.Add("ALLOWED_OPERATIONS", Newtonsoft.Json.Linq.f.a(da));
					cz.Add("API_NAME", Newtonsoft.Json.Linq.f.b(cy.Name));
					cw[cx] = cz;
				}
				return cw;
			}

			
			private Newtonsoft.Json.Linq.n[] BuildColumnRows(ColumnMetadata[] columns)
			{
				Newtonsoft.Json.Linq.n[] cw = new Newtonsoft.Json.Linq.n[columns.Length];
				for ( int cx = 0; cx < columns.Length; cx++ )
				{
					ColumnMetadata cy = columns[cx];
					Newtonsoft.Json.Linq.n cz = new Newtonsoft.Json.Linq.n();
					cz.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(cy.Parent.Name));
					cz.Add("COLUMN_NAME", Newtonsoft.Json.Linq.f.b(cy.Name));
					// ORDINAL_POSITION is 1-based and comes from the column's position by
					// reference in its parent's Fields. For example, the third field gets 3.
					int da = 1;
					foreach ( ColumnMetadata dc in cy.Parent.Fields )
					{
						if ( ReferenceEquals(dc, cy) )
						{
							cz.Add("ORDINAL_POSITION", Newtonsoft.Json.Linq.f.a(da));
							break;
						}
						da++;
					}
					cz.Add("IS_NULLABLE", Newtonsoft.Json.Linq.f.b(cy.Nullable ? "YES" : "NO"));
					cz.Add("DATA_TYPE", Newtonsoft.Json.Linq.f.b(DbTypeMapper.c(cy.DbType)));
					cz.Add("DB_TYPE", Newtonsoft.Json.Linq.f.a((int)cy.DbType));
					cz.Add("NATIVE_TYPE", Newtonsoft.Json.Linq.f.a(cy.NativeType));
					cz.Add("CHARACTER_MAXIMUM_LENGTH", Newtonsoft.Json.Linq.f.a(cy.Length));
					cz.Add("NUMERIC_PRECISION", Newtonsoft.Json.Linq.f.a(cy.Precision));
					cz.Add("NUMERIC_SCALE", Newtonsoft.Json.Linq.f.a(cy.Scale));
					cz.Add("HAS_DEFAULT", Newtonsoft.Json.Linq.f.a(cy.HasDefault));
					cz.Add("COLUMN_DEFAULT", Newtonsoft.Json.Linq.f.b(cy.DefaultValue));
					cz.Add("IS_COMPUTED", Newtonsoft.Json.Linq.f.a(cy.Computed));
					// A column counts as unique if it is marked Unique. It also counts if it is
					// the only primary column of its table, since a single-column primary key is
					// unique by itself. Columns in a composite primary key do not qualify this
					// way.
					cz.Add("IS_UNIQUE", Newtonsoft.Json.Linq.f.a(cy.Unique ? true : ((cy.Primary && cy.Parent.Fields.Where(j => j.Primary).Count() == 1) ? true : false)));
					// Columns use only the create (1) and update (2) bits. There is no delete bit
					// at column level.
					int dd = 0;
					if ( cy.Createable )
						dd |= 1;
					if ( cy.Updateable )
						dd |= 2;
					cz.Add("ALLOWED_OPERATIONS", Newtonsoft.Json.Linq.f.a(dd));
					cz.Add("API_NAME", Newtonsoft.Json.Linq.f.b(cy.Name));
					cz.Add("IS_REQUIRED", Newtonsoft.Json.Linq.f.b(cy.Required ? "YES" : "NO"));
					cw[cx] = cz;
				}
				return cw;
			}

			private Newtonsoft.Json.Linq.n[] BuildTableConstraintRows(ISchemaProvider[] tables, string constraintName, int constraintType)
			{
				List<Newtonsoft.Json.Linq.n> cz = new List<Newtonsoft.Json.Linq.n>();
				for ( int da = 0; da < tables.Length; da++ )
				{
					ISchemaProvider db = tables[da];
					// Code 3 (foreign only) skips the primary and unique rows entirely. Codes 0, 1
					// and 2 continue below.
					switch ( constraintType )
					{
					case 0:
					case 1:
					case 2:
						break;
					default:
						continue;
					}
					IEnumerable<ColumnMetadata> dc;
					if ( constraintType == 1 )
						dc = db.Fields.Where(i => i.Primary);
					else if ( constraintType == 2 )
						dc = from h in db.Fields where h.Unique select h;
					else
						dc = from g in db.Fields where g.Primary || g.Unique select g;
					if ( !string.IsNullOrEmpty(constraintName) )
						dc = dc.Where(k => string.Equals(k.UniqueKeyName, constraintName));
					// Columns that share a UniqueKeyName form one constraint row.
					foreach ( var de in dc.GroupBy(k => k.UniqueKeyName, k => k) )
					{
						Newtonsoft.Json.Linq.n df = new Newtonsoft.Json.Linq.n();
						df.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(de.Key));
						df.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(db.Name));
						// A group is reported as PRIMARY KEY only if every member is primary.
						// Otherwise it is UNIQUE KEY.
						df.Add("CONSTRAINT_TYPE", Newtonsoft.Json.Linq.f.b((de.All(d => d.Primary)) ? "PRIMARY KEY" : "UNIQUE KEY"));
						df.Add("IS_DEFERRABLE", Newtonsoft.Json.Linq.f.b("NO"));
						df.Add("INITIALLY_DEFERRED", Newtonsoft.Json.Linq.f.b("NO"));
						cz.Add(df);
					}
				}
				// Foreign-key rows come from each table's ParentRelations and are added only for
				// codes 0 and 3.
				if ( constraintType == 0 || constraintType == 3 )
				{
					IEnumerable<IKey> dg = (from i in tables from j in i.ParentRelations select j);
					if ( !string.IsNullOrEmpty(constraintName) )
						dg = dg.Where(k => string.Equals(k.ForeignKeyName, constraintName));

					foreach ( var di in dg )
					{
						Newtonsoft.Json.Linq.n dj = new Newtonsoft.Json.Linq.n();
						dj.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(di.ForeignKeyName));
						dj.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(di.Object.Name));
						dj.Add("CONSTRAINT_TYPE", Newtonsoft.Json.Linq.f.b("FOREIGN KEY"));
						dj.Add("IS_DEFERRABLE", Newtonsoft.Json.Linq.f.b("NO"));
						dj.Add("INITIALLY_DEFERRED", Newtonsoft.Json.Linq.f.b("NO"));
						cz.Add(dj);
					}
				}
				return cz.ToArray();
			}
			private Newtonsoft.Json.Linq.n[] BuildReferentialConstraintRows(ISchemaProvider[] tables, string constraintName, string uniqueConstraintName, string relatedObject)
			{
				List<Newtonsoft.Json.Linq.n> cx = new List<Newtonsoft.Json.Linq.n>();
				IEnumerable<IKey> cy = (from i in tables from j in i.ParentRelations select j);
				if ( !string.IsNullOrEmpty(constraintName) )
					cy = cy.Where(k => string.Equals(k.ForeignKeyName, constraintName));
				if ( !string.IsNullOrEmpty(uniqueConstraintName) )
					cy = cy.Where(k => k.Object.Metadata.Contains(k.RelatedObject) && k.Object.Metadata.GetColumn(k.RelatedObject).HasTable(k.RelatedField) && string.Equals(k.Object.Metadata.GetColumn(k.RelatedObject).GetTable(k.RelatedField).UniqueKeyName, uniqueConstraintName));
				if ( !string.IsNullOrEmpty(relatedObject) )
					cy = cy.Where(k => string.Equals(k.RelatedObject, relatedObject));
				foreach ( var da in cy )
				{
					Newtonsoft.Json.Linq.n db = new Newtonsoft.Json.Linq.n();
					db.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(da.ForeignKeyName));
					// A relation is emitted only when its related object and related field both
					// exist in the metadata. Otherwise the row is skipped.
					if ( da.Object.Metadata.Contains(da.RelatedObject) && da.Object.Metadata.GetColumn(da.RelatedObject).HasTable(da.RelatedField) )
					{
						db.Add("UNIQUE_CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(da.Object.Metadata.GetColumn(da.RelatedObject).GetTable(da.RelatedField).UniqueKeyName));
						db.Add("OBJECT", Newtonsoft.Json.Linq.f.b(da.Object.Name));
						db.Add("FIELD", Newtonsoft.Json.Linq.f.b(da.Field.Name));
						db.Add("RELATED_OBJECT", Newtonsoft.Json.Linq.f.b(da.RelatedObject));
						db.Add("RELATED_FIELD", Newtonsoft.Json.Linq.f.b(da.RelatedField));
						db.Add("MATCH_OPTION", Newtonsoft.Json.Linq.f.b("NONE"));
						db.Add("UPDATE_RULE", Newtonsoft.Json.Linq.f.b("NO ACTION"));
						db.Add("DELETE_RULE", Newtonsoft.Json.Linq.f.b((da.CascadeDelete) ? "CASCADE" : "NO ACTION"));
						cx.Add(db);
					}
				}
				return cx.ToArray();
			}

			
			private Newtonsoft.Json.Linq.n[] BuildKeyColumnUsageRows(ISchemaProvider[] tables, string constraintName)
			{
				List<Newtonsoft.Json.Linq.n> cy = new List<Newtonsoft.Json.Linq.n>();
				for ( int cz = 0; cz < tables.Length; cz++ )
				{
					ISchemaProvider da = tables[cz];
					IEnumerable<ColumnMetadata> db = from g in da.Fields where g.Primary || g.Unique select g;
					// When a constraint name is given, it is matched against every field's
					// UniqueKeyName, not only primary or unique fields.
					if ( !string.IsNullOrEmpty(constraintName) )
						db = da.Fields.Where(k => string.Equals(k.UniqueKeyName, constraintName));
					foreach ( var de in db.GroupBy(k => k.UniqueKeyName, k => k) )
					{
						// Ordinal positions restart at 1 for each key group, following field order
						// within the group.
						int df = 1;
						foreach ( var dg in de )
						{
							Newtonsoft.Json.Linq.n dh = new Newtonsoft.Json.Linq.n();
							dh.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(de.Key));
							dh.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(da.Name));
							dh.Add("COLUMN_NAME", Newtonsoft.Json.Linq.f.b(dg.Name));
							dh.Add("ORDINAL_POSITION", Newtonsoft.Json.Linq.f.a(df));
							cy.Add(dh);
							df++;
						}
					}
				}
				// Each foreign key is treated as a single column, so its position is always 1.
				IEnumerable<IKey> di = (from h in tables from i in h.ParentRelations select i);
				if ( !string.IsNullOrEmpty(constraintName) )
					di = di.Where(k => string.Equals(k.ForeignKeyName, constraintName));
				foreach ( var dj in di )
				{
					Newtonsoft.Json.Linq.n dk = new Newtonsoft.Json.Linq.n();
					dk.Add("CONSTRAINT_NAME", Newtonsoft.Json.Linq.f.b(dj.ForeignKeyName));
					dk.Add("TABLE_NAME", Newtonsoft.Json.Linq.f.b(dj.Object.Name));
					dk.Add("COLUMN_NAME", Newtonsoft.Json.Linq.f.b(dj.Field.Name));
					dk.Add("ORDINAL_POSITION", Newtonsoft.Json.Linq.f.a(1));
					cy.Add(dk);
				}
				return cy.ToArray();

			}

			/// <summary>
			/// And and Or nodes are both descended into. Every leaf comparison is recorded as a
			/// column-to-value filter.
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
					// The rewriter always puts the column on the left, even when the query wrote
					// the value first. That is why this cast holds.
					string columnName = ((SqlColumn)binary.Left).Name;
					// If a column appears twice, the first condition wins and later ones are
					// ignored.
					if ( filterValues.ContainsKey(columnName) )
					{
						return;
					}
					filterValues.Add(columnName, (object)binary.Right);
					return;
				}
				// Any other node kind reaching here means the condition was not produced by the
				// pushdown rewriter.
				throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", ((object)node.Type).ToString()));
			}

			private static bool IsLogicalOperation(SqlNode node)
			{
				if ( node.Type == SqlNodeType.Binary )
					if ( ((SqlBinary)node).Operation == BinaryOperation.And || ((SqlBinary)node).Operation == BinaryOperation.Or )
						return true;
				return false;
			}
			protected override ColumnInfoCollection BuildReturning(ISchemaProvider table, SqlSelect statement)
			{
				ColumnInfoCollection columns = new ColumnInfoCollection();
				for ( int i = 0; i < statement.Columns.Count; i++ )
					if ( !statement.Columns[i].IsExpression )
					{
                        ColumnInfo column;
						// Columns qualified with another table name are typed against that table's
						// metadata.
						if (statement.Columns[i].TableName == table.Name)
							column = TypeMapper.BuildResultColumn(table, statement.Columns[i]);
						else
							column = TypeMapper.BuildResultColumn(table.Metadata.GetColumn(statement.Columns[i].TableName), statement.Columns[i]);
						columns.Add(column);
					}
				// The collection is sealed, so it cannot change after it is returned.
				columns.Seal();
				return columns;
			}
		}
		/// <summary>
		/// Copies a select into a fresh tree only when every part can be answered here. Any null
		/// from a Visit method means the whole query is not pushed down.
		/// </summary>
		private sealed class FilterPushdownRewriter
			: SqlRewriter
		{
			private IColumnCollection columns;
			private ISchemaProvider table;
			private List<string> filteredColumns;
			internal FilterPushdownRewriter(IColumnCollection metadata)
			{
				columns = metadata;
				this.filteredColumns = new List<string>();
			}

			
			/// <summary>
			/// Clears per-statement state so one instance can rewrite another select.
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

			
			internal override SqlNode VisitSelect(SqlSelect statement)
			{
				// Limit, grouping, having, distinct, scoped selects and ordering all block
				// pushdown.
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
				cw.From = Visit(statement.From) as SqlTable;
				if ( cw.From == null )
					return null;
				// The table must be resolved before the filter is visited, because VisitBinary
				// looks up columns on it.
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
					// A filter is only accepted on tables that support filtering. A select without
					// a filter is pushed down even on such tables.
					if ( !table.Filtrable )
						return null;
					cw.Where = Visit(statement.Where);
					if ( cw.Where == null )
						return null;
				}
				return cw;
			}

			
			internal override SqlNode VisitTable(SqlTable expr)
			{
				// Only a plain table source is accepted. Joins and other sources give null.
				if ( expr.Type != SqlNodeType.Table )
					return null;
				SqlTable cw = new SqlTable();
				cw.Name = expr.Name;
				cw.Alias = expr.Alias;
				return cw;
			}

			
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

			
			internal override SqlNode VisitConstant(SqlConstant expr)
			{
				SqlConstant cw = new SqlConstant();
				cw.Value = expr.Value;
				cw.ValueType = expr.ValueType;
				return cw;
			}

			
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
					// A nested condition must have conditions on both sides, such as an And of two
					// comparisons. Both sides must rewrite successfully.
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
						// Column lookups resolve against the table of the current select.
						ColumnMetadata dc = table.GetTable(db.Name);
						// Each column can be filtered only once per select. A second condition on
						// the same column blocks pushdown.
						if ( filteredColumns.Contains(dc.Name) )
							return null;
						if ( !dc.Filterable )
							return null;
						// Only equality can be pushed. Comparisons like < or <> are rejected.
						if ( expr.Operation != BinaryOperation.Equals )
							return null;
						cz = Visit(expr.Left);
						if ( cz == null )
							return null;
						da = Visit(expr.Right);
						if ( da == null )
							return null;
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
				SqlBinary dd = new SqlBinary();
				dd.Operation = expr.Operation;
				dd.Left = cz;
				dd.Right = da;
				return dd;
			}

			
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
