/*
 * Defines SQL expression-tree nodes for LIMIT, CASE, CAST, unary operators, joins, ORDER BY items
 * and EXISTS, plus the abstract base for aliased row sources. Each node holds its children in
 * fields and deep-copies them in Clone. Each node also dispatches to the matching method of either
 * a rewriting visitor, which returns a replacement node, or a plain visitor. Clone skips null
 * children, so a partly built node can still be copied.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Devart.Data.Expressions
{
	internal sealed class SqlLimit : SqlNode
	{
		/// <summary>
		/// Either may be null; Clone and the default visitor both skip a null Count or Offset.
		/// </summary>
		internal SqlNode Count;
		internal SqlNode Offset;

		internal SqlLimit() : base(SqlNodeType.Limit)
		{
		}

		internal SqlLimit(SqlNode count, SqlNode offset) : this()
		{
			Count = count;
			Offset = offset;
		}

		public override object Clone()
		{
			SqlLimit clone = new SqlLimit();
			if (Count != null)
				clone.Count = (SqlNode)Count.Clone();
			if (Offset != null)
				clone.Offset = (SqlNode)Offset.Clone();
			return clone;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitLimit(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitLimit(this);
		}
	}

	internal sealed class SqlCase : SqlNode
	{
		internal SqlNode Input;
		internal List<SqlNode> When;
		internal List<SqlNode> Then;
		internal SqlNode Else;

		internal SqlCase() : base(SqlNodeType.Case)
		{
			When = new List<SqlNode>();
			Then = new List<SqlNode>();
		}

		/// <summary>
		/// The simple form has an Input operand; the searched form leaves Input null.
		/// </summary>
		internal bool IsSimpleFormat
		{
			get { return Input != null; }
		}

		public override object Clone()
		{
			SqlCase clone = new SqlCase();
			if (Input != null)
				clone.Input = (SqlNode)Input.Clone();
			if (Else != null)
				clone.Else = (SqlNode)Else.Clone();
			if (When != null)
			{
				// Copy lists are sized from the source and filled with cloned elements, so the
				// copy shares no child node with the original; a null source list leaves the empty
				// list made by the constructor in place.
				clone.When = new List<SqlNode>(When.Count);
				foreach (SqlNode node in When)
					clone.When.Add((SqlNode)node.Clone());
			}
			if (Then != null)
			{
				clone.Then = new List<SqlNode>(Then.Count);
				foreach (SqlNode node in Then)
					clone.Then.Add((SqlNode)node.Clone());
			}
			return clone;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitCase(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitCase(this);
		}
	}

	internal sealed class SqlCast : SqlNode
	{
		internal SqlNode Input;
		internal string TypeName;

		internal SqlCast() : base(SqlNodeType.Cast)
		{
		}

		public override object Clone()
		{
			SqlCast clone = new SqlCast();
			if (Input != null)
				clone.Input = (SqlNode)Input.Clone();
			// TypeName is a string, so it is assigned rather than cloned.
			clone.TypeName = TypeName;
			return clone;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitCast(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitCast(this);
		}
	}

	internal sealed class SqlUnary : SqlNode
	{
		internal UnaryOperation Operation;
		internal SqlNode Argument;

		internal SqlUnary() : base(SqlNodeType.Unary)
		{
		}

		internal SqlUnary(UnaryOperation operation) : this()
		{
			Operation = operation;
		}

		internal SqlUnary(UnaryOperation operation, SqlNode argument) : this(operation)
		{
			Argument = argument;
		}

		public override object Clone()
		{
			SqlUnary clone = new SqlUnary();
			// The operation value is copied as is; only the argument subtree is deep-copied.
			clone.Operation = Operation;
			if (Argument != null)
				clone.Argument = (SqlNode)Argument.Clone();
			return clone;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitUnary(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitUnary(this);
		}
	}

	internal sealed class SqlJoin : SqlInput
	{
		internal SqlJoinType JoinType;
		internal SqlInput Left;
		internal SqlInput Right;
		internal SqlNode Condition;

		internal SqlJoin() : base(SqlNodeType.Join)
		{
		}

		public override object Clone()
		{
			SqlJoin clone = new SqlJoin();
			// Alias and Scoped belong to the SqlInput base and must be copied here too, because
			// the new instance starts with default values.
			clone.Alias = Alias;
			clone.Scoped = Scoped;
			clone.JoinType = JoinType;
			if (Left != null)
				clone.Left = (SqlInput)Left.Clone();
			if (Right != null)
				clone.Right = (SqlInput)Right.Clone();
			if (Condition != null)
				clone.Condition = (SqlNode)Condition.Clone();
			return clone;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitJoin(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitJoin(this);
		}
	}

	[DebuggerDisplay("{Type} : {Alias}")]
	internal abstract class SqlInput : SqlNode
	{
		internal string Alias;
		internal bool Scoped;

		internal SqlInput(SqlNodeType type) : base(type)
		{
		}
	}

	internal sealed class OrderItem : SqlNode
	{
		internal SqlNode Argument;
		internal bool Ascending;

		internal OrderItem(SqlNode argument, bool asc) : base(SqlNodeType.OrderItem)
		{
			Argument = argument;
			Ascending = asc;
		}

		public override object Clone()
		{
			// OrderItem has no parameterless constructor, so the argument is cloned first and
			// passed in with the sort direction.
			SqlNode argument = null;
			if (Argument != null)
				argument = (SqlNode)Argument.Clone();
			return new OrderItem(argument, Ascending);
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitOrderItem(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitOrderItem(this);
		}
	}

	internal sealed class SqlExists : SqlNode
	{
		/// <summary>
		/// The argument is typed as SqlInput, so its clone is cast back to that type.
		/// </summary>
		internal SqlInput Argument;

		internal SqlExists() : base(SqlNodeType.Exists)
		{
		}

		public override object Clone()
		{
			SqlExists clone = new SqlExists();
			if (Argument != null)
				clone.Argument = (SqlInput)Argument.Clone();
			return clone;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitExists(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitExists(this);
		}
	}
}
