/*
 * Rebuilds SQL expression trees by double dispatch: a node's Accept(SqlRewriter) calls the
 * matching Visit method, which creates a new node, copies its plain fields and sends each child
 * back through Visit. Unchanged, the base methods return a deep copy; a subclass overrides
 * individual Visit methods to replace parts while the rest is rebuilt around them. Several results
 * are cast back to specific node types, so overrides must return compatible nodes. The node
 * classes also offer Clone, which deep-copies children directly, and a second Accept for
 * SqlVisitor.
 */
namespace Devart.Data.Expressions {
	using System;
	using System.Collections.Generic;

	internal class SqlRewriter : IDisposable {
		/// <summary>
		/// Nothing to release; virtual so subclasses holding state can override.
		/// </summary>
		public virtual void Dispose() {
		}

		/// <summary>
		/// A null node throws here, which is why optional children are checked before visiting.
		/// </summary>
		internal SqlNode Visit(SqlNode node)
			=> node.Accept(this);

		/// <summary>
		/// Both operands are visited unchecked, so a binary node needs both sides.
		/// </summary>
		internal virtual SqlNode VisitBinary(SqlBinary expr) {
			SqlBinary left = new SqlBinary();
			left.Operation = expr.Operation;
			left.Left = Visit(expr.Left);
			left.Right = Visit(expr.Right);
			return (SqlNode)left;
		}

