/*
 * Rewrites a parsed SELECT or UNION tree so that each column reference is bound to a named input
 * with a known type, inputs and columns get generated aliases, and star columns are replaced by
 * concrete columns. RewriteStatement dispatches to the Resolve overloads, and each SELECT branch
 * is handed to a fresh ScopedAliasRewriter visitor that builds a new SqlSelect. The visitor pushes
 * an AliasScope for every nested SELECT and scoped UNION. Column references are queued in that
 * scope during the visit and bound only after all clauses are visited. Stars are then expanded,
 * missing aliases generated, and the scope popped before the finished select is registered in the
 * enclosing FROM. Table columns and their types come from the IColumnCollection provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
	/// <summary>
	/// A class that binds every column reference in SQL SELECT to its source input and gives aliases to inputs and columns.
	/// </summary>
	/// <remarks>
	/// Star columns are expanded to the columns of their inputs.
	/// </remarks>
	internal static class AliasRewriter
	{
		#region Public methods
		/// <summary>
		/// Resolves a column name aliases in SQL SELECT statement.
		/// </summary>
		internal static SqlNode RewriteStatement(IColumnCollection provider, SqlNode statement)
		{
			// Only SELECT and UNION are accepted at the top level; any other node type throws.
			switch (statement.Type)
			{
				case SqlNodeType.Select: return Resolve(provider, (SqlSelect)statement);
				case SqlNodeType.Union: return Resolve(provider, (SqlUnion)statement);
				default: throw new System.InvalidOperationException(string.Format("Statement type '{0}' is not supported.", statement.Type));
			}
		}

		/// <summary>
		/// Resolve SQL UNION.
		/// </summary>
		private static SqlUnion Resolve(IColumnCollection provider, SqlUnion expr)
		{
			// The left operand must be a SqlSelect, while the right may be another union, so a
			// chain such as A UNION B UNION C recurses down its right side.
			SqlSelect left = (SqlSelect)expr.Left;
			SqlSelect l = Resolve(provider, left);

			SqlInput right = expr.Right;
			SqlInput r;
			if (right.Type != SqlNodeType.Select)
				r = Resolve(provider, (SqlUnion)right);
			else
				r = Resolve(provider, (SqlSelect)right);
			
			// A new SqlUnion is built only when a side came back as a different object; otherwise
			// the original node is returned.
			if (!ReferenceEquals(left, l) || !ReferenceEquals(right, r))
			{
				SqlUnion union = new SqlUnion();
				union.UnionType = expr.UnionType;
				union.Left = l;
				union.Right = r;
				return union;
			}

			return expr;
		}
		
		/// <summary>
		/// Resolve SQL select.
		/// </summary>
		private static SqlSelect Resolve(IColumnCollection provider, SqlSelect expr)
		{
			// Each SELECT branch gets its own rewriter with an empty scope chain, so alias
			// counters restart and both branches of a union can independently get T1.
			using (ScopedAliasRewriter resolver = new ScopedAliasRewriter(provider))
			{
				return (SqlSelect)resolver.Visit(expr);
			}
		}
		#endregion

		#region Alias Resolver
		/// <summary>
		/// Expression rewriter that resolves aliases within nested scopes.
		/// </summary>
		sealed class ScopedAliasRewriter : SqlRewriter
		{
			#region Consts
			/// <summary>
			/// Prefixes for generated aliases, to which Dummy appends a counter, e.g. the first
			/// unaliased table becomes T1 and the first unaliased expression column C1.
			/// </summary>
			const string TablePrefix = "T";
			const string SelectPrefix = "S";
			const string UnionPrefix = "U";
			const string ExpressionPrefix = "C";
			#endregion

			#region Fields
			/// <summary>
			/// Innermost active scope, linked to outer scopes through Parent; null before the
			/// outermost SELECT is entered.
			/// </summary>
			AliasScope context;
			IColumnCollection provider;
			#endregion

			#region Constructor
			/// <summary>
			/// Creates the rewriter over the given metadata provider.
			/// </summary>
			internal ScopedAliasRewriter(IColumnCollection provider)
			{
				this.provider = provider;
			}
			#endregion

			#region Overrides
			/// <summary>
			/// Releases resources.
			/// </summary>
			public override void Dispose()
			{
				provider = null;
				base.Dispose();
			}

			#region Visitors
			/// <summary>
			/// SQL SELECT expression rewriter.
			/// </summary>
			internal override SqlNode VisitSelect(SqlSelect expr)
			{
				// The alias is reserved, or generated with prefix S, only for a derived table in
				// FROM; this happens before the new scope is pushed, so it lands in the enclosing
				// scope.
				string exprAlias = expr.Alias;
				if (context != null && context.InFrom)
					exprAlias = Resolve(expr.Alias, SelectPrefix);

				// True for the outermost select, a derived table, or a subquery under EXISTS; only
				// these get their stars expanded below.
				bool hasRegularScope = (context == null || context.InFrom) || context.InExists;

				// Context begins
				AliasScope prevContext = context;
				context = new AliasScope();
				context.Parent = prevContext;
				// A select nested outside a FROM, e.g. in WHERE, is correlated, which lets
				// ResolveColumns look up its columns in outer scopes.
				context.IsCorrelated = (prevContext != null && prevContext.InFrom == false);
				SqlSelect select = new SqlSelect();
				select.Alias = exprAlias;
				select.IsDistinct = expr.IsDistinct;
				select.Scoped = expr.Scoped || (prevContext != null && context.IsCorrelated == false);
				context.OwnerSelect = select;

				// SQL SELECT clauses started
				if (expr.From != null)
				{
					// FROM goes first so its inputs are registered before correlated subqueries in
					// later clauses finish and search this scope through their Parent chain.
					context.InFrom = true;
					select.From = (SqlInput)Visit(expr.From);
					context.InFrom = false;
				}

				context.InColumns = true;
				for (int i = 0; i < expr.Columns.Count; i++)
					select.AddColumn((SqlColumn)Visit(expr.Columns[i]));
				context.InColumns = false;

				if (expr.Where != null)
					select.Where = Visit(expr.Where);

				if (expr.HasGroupBy)
				{
					for (int i = 0; i < expr.GroupBy.Count; i++)
						select.AddGroupBy(Visit(expr.GroupBy[i]));
				}

				if (expr.Having != null)
					select.Having = Visit(expr.Having);
				
				if (expr.HasOrderBy)
				{
					for (int i = 0; i < expr.OrderBy.Count; i++)
					{
						OrderItem item = expr.OrderBy[i];
						select.AddOrderBy(Visit(item.Argument), item.Ascending);
					}
				}
				
				if (expr.Limit != null)
					select.Limit = (SqlLimit)Visit(expr.Limit);
				// SQL SELECT clauses ended

				ResolveColumns();

				if (hasRegularScope && select.HasColumns)
					ResolveStars(select);

				// Runs after star expansion so the expanded columns, which already carry unique
				// aliases, take part in the duplicate check.
				ResolveAliases(select);

				// Context ends
				context  = prevContext;

				if (context != null && context.InFrom)
					context.RegisterInput(select);

				return select;
			}

			/// <summary>
			/// SQL TABLE expression rewriter.
			/// </summary>
			internal override SqlNode VisitTable(SqlTable expr)
			{
				// An unaliased table gets a generated alias such as T1 and is also indexed by its
				// own name, so a reference like Orders.Id still resolves; two unaliased tables
				// with the same name throw in RegisterTable.
				bool noAlias = string.IsNullOrEmpty(expr.Alias);
				string alias = Resolve(expr.Alias, TablePrefix);
				SqlTable table = (SqlTable)base.VisitTable(expr);
				table.Alias = alias;
				
				context.RegisterInput(table);
				if (noAlias)
					context.RegisterTable(table);

				return table;
			}

			/// <summary>
			/// SQL UNION expression rewriter.
			/// </summary>
			internal override SqlNode VisitUnion(SqlUnion expr)
			{
				SqlUnion result;
				// Only a scoped union is aliased (prefix U) and given its own scope; that scope
				// has InFrom false, so its branch selects keep their aliases and are not
				// registered in it.
				if (expr.Scoped)
				{
					string alias = Resolve(expr.Alias, UnionPrefix);
					AliasScope prevContext = context;
					context = new AliasScope();
					context.Parent = prevContext;

					result = (SqlUnion)base.VisitUnion(expr);
					result.Alias = alias;
					result.Scoped = expr.Scoped;

					context = prevContext;
					// The union is registered as an input of the enclosing scope whenever one
					// exists.
					if (context != null)
						context.RegisterInput(result);
				}
				else
					result = (SqlUnion)base.VisitUnion(expr);

				return result;
			}

			/// <summary>
			/// SQL EXISTS expression rewriter.
			/// </summary>
			internal override SqlNode VisitExists(SqlExists expr)
			{
				// The nested SELECT reads this flag from its parent scope to decide that its stars
				// should be expanded.
				context.InExists = true;
				SqlNode result = base.VisitExists(expr);
				context.InExists = false;
				return result;
			}

			/// <summary>
			/// SQL COLUMN expression rewriter.
			/// </summary>
			internal override SqlNode VisitColumn(SqlColumn expr)
			{
				// Every visited column, whether in the select list, WHERE, GROUP BY, HAVING or
				// ORDER BY, is queued for binding when the current scope ends.
				SqlColumn column = (SqlColumn)base.VisitColumn(expr);
				context.AddPendingColumn(column);
				return column;
			}
			#endregion
			#endregion

			#region Internals
			#region Stars
			/// <summary>
			/// Explicit aliases seed the set so expanded columns avoid them, e.g. SELECT x AS ID, *
			/// over a table with column ID yields ID1 for the expanded one.
			/// </summary>
			void ResolveStars(SqlSelect select)
			{
				HashSet<string> names = new HashSet<string>();
				foreach (SqlColumn column in select.Columns)
					if (!string.IsNullOrEmpty(column.Alias))
						names.Add(column.Alias.ToUpper());

				for (int i = 0; i < select.Columns.Count; i++)
				{
					SqlColumn column = select.Columns[i];
					if (column.IsStar)
					{
						// The star is removed and its columns are inserted at the same index.
						// Trace: a star at 2 expanding to 3 columns gives i=5, then i-- makes it
						// 4, and the loop's i++ continues at 5, the first column after the
						// inserted ones.
						select.Columns.RemoveAt(i);
						// An unqualified star expands every input of this scope, in dictionary
						// enumeration order; a qualified one expands only the input registered
						// under that alias.
						if (string.IsNullOrEmpty(column.OwnerAlias))
						{
							if (context.InputsByAlias != null)
							{
								foreach (SqlInput input in context.InputsByAlias.Values)
									i += ExpandStar(input, select.Columns, i, names);
							}
						}
						else
						{
							SqlInput input = context.FindInput(column.OwnerAlias);
							i += ExpandStar(input, select.Columns, i, names);
						}
						i--;
					}
				}
			}

			/// <summary>
			/// Returns the number of inserted columns; throws when the input yields no column list,
			/// such as a select without columns.
			/// </summary>
			int ExpandStar(SqlInput input, List<SqlColumn> columns, int index, HashSet<string> names)
			{
				List<SqlColumn> fields = GetNames(input, names);
				if (fields == null)
					throw new InvalidOperationException("No inputs for star expanding.");

				if (index == columns.Count)
					columns.AddRange(fields);
				else
					columns.InsertRange(index, fields);
				return fields.Count;
			}

			/// <summary>
			/// Builds new column objects with unique aliases: non-hidden metadata fields for a
			/// table, output names (alias, else name) for a select, and the left branch's outputs
			/// for a union.
			/// </summary>
			List<SqlColumn> GetNames(SqlInput input, HashSet<string> names)
			{
				List<SqlColumn> result = null;
				string ownerAlias = input.Alias;

				switch (input.Type)
				{
					case SqlNodeType.Table:
						SqlTable table = (SqlTable)input;
						ISchemaProvider mdtable = provider.GetColumn(table.Name);
						
						result = new List<SqlColumn>(mdtable.Fields.Where(t => t.Hidden == false).Count());
						foreach (ColumnMetadata mdfield in mdtable.Fields.Where(t => t.Hidden == false))
						{
							SqlColumn column = new SqlColumn();
							column.Name = mdfield.Name;
							column.Alias = Resolve(mdfield.Name, names);
							column.TableName = table.Name;
							column.OwnerAlias = table.Alias;
							column.ColumnType = TypeMapper.ToSqlDataType(mdfield.DbType);
							result.Add(column);
						}
						break;
					case SqlNodeType.Select:
						SqlSelect select = (SqlSelect)input;
						if (select.HasColumns)
						{
							result = new List<SqlColumn>(select.Columns.Count);
							foreach (SqlColumn c in select.Columns)
							{
								SqlColumn column = new SqlColumn();
								column.Name = c.Alias ?? c.Name;
								column.Alias = Resolve(column.Name, names);
								column.OwnerAlias = ownerAlias;
								column.ColumnType = c.ColumnType;
								result.Add(column);
							}
						}
						break;
					case SqlNodeType.Union:
						SqlUnion union = (SqlUnion)input;
						// ownerAlias was captured before input is replaced, so expanded union
						// columns are owned by the union's alias, not by its left branch.
						input = union.Left;
						goto case SqlNodeType.Select;
					default: 
						throw new System.NotSupportedException(
							string.Format("Input type '{0}' is not supported by AliasResolver.", input.Type));
				}

				return result;
			}

			/// <summary>
			/// Appends a counter until the case-insensitive name is new to the set, e.g. ID, ID1,
			/// ID2; the chosen name stays in the set.
			/// </summary>
			string Resolve(string name, HashSet<string> names)
			{
				int i = 1;
				string alias = name;

				while (!names.Add(alias.ToUpper()))
					alias = name + (i++);
				
				return alias;
			}
			#endregion

			#region Columns
			/// <summary>
			/// A non-correlated scope binds only against its own inputs; a correlated one walks
			/// outward through Parent. Expression columns are skipped and any unbound column
			/// throws.
			/// </summary>
			void ResolveColumns()
			{
				if (context.PendingColumns == null)
					return;

				if (!context.IsCorrelated)
				{
					for (int i = 0; i < context.PendingColumns.Count; i++)
					{
						SqlColumn column = context.PendingColumns[i];
						if (!column.IsExpression && !ResolveColumn(column, context))
							UnknownColumn(column.OwnerAlias, column.Name);
					}
					return;
				}

				// Inside a subquery
				for (int i = 0; i < context.PendingColumns.Count; i++)
				{
					SqlColumn column = context.PendingColumns[i];
					if (!column.IsExpression)
					{
						bool resolved = false;
						// The walk stops after the first non-correlated scope. For example, a
						// WHERE subquery checks its own scope, then its parent SELECT's scope, and
						// stops there.
						for (AliasScope ctx = context; ctx != null; ctx = ctx.Parent)
						{
							resolved = ResolveColumn(column, ctx);
							if (resolved || ctx.IsCorrelated == false)
								break;
						}

						if (resolved == false)
							UnknownColumn(column.OwnerAlias, column.Name);
					}
				}
			}

			/// <summary>
			/// The context parameter hides the field, so lookups use the scope passed in. A
			/// qualified column finds its input by alias or, failing that, by unaliased table name.
			/// An unqualified column is searched in every input, and more than one match throws.
			/// </summary>
			bool ResolveColumn(SqlColumn column, AliasScope context)
			{
				if (string.IsNullOrEmpty(column.Name))
					throw new System.InvalidOperationException("Invalid column object.");

				object node = null;
				SqlDataType columnType = SqlDataType.Unknown;
				if (!string.IsNullOrEmpty(column.OwnerAlias))
				{
					// Regular search for a column
					node = context.FindInput(column.OwnerAlias); 
					if (node == null)
						node = context.FindTable(column.OwnerAlias);

					if (node != null && (column.IsStar || ResolveInput((SqlInput)node, column.Name, out columnType)))
						goto OnColumnResolved;

					return false;
				}

				// Search by name - Do not resolve unnamed star
				if (column.IsStar)
					return true;

				// Search by name
				if (context.InputsByAlias != null)
				{
					foreach (SqlInput input in context.InputsByAlias.Values)
					{
						SqlDataType inputType;
						if (ResolveInput(input, column.Name, out inputType))
						{
							if (node != null)
								AmbiguousColumn(column.OwnerAlias, column.Name);

							node = input;
							columnType = inputType;
						}
					}
				}

				if (node == null)
					return false;

				// On success the owner is rewritten to the input's alias, so a reference qualified
				// by a table name ends up carrying the table's generated alias such as T1.
				OnColumnResolved:

				column.OwnerAlias = ((SqlInput)node).Alias;
				column.ColumnType = columnType;
				if (((SqlInput)node).Type == SqlNodeType.Table)
					column.TableName = ((SqlTable)node).Name;

				return true;
			}

			/// <summary>
			/// Builds the message with the owner prefix when present, e.g. T1.Id, and always
			/// throws.
			/// </summary>
			void UnknownColumn(string ownerAlias, string name)
			{
				if (!string.IsNullOrEmpty(ownerAlias))
					name = ownerAlias + "." + name;
				throw new InvalidOperationException(string.Format("Unknown column '{0}'.", name));
			}

			void AmbiguousColumn(string ownerAlias, string name)
			{
				if (!string.IsNullOrEmpty(ownerAlias))
					name = ownerAlias + "." + name;
				throw new InvalidOperationException(string.Format("Ambiguous column '{0}'.", name));
			}

			/// <summary>
			/// Table columns are checked against provider metadata; select columns match their
			/// output name case-insensitively, first match wins; a union tries its left branch,
			/// then its right.
			/// </summary>
			bool ResolveInput(SqlInput input, string name, out SqlDataType columnType)
			{
				columnType = SqlDataType.Unknown;

				switch (input.Type)
				{
					case SqlNodeType.Table:
						SqlTable table = (SqlTable)input;
						ISchemaProvider mdtable = provider.GetColumn(table.Name);

						if (mdtable.HasTable(name))
						{
							ColumnMetadata mdfield = mdtable.GetTable(name);
							columnType = TypeMapper.ToSqlDataType(mdfield.DbType);
							return true;
						}
						return false;
					case SqlNodeType.Select:
						SqlSelect select = (SqlSelect)input;
						if (select.HasColumns)
						{
							foreach (SqlColumn column in select.Columns)
							{
								string colName = column.Alias ?? column.Name;
								if (string.Equals(name, colName, StringComparison.CurrentCultureIgnoreCase))
								{
									columnType = column.ColumnType;
									return true;
								}
							}
						}
						return false;
					case SqlNodeType.Union:
						SqlUnion union = (SqlUnion)input;
						if (ResolveInput(union.Left, name, out columnType))
							return true;
						return ResolveInput(union.Right, name, out columnType);
					default: 
						throw new System.NotSupportedException(
							string.Format("Input type '{0}' is not supported by AliasResolver.", input.Type));
				}
			}
			#endregion

			#region Aliases
			/// <summary>
			/// An empty alias is replaced by a generated one; an explicit alias must be new to the
			/// current scope, compared case-insensitively, or it throws.
			/// </summary>
			string Resolve(string alias, string prefix)
			{
				if (string.IsNullOrEmpty(alias))
					alias = Dummy(prefix);
				else
				{
					if (!context.ReserveAlias(alias.ToUpper()))
						throw new System.InvalidOperationException(string.Format("Alias '{0}' redeclared.", alias));
				}
				return alias;
			}

			/// <summary>
			/// Explicit duplicate aliases throw first. Unaliased plain columns then take their name
			/// and unaliased expressions a C counter; e.g. two unaliased Name columns become Name
			/// and Name1, and two expressions become C1 and C2.
			/// </summary>
			void ResolveAliases(SqlSelect select)
			{
				if (select.HasColumns)
				{
					// Check for dublicate aliases
					HashSet<string> names = new HashSet<string>();
					foreach (SqlColumn column in select.Columns)
						if (!string.IsNullOrEmpty(column.Alias))
						{
							if (!names.Add(column.Alias.ToUpper()))
								throw new System.InvalidOperationException(string.Format("Alias '{0}' redeclared.", column.Alias));
						}

					// Resolve column aliases
					foreach (SqlColumn column in select.Columns)
						if (string.IsNullOrEmpty(column.Alias))
						{
							int i = 1;
							string prefix = column.IsExpression ? ExpressionPrefix : column.Name;
							string alias = column.IsExpression ? prefix + (i++) : prefix;
							while (!names.Add(alias.ToUpper()))
								alias = prefix + (i++);
							column.Alias = alias;
						}
				}
			}

			/// <summary>
			/// Counts from 1 until the uppercase candidate can be reserved, so an explicit alias T1
			/// already in scope makes the next generated table alias T2; the returned alias keeps
			/// the prefix's case.
			/// </summary>
			string Dummy(string prefix)
			{
				int i = 1;
				string upper = prefix.ToUpper();
				while (!context.ReserveAlias(upper + i))
					i++;
				return prefix + i;
			}
			#endregion

			#region Context
			/// <summary>
			/// One scope per SELECT or scoped UNION. Its collections are created lazily, so readers
			/// must handle null, and keys are uppercased for case-insensitive lookup.
			/// </summary>
			sealed class AliasScope
			{
				internal AliasScope Parent;
				internal SqlSelect OwnerSelect;
				internal bool IsCorrelated;
				internal bool InColumns;
				internal bool InFrom;
				internal bool InExists;

				internal List<SqlColumn> PendingColumns;
				internal Dictionary<string, SqlInput> InputsByAlias;
				internal Dictionary<string, SqlTable> TablesByName;
				internal HashSet<string> ReservedAliases;

				internal bool ReserveAlias(string alias)
				{
					if (ReservedAliases == null)
						ReservedAliases = new HashSet<string>();

					return ReservedAliases.Add(alias.ToUpper());
				}

				internal void AddPendingColumn(SqlColumn column)
				{
					if (PendingColumns == null)
						PendingColumns = new List<SqlColumn>();

					PendingColumns.Add(column);
				}

				internal void RegisterInput(SqlInput input)
				{
					if (InputsByAlias == null)
						InputsByAlias = new Dictionary<string, SqlInput>();

					// Dictionary.Add throws on a duplicate uppercase alias.
					InputsByAlias.Add(input.Alias.ToUpper(), input);
				}

				internal void RegisterTable(SqlTable table)
				{
					if (TablesByName == null)
						TablesByName = new Dictionary<string, SqlTable>();

					if (!TablesByName.ContainsKey(table.Name.ToUpper()))
						TablesByName.Add(table.Name.ToUpper(), table);
					else
						throw new InvalidOperationException(string.Format("Not unique table/alias: '{0}'.", table.Name));
				}

				internal SqlInput FindInput(string alias)
				{
					SqlInput result = null;
					if (InputsByAlias != null)
						InputsByAlias.TryGetValue(alias.ToUpper(), out result);
					return result;
				}

				internal SqlTable FindTable(string alias)
				{
					SqlTable result = null;
					if (TablesByName != null)
						TablesByName.TryGetValue(alias.ToUpper(), out result);
					return result;
				}
			}
			#endregion
			#endregion
		}
		#endregion
	}
}
