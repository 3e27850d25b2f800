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
		internal InformationSchemaQuery(T0 A_0, SqlSelect A_1) : base(A_0, A_1, false, A_0.Connection)
		{
		}
		internal InformationSchemaQuery(T0 A_0, SqlUnion A_1) : base(A_0, A_1, false, A_0.Connection)
		{
		}
		protected override IDataReaderCore BuildSelectCommand(SqlSelect A_0)
		{
			return new InformationSchemaRowBuilder(base.GetConnection(), A_0);
		}
		/// <summary>
		/// The rewriter returns null for any select it cannot push down, so the cast result may be
		/// null.
		/// </summary>
		protected override SqlSelect RewriteSelect(SqlSelect A_0)
		{
			T0 cw = base.GetConnection();
			using ( FilterPushdownRewriter cx = new FilterPushdownRewriter(cw.Connection) )
			{
				return (SqlSelect)A_0.Accept(cx);
			}
		}
		protected override SqlSelect RewriteTempSelect(SqlSelect A_0)
		{
			// The copy keeps only the source and the column list. Ordering, grouping, distinct,
			// limit and filter are all stripped from it.
			SqlSelect cw = (SqlSelect)A_0.Clone();
			cw.OrderBy = null;
			cw.GroupBy = null;
			cw.Having = null;
			cw.IsDistinct = false;
			cw.Limit = null;
			cw.Where = null;
			return cw;
		}

		protected class InformationSchemaRowBuilder
			: StatementExecutorBase<T0, string, SqlSelect>
		{
			private Dictionary<string, object> filterValues;
			public InformationSchemaRowBuilder(T0 A_0, SqlSelect A_1)
				: base(A_0, A_1)
			{
			}
			protected override ISchemaProvider ResolveTable(SqlSelect A_0)
			{
				SqlTable cw = (SqlTable)A_0.From;
				return GetConnection().Connection.GetColumn(cw.Name);
			}

			
			protected override string CreateResult(SqlSelect A_0, IParameterCollection A_1)
			{
				// Filter keys are matched case-insensitively. The dictionary is rebuilt on every
				// call, so filters never carry over between executions.
				filterValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				if (A_0.Where != null)
					CollectFilterConditions(A_0.Where);
				return TargetTable.Name;
			}

			
			protected override IDataRecordReader ReadResult(IParameterCollection A_0)
			{
				Dictionary<string, string> cw = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				// Parameter values are read from the collection passed at read time, not at
				// prepare time. Every filter value, constant or parameter, is compared as its
				// ToString() form.
				foreach ( KeyValuePair<string, object> cy in filterValues )
					if ( ((SqlNode)cy.Value).Type == SqlNodeType.Parameter )
						cw.Add(cy.Key, A_0[((SqlParameter)cy.Value).Name].Value.ToString());
					else
						cw.Add(cy.Key, ((SqlConstant)cy.Value).Value.ToString());
				return BuildReader(cw);
			}

			
			private IDataRecordReader BuildReader(Dictionary<string, string> A_0)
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
						if ( A_0.TryGetValue("TABLE_NAME", out cw) )
							db = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(cw) };
						else
							db = from dr in GetConnection().Parameters.GetNames()
								 where !dr.Hidden
								 select dr;
						return new JsonTokenArrayCursor(BuildTableRows(db.ToArray()), ResultMapping, 0);
					case "SYS_COLUMNS":
						IEnumerable<ColumnMetadata> df;
						if ( A_0.TryGetValue("TABLE_NAME", out cw) )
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
						if ( A_0.TryGetValue("COLUMN_NAME", out cw) )
							df = (from dg in df
								  where dg.Name == cw
								  select dg);
						return new JsonTokenArrayCursor(BuildColumnRows(df.ToArray()), ResultMapping, 0);
					case "SYS_TABLE_CONSTRAINTS":
						if ( A_0.TryGetValue("TABLE_NAME", out cw) )
							db = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(cw) };
						else
							db = from di in GetConnection().Parameters.GetNames()
								 where !di.Hidden
								 select di;
						// An empty string means "no filter", because the row builders test with
						// IsNullOrEmpty.
						string dl = "";
						if ( A_0.TryGetValue("CONSTRAINT_NAME", out cw) )
							dl = cw;
						int dm = 0;
						// Constraint type codes: 0 = any, 1 = primary, 2 = unique, 3 = foreign. An
						// unrecognised type string leaves 0, so every type is returned.
						if ( A_0.TryGetValue("CONSTRAINT_TYPE", out cw) )
							if ( cw == "PRIMARY KEY" )
								dm = 1;
							else if ( cw == "UNIQUE KEY" )
								dm = 2;
							else if ( cw == "FOREIGN KEY" )
								dm = 3;
						return new JsonTokenArrayCursor(BuildTableConstraintRows(db.ToArray(), dl, dm), ResultMapping, 0);
					case "SYS_REFERENTIAL_CONSTRAINTS":
						if ( A_0.TryGetValue("OBJECT", out cw) )
							db = new ISchemaProvider[1] { GetConnection().Parameters.GetColumn(cw) };
						else
							db = from dr in GetConnection().Parameters.GetNames()
								 where !dr.Hidden
								 select dr;
						string dr1 = "", ds = "", dt = "";
						if ( A_0.TryGetValue("CONSTRAINT_NAME", out cw) )
							dr1 = cw;
						if ( A_0.TryGetValue("UNIQUE_CONSTRAINT_NAME", out cw) )
							ds = cw;
						if ( A_0.TryGetValue("RELATED_OBJECT", out cw) )
							dt = cw;
						return new JsonTokenArrayCursor(BuildReferentialConstraintRows(db.ToArray(), dr1, ds, dt), ResultMapping, 0);
					case "SYS_KEY_COLUMN_USAGE":
						if ( A_0.TryGetValue("TABLE_NAME", out cw) )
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
						if ( A_0.TryGetValue("CONSTRAINT_NAME", out cw) )
							dy = cw;
						return new JsonTokenArrayCursor(BuildKeyColumnUsageRows(db.ToArray(), dy), ResultMapping, 0);
					}
				}
				throw new InvalidOperationException(string.Format("Unsupported information schema object '{0}'.", TargetTable.Name));
			}

			
			private Newtonsoft.Json.Linq.n[] BuildTableRows(ISchemaProvider[] A_0)
			{
				Newtonsoft.Json.Linq.n[] cw = new Newtonsoft.Json.Linq.n[A_0.Length];
				for ( int cx = 0; cx < A_0.Length; cx++ )
				{
					ISchemaProvider cy = A_0[cx];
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

			
			private Newtonsoft.Json.Linq.n[] BuildColumnRows(ColumnMetadata[] A_0)
			{
				Newtonsoft.Json.Linq.n[] cw = new Newtonsoft.Json.Linq.n[A_0.Length];
				for ( int cx = 0; cx < A_0.Length; cx++ )
				{
					ColumnMetadata cy = A_0[cx];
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

			private Newtonsoft.Json.Linq.n[] BuildTableConstraintRows(ISchemaProvider[] A_0, string A_1, int A_2)
			{
				List<Newtonsoft.Json.Linq.n> cz = new List<Newtonsoft.Json.Linq.n>();
				for ( int da = 0; da < A_0.Length; da++ )
				{
					ISchemaProvider db = A_0[da];
					// Code 3 (foreign only) skips the primary and unique rows entirely. Codes 0, 1
					// and 2 continue below.
					switch ( A_2 )
					{
					case 0:
					case 1:
					case 2:
						break;
					default:
						continue;
					}
					IEnumerable<ColumnMetadata> dc;
					if ( A_2 == 1 )
						dc = db.Fields.Where(i => i.Primary);
					else if ( A_2 == 2 )
						dc = from h in db.Fields where h.Unique select h;
					else
						dc = from g in db.Fields where g.Primary || g.Unique select g;
					if ( !string.IsNullOrEmpty(A_1) )
						dc = dc.Where(k => string.Equals(k.UniqueKeyName, A_1));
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
				if ( A_2 == 0 || A_2 == 3 )
				{
					IEnumerable<IKey> dg = (from i in A_0 from j in i.ParentRelations select j);
					if ( !string.IsNullOrEmpty(A_1) )
						dg = dg.Where(k => string.Equals(k.ForeignKeyName, A_1));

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
			private Newtonsoft.Json.Linq.n[] BuildReferentialConstraintRows(ISchemaProvider[] A_0, string A_1, string A_2, string A_3)
			{
				List<Newtonsoft.Json.Linq.n> cx = new List<Newtonsoft.Json.Linq.n>();
				IEnumerable<IKey> cy = (from i in A_0 from j in i.ParentRelations select j);
				if ( !string.IsNullOrEmpty(A_1) )
					cy = cy.Where(k => string.Equals(k.ForeignKeyName, A_1));
				if ( !string.IsNullOrEmpty(A_2) )
					cy = cy.Where(k => k.Object.Metadata.Contains(k.RelatedObject) && k.Object.Metadata.GetColumn(k.RelatedObject).HasTable(k.RelatedField) && string.Equals(k.Object.Metadata.GetColumn(k.RelatedObject).GetTable(k.RelatedField).UniqueKeyName, A_2));
				if ( !string.IsNullOrEmpty(A_3) )
					cy = cy.Where(k => string.Equals(k.RelatedObject, A_3));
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

			
			private Newtonsoft.Json.Linq.n[] BuildKeyColumnUsageRows(ISchemaProvider[] A_0, string A_1)
			{
				List<Newtonsoft.Json.Linq.n> cy = new List<Newtonsoft.Json.Linq.n>();
				for ( int cz = 0; cz < A_0.Length; cz++ )
				{
					ISchemaProvider da = A_0[cz];
					IEnumerable<ColumnMetadata> db = from g in da.Fields where g.Primary || g.Unique select g;
					// When a constraint name is given, it is matched against every field's
					// UniqueKeyName, not only primary or unique fields.
					if ( !string.IsNullOrEmpty(A_1) )
						db = da.Fields.Where(k => string.Equals(k.UniqueKeyName, A_1));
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
				IEnumerable<IKey> di = (from h in A_0 from i in h.ParentRelations select i);
				if ( !string.IsNullOrEmpty(A_1) )
					di = di.Where(k => string.Equals(k.ForeignKeyName, A_1));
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
			internal void CollectFilterConditions(SqlNode A_0)
			{
				if ( IsLogicalOperation(A_0) )
				{
					CollectFilterConditions(((SqlBinary)A_0).Left);
					CollectFilterConditions(((SqlBinary)A_0).Right);
					return;
				}
				if ( A_0.Type == SqlNodeType.Binary )
				{
					SqlBinary cw = (SqlBinary)A_0;
					// The rewriter always puts the column on the left, even when the query wrote
					// the value first. That is why this cast holds.
					string cx = ((SqlColumn)cw.Left).Name;
					// If a column appears twice, the first condition wins and later ones are
					// ignored.
					if ( filterValues.ContainsKey(cx) )
					{
						return;
					}
					filterValues.Add(cx, (object)cw.Right);
					return;
				}
				// Any other node kind reaching here means the condition was not produced by the
				// pushdown rewriter.
				throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", ((object)A_0.Type).ToString()));
			}

			private static bool IsLogicalOperation(SqlNode A_0)
			{
				if ( A_0.Type == SqlNodeType.Binary )
					if ( ((SqlBinary)A_0).Operation == BinaryOperation.And || ((SqlBinary)A_0).Operation == BinaryOperation.Or )
						return true;
				return false;
			}
			protected override ColumnInfoCollection BuildReturning(ISchemaProvider A_0, SqlSelect A_1)
			{
				ColumnInfoCollection cw = new ColumnInfoCollection();
				for ( int cx = 0; cx < A_1.Columns.Count; cx++ )
					if ( !A_1.Columns[cx].IsExpression )
					{
                        ColumnInfo cy;
						// Columns qualified with another table name are typed against that table's
						// metadata.
						if (A_1.Columns[cx].TableName == A_0.Name)
							cy = TypeMapper.BuildResultColumn(A_0, A_1.Columns[cx]);
						else
							cy = TypeMapper.BuildResultColumn(A_0.Metadata.GetColumn(A_1.Columns[cx].TableName), A_1.Columns[cx]);
						cw.Add(cy);
					}
				// The collection is sealed, so it cannot change after it is returned.
				cw.Seal();
				return cw;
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
			internal FilterPushdownRewriter(IColumnCollection A_0)
			{
				columns = A_0;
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
