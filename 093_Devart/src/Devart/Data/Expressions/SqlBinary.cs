/*
 * Models a binary SQL expression: an operation applied to a left and a right operand node. It can
 * report whether the operation is arithmetic or a comparison, deep-copy itself, and pass itself to
 * the VisitBinary handler of a rewriter or a visitor.
 */
using Devart.Data.Expressions;
using Devart.Data;

namespace Devart.Data.Expressions
{
	internal sealed class SqlBinary : SqlNode
	{
		internal SqlBinary()
			: base(SqlNodeType.Binary)
		{
		}

		internal SqlBinary(BinaryOperation operation)
			: this()
		{
			this.Operation = operation;
		}

		internal SqlBinary(BinaryOperation operation, SqlNode left, SqlNode right)
			: this(operation)
		{
			this.Left = left;
			this.Right = right;
		}

		/// <summary>
		/// True only for Plus, Minus, Multiply and Divide; And and every other operation give
		/// false.
		/// </summary>
		internal bool IsArithmetic
		{
			get
			{
				return Operation == BinaryOperation.Plus
					|| Operation == BinaryOperation.Minus
					|| Operation == BinaryOperation.Multiply
					|| Operation == BinaryOperation.Divide;
			}
		}

		internal bool IsComparison
		{
			get
			{
				return Operation == BinaryOperation.Equals
					|| Operation == BinaryOperation.NotEquals
					|| Operation == BinaryOperation.GreaterThan
					|| Operation == BinaryOperation.GreaterThanOrEquals
					|| Operation == BinaryOperation.Less
					|| Operation == BinaryOperation.LessThanOrEquals;
			}
		}

		/// <summary>
		/// Copies the operation and deep-clones each operand that is set, so a null Left or Right
		/// stays null in the copy.
		/// </summary>
		public override object Clone()
		{
			SqlBinary binary = new SqlBinary();
			binary.Operation = Operation;
			if (Left != null)
				binary.Left = (SqlNode)Left.Clone();
			if (Right != null)
				binary.Right = (SqlNode)Right.Clone();
			return binary;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitBinary(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitBinary(this);
		}

		internal BinaryOperation Operation;
		internal SqlNode Left;
		internal SqlNode Right;
	}
}