		/// <summary>
		/// When and Then are read as pairs by index, so Then needs at least When.Count entries and
		/// extra ones are dropped. A null When leaves the constructor's empty lists. Order: Input,
		/// each pair, then Else.
		/// </summary>
		internal virtual SqlNode VisitCase(SqlCase expr) {
			SqlCase val = new SqlCase();
			if (expr.Input != null) {
				val.Input = Visit(expr.Input);
			}
			if (expr.When != null) {
				val.When = new List<SqlNode>(expr.When.Count);
				val.Then = new List<SqlNode>(expr.When.Count);
				for (int i = 0; i < expr.When.Count; i++) {
					val.When.Add(Visit(expr.When[i]));
					val.Then.Add(Visit(expr.Then[i]));
				}
			}
			if (expr.Else != null) {
				val.Else = Visit(expr.Else);
			}
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitCast(SqlCast expr) {
			SqlCast val = new SqlCast();
			val.TypeName = expr.TypeName;
			val.Input = Visit(expr.Input);
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitUnary(SqlUnary expr) {
			SqlUnary val = new SqlUnary();
			val.Operation = expr.Operation;
			val.Argument = Visit(expr.Argument);
			return (SqlNode)val;
		}

		/// <summary>
		/// Expression is rebuilt only when IsExpression is true; ColumnType and the names are
		/// copied directly.
		/// </summary>
		internal virtual SqlNode VisitColumn(SqlColumn expr) {
			SqlColumn val = new SqlColumn();
			val.Name = expr.Name;
			val.Alias = expr.Alias;
			val.TableName = expr.TableName;
			val.OwnerAlias = expr.OwnerAlias;
			val.ColumnType = expr.ColumnType;
			if (expr.IsExpression) {
				val.Expression = Visit(expr.Expression);
			}
			return (SqlNode)val;
		}

		/// <summary>
		/// Leaf: values are assigned rather than visited, so an object held in Value is shared by
		/// both trees.
		/// </summary>
		internal virtual SqlNode VisitConstant(SqlConstant expr) {
			SqlConstant val = new SqlConstant();
			val.Value = expr.Value;
			val.ValueType = expr.ValueType;
			val.OriginalValue = expr.OriginalValue;
			return (SqlNode)val;
		}

		/// <summary>
		/// A fresh node is still returned so the result never aliases the input.
		/// </summary>
		internal virtual SqlNode VisitNull(SqlNull expr)
			=> new SqlNull();

		/// <summary>
		/// Right is visited before Left, which subclasses that depend on visiting order see. Both
		/// results are cast to SqlInput, so overrides returning another type throw here.
		/// </summary>
		internal virtual SqlNode VisitJoin(SqlJoin expr) {
			SqlJoin val = new SqlJoin();
			val.JoinType = expr.JoinType;
			val.Scoped = expr.Scoped;
			val.Alias = expr.Alias;
			val.Right = (SqlInput)Visit(expr.Right);
			val.Left = (SqlInput)Visit(expr.Left);
			if (expr.Condition != null) {
				val.Condition = Visit(expr.Condition);
			}
			return (SqlNode)val;
		}

		/// <summary>
		/// Rebuilds clauses in order: columns, From, Where, GroupBy, Having, OrderBy, Limit. For
		/// ORDER BY only each Argument is visited and re-added with its Ascending flag, so
		/// VisitOrderItem is not called; the group and order lists are read only when the Has flags
		/// allow.
		/// </summary>
		internal virtual SqlNode VisitSelect(SqlSelect expr) {
			SqlSelect val = new SqlSelect();
			val.Alias = expr.Alias;
			val.IsDistinct = expr.IsDistinct;
			val.Scoped = expr.Scoped;
			for (int i = 0; i < expr.Columns.Count; i++) {
				val.AddColumn((SqlColumn)Visit(expr.Columns[i]));
			}
			if (expr.From != null) {
				val.From = (SqlInput)Visit(expr.From);
			}
			if (expr.Where != null) {
				val.Where = Visit(expr.Where);
			}
			if (expr.HasGroupBy) {
				for (int j = 0; j < expr.GroupBy.Count; j++) {
					val.AddGroupBy(Visit(expr.GroupBy[j]));
				}
			}
			if (expr.Having != null) {
				val.Having = Visit(expr.Having);
			}
			if (expr.HasOrderBy) {
				for (int k = 0; k < expr.OrderBy.Count; k++) {
					OrderItem orderItem = expr.OrderBy[k];
					val.AddOrderBy(Visit(orderItem.Argument), orderItem.Ascending);
				}
			}
			if (expr.Limit != null) {
				val.Limit = (SqlLimit)Visit(expr.Limit);
			}
			return (SqlNode)val;
		}

		/// <summary>
		/// Copied without visiting anything.
		/// </summary>
		internal virtual SqlNode VisitTable(SqlTable expr) {
			SqlTable val = new SqlTable();
			val.Alias = expr.Alias;
			val.Name = expr.Name;
			val.CustomQuery = expr.CustomQuery;
			return (SqlNode)val;
		}

		/// <summary>
		/// Same Right-then-Left order and SqlInput casts as VisitJoin.
		/// </summary>
		internal virtual SqlNode VisitUnion(SqlUnion expr) {
			SqlUnion val = new SqlUnion();
			val.Alias = expr.Alias;
			val.Scoped = expr.Scoped;
			val.UnionType = expr.UnionType;
			val.Right = (SqlInput)Visit(expr.Right);
			val.Left = (SqlInput)Visit(expr.Left);
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitExists(SqlExists expr) {
			SqlExists val = new SqlExists();
			val.Argument = (SqlInput)Visit(expr.Argument);
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitAggregateFunction(SqlAggregateFunction expr) {
			SqlAggregateFunction val = new SqlAggregateFunction();
			val.IsDistinct = expr.IsDistinct;
			val.AggregationType = expr.AggregationType;
			val.Argument = Visit(expr.Argument);
			return (SqlNode)val;
		}

		/// <summary>
		/// Arguments must be non-null; each is visited in order into a list presized to the same
		/// count.
		/// </summary>
		internal virtual SqlNode VisitCoreFunction(SqlCoreFunction expr) {
			SqlCoreFunction val = new SqlCoreFunction(expr.Name);
			val.Arguments = new List<SqlNode>(expr.Arguments.Count);
			for (int i = 0; i < expr.Arguments.Count; i++) {
				val.Arguments.Add(Visit(expr.Arguments[i]));
			}
			return (SqlNode)val;
		}

		/// <summary>
		/// Each part is optional and stays unset when absent.
		/// </summary>
		internal virtual SqlNode VisitLimit(SqlLimit expr) {
			SqlLimit val = new SqlLimit();
			if (expr.Count != null) {
				val.Count = Visit(expr.Count);
			}
			if (expr.Offset != null) {
				val.Offset = Visit(expr.Offset);
			}
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitParameter(SqlParameter expr) {
			SqlParameter val = new SqlParameter();
			val.Name = expr.Name;
			val.DataType = expr.DataType;
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitLike(SqlLike expr) {
			SqlLike val = new SqlLike();
			if (expr.Argument != null) {
				val.Argument = Visit(expr.Argument);
			}
			if (expr.Pattern != null) {
				val.Pattern = Visit(expr.Pattern);
			}
			if (expr.Escape != null) {
				val.Escape = Visit(expr.Escape);
			}
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitBetween(SqlBetween expr) {
			SqlBetween val = new SqlBetween();
			if (expr.Argument != null) {
				val.Argument = Visit(expr.Argument);
			}
			if (expr.Begin != null) {
				val.Begin = Visit(expr.Begin);
			}
			if (expr.End != null) {
				val.End = Visit(expr.End);
			}
			return (SqlNode)val;
		}

		/// <summary>
		/// IsSubquery picks one form; the other stays unset, and the expression list must exist
		/// when it is false.
		/// </summary>
		internal virtual SqlNode VisitIn(SqlIn expr) {
			SqlIn val = new SqlIn();
			if (expr.Argument != null) {
				val.Argument = Visit(expr.Argument);
			}
			if (expr.IsSubquery) {
				val.Subquery = Visit(expr.Subquery);
			} else {
				val.Expressions = new List<SqlNode>(expr.Expressions.Count);
				for (int i = 0; i < expr.Expressions.Count; i++) {
					val.Expressions.Add(Visit(expr.Expressions[i]));
				}
			}
			return (SqlNode)val;
		}

		/// <summary>
		/// Null declarations stay as the constructor leaves them; each visited one must return as
		/// SqlColumnDeclaration.
		/// </summary>
		internal virtual SqlNode VisitTableDeclaration(SqlTableDeclaration declaration) {
			SqlTableDeclaration val = new SqlTableDeclaration(declaration.Name);
			val.IsTemp = declaration.IsTemp;
			if (declaration.ColumnDeclarations != null) {
				val.ColumnDeclarations = new List<SqlColumnDeclaration>();
				for (int i = 0; i < declaration.ColumnDeclarations.Count; i++) {
					val.ColumnDeclarations.Add((SqlColumnDeclaration)Visit(declaration.ColumnDeclarations[i]));
				}
			}
			return (SqlNode)val;
		}

		/// <summary>
		/// Name, DataType, Key and NotNull go through the constructor, the rest are set afterwards.
		/// </summary>
		internal virtual SqlNode VisitColumnDeclaration(SqlColumnDeclaration declaration) {
			SqlColumnDeclaration val = new SqlColumnDeclaration(declaration.Name, declaration.DataType, declaration.Key, declaration.NotNull);
			val.Unique = declaration.Unique;
			val.Precision = declaration.Precision;
			val.Scale = declaration.Scale;
			val.Length = declaration.Length;
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitOrderItem(OrderItem node)
			=> new OrderItem(Visit(node.Argument), node.Ascending);

		/// <summary>
		/// Table must be present and visit to an SqlTable; Returning is read only when HasReturning
		/// is true.
		/// </summary>
		internal virtual SqlNode VisitDelete(SqlDelete node) {
			SqlDelete val = new SqlDelete();
			val.Preview = node.Preview;
			val.Table = (SqlTable)Visit(node.Table);
			if (node.Where != null) {
				val.Where = Visit(node.Where);
			}
			if (node.HasReturning) {
				val.Returning = (SqlSelect)Visit(node.Returning);
			}
			return (SqlNode)val;
		}

		/// <summary>
		/// Columns and Values are copied as separate lists in original order, which keeps their
		/// pairing by position.
		/// </summary>
		internal virtual SqlNode VisitInsert(SqlInsert node) {
			SqlInsert val = new SqlInsert();
			val.Upsert = node.Upsert;
			val.Table = (SqlTable)Visit(node.Table);
			for (int i = 0; i < node.Columns.Count; i++) {
				val.AddColumn((SqlColumn)Visit(node.Columns[i]));
			}
			for (int j = 0; j < node.Values.Count; j++) {
				val.AddValue(Visit(node.Values[j]));
			}
			if (node.HasReturning) {
				val.Returning = (SqlSelect)Visit(node.Returning);
			}
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitUpdate(SqlUpdate node) {
			SqlUpdate val = new SqlUpdate();
			val.Preview = node.Preview;
			val.Table = (SqlTable)Visit(node.Table);
			for (int i = 0; i < node.Columns.Count; i++) {
				val.AddColumn((SqlColumn)Visit(node.Columns[i]));
			}
			for (int j = 0; j < node.Values.Count; j++) {
				val.AddValue(Visit(node.Values[j]));
			}
			if (node.Where != null) {
				val.Where = Visit(node.Where);
			}
			if (node.HasReturning) {
				val.Returning = (SqlSelect)Visit(node.Returning);
			}
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitDropTable(SqlDropTable node) {
			SqlDropTable val = new SqlDropTable(node.TableName);
			val.IfExists = node.IfExists;
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitRefreshTable(SqlRefreshTable node) {
			// Always passes true as the second constructor argument, then copies Force and
			// FullRefresh.
			SqlRefreshTable val = new SqlRefreshTable(node.TableName, true);
			val.Force = node.Force;
			val.FullRefresh = node.FullRefresh;
			return (SqlNode)val;
		}

		internal virtual SqlNode VisitStoredProcedure(SqlStoredProcedure expr) {
			SqlStoredProcedure val = new SqlStoredProcedure();
			val.Name = expr.Name;
			// A null list returns early, leaving the copy's Arguments as the constructor sets
			// them.
			if (expr.Arguments == null)
				return (SqlNode)val;
			val.Arguments = new List<SqlNode>(expr.Arguments.Count);
			for (int i = 0; i < expr.Arguments.Count; i++) {
				val.Arguments.Add(Visit(expr.Arguments[i]));
			}
			return (SqlNode)val;
		}
	}

	/// <summary>
	/// Pairs a sort expression with its direction.
	/// </summary>
	internal sealed class OrderItem : SqlNode {
		internal SqlNode Argument;

		internal bool Ascending;

		internal OrderItem(SqlNode argument, bool asc)
			: base(SqlNodeType.OrderItem) {
			Argument = argument;
			Ascending = asc;
		}

		/// <summary>
		/// Deep copy; a null Argument stays null.
		/// </summary>
		public override object Clone() {
			SqlNode argument = null;
			if (Argument != null) {
				argument = (SqlNode)Argument.Clone();
			}
			return new OrderItem(argument, Ascending);
		}

		/// <summary>
		/// The rewriter overload returns a rebuilt node; the SqlVisitor overload returns nothing.
		/// </summary>
		internal override SqlNode Accept(SqlRewriter visitor)
			=> visitor.VisitOrderItem(this);

		internal override void Accept(SqlVisitor visitor)
			=> visitor.VisitOrderItem(this);
	}

	/// <summary>
	/// Argument matched against Pattern with an optional Escape; Clone and VisitLike tolerate any
	/// of them being null.
	/// </summary>
	internal sealed class SqlLike : SqlNode {
		internal SqlNode Argument;

		internal SqlNode Pattern;

		internal SqlNode Escape;

		internal SqlLike()
			: base(SqlNodeType.Like) {
		}

		internal SqlLike(SqlNode argument, SqlNode pattern, SqlNode escape)
			: this() {
			Argument = argument;
			Pattern = pattern;
			Escape = escape;
		}

		/// <summary>
		/// Each present part is cloned; missing ones stay null.
		/// </summary>
		public override object Clone() {
			SqlLike obj = new SqlLike();
			if (Argument != null) {
				obj.Argument = (SqlNode)Argument.Clone();
			}
			if (Pattern != null) {
				obj.Pattern = (SqlNode)Pattern.Clone();
			}
			if (Escape != null) {
				obj.Escape = (SqlNode)Escape.Clone();
			}
			return obj;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
			=> visitor.VisitLike(this);

		internal override void Accept(SqlVisitor visitor)
			=> visitor.VisitLike(this);
	}

	internal sealed class SqlUnary : SqlNode {
		internal UnaryOperation Operation;

		internal SqlNode Argument;

		internal SqlUnary()
			: base(SqlNodeType.Unary) {
		}

		internal SqlUnary(UnaryOperation operation)
			: this() {
			Operation = operation;
		}

		/// <summary>
		/// Constructors chain down to the base call that sets the node type.
		/// </summary>
		internal SqlUnary(UnaryOperation operation, SqlNode argument)
			: this(operation) {
			Argument = argument;
		}

		public override object Clone() {
			SqlUnary val = new SqlUnary();
			val.Operation = Operation;
			if (Argument != null) {
				val.Argument = (SqlNode)Argument.Clone();
			}
			return (object)val;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
			=> visitor.VisitUnary(this);

		internal override void Accept(SqlVisitor visitor)
			=> visitor.VisitUnary(this);
	}

	/// <summary>
	/// Clone and VisitBetween both tolerate null Argument, Begin or End.
	/// </summary>
	internal sealed class SqlBetween : SqlNode {
		internal SqlNode Argument;

		internal SqlNode Begin;

		internal SqlNode End;

		internal SqlBetween()
			: base(SqlNodeType.Between) {
		}

		internal SqlBetween(SqlNode argument, SqlNode begin, SqlNode end)
			: this() {
			Argument = argument;
			Begin = begin;
			End = end;
		}

		public override object Clone() {
			SqlBetween obj = new SqlBetween();
			if (Argument != null) {
				obj.Argument = (SqlNode)Argument.Clone();
			}
			if (Begin != null) {
				obj.Begin = (SqlNode)Begin.Clone();
			}
			if (End != null) {
				obj.End = (SqlNode)End.Clone();
			}
			return obj;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
			=> visitor.VisitBetween(this);

		internal override void Accept(SqlVisitor visitor)
			=> visitor.VisitBetween(this);
	}

	/// <summary>
	/// When[i] pairs with Then[i]; Else is the fallback and may be null.
	/// </summary>
	internal sealed class SqlCase : SqlNode {
		internal SqlNode Input;

		internal List<SqlNode> When;

		internal List<SqlNode> Then;

		internal SqlNode Else;

		/// <summary>
		/// True for the simple form, which compares Input against each When; false for the searched
		/// form, where each When is a condition.
		/// </summary>
		internal bool IsSimpleFormat
			=> Input != null;

		internal SqlCase()
			: base(SqlNodeType.Case) {
			When = new List<SqlNode>();
			Then = new List<SqlNode>();
		}

		/// <summary>
		/// When and Then are cloned as separate lists, so a count mismatch is kept rather than
		/// checked; null lists leave the constructor's empty ones, and items are cloned without
		/// null checks.
		/// </summary>
		public override object Clone() {
			SqlCase val = new SqlCase();
			if (Input != null) {
				val.Input = (SqlNode)Input.Clone();
			}
			if (Else != null) {
				val.Else = (SqlNode)Else.Clone();
			}
			if (When != null) {
				val.When = new List<SqlNode>(When.Count);
				foreach (SqlNode item in When) {
					val.When.Add((SqlNode)item.Clone());
				}
			}
			if (Then != null) {
				val.Then = new List<SqlNode>(Then.Count);
				foreach (SqlNode item2 in Then) {
					val.Then.Add((SqlNode)item2.Clone());
				}
			}
			return (object)val;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
			=> visitor.VisitCase(this);

		internal override void Accept(SqlVisitor visitor)
			=> visitor.VisitCase(this);
	}
}
