/*
 * Represents a binary operator node in the SQL expression tree, holding the operation and its two
 * operand subtrees, with helpers that classify the operator and a deep Clone.
 */
namespace Devart.Data.Expressions
{
  internal sealed class SqlBinary : SqlNode
  {
    internal BinaryOperation Operation;
    internal SqlNode Left;
    internal SqlNode Right;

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
    /// True for exactly four operations: Plus, Minus, Multiply and Divide; any other operation
    /// yields false.
    /// </summary>
    internal bool IsArithmetic
    {
      get
      {
        if (this.Operation != BinaryOperation.Divide && this.Operation != BinaryOperation.Minus && this.Operation != BinaryOperation.Multiply)
          return this.Operation == BinaryOperation.Plus;
        return true;
      }
    }

    /// <summary>
    /// True for the six operations Equals, NotEquals, LessThan, LessThanOrEquals, GreaterThan and
    /// GreaterThanOrEquals.
    /// </summary>
    internal bool IsComparison
    {
      get
      {
        if (this.Operation != BinaryOperation.Equals && this.Operation != BinaryOperation.GreaterThan && this.Operation != BinaryOperation.GreaterThanOrEquals && this.Operation != BinaryOperation.LessThan && this.Operation != BinaryOperation.LessThanOrEquals)
          return this.Operation == BinaryOperation.NotEquals;
        return true;
      }
    }

    /// <summary>
    /// Copies recursively: each non-null operand is cloned, so rewriting the copy cannot alter this
    /// node's subtrees, and a null operand stays null.
    /// </summary>
    public override object Clone()
    {
      SqlBinary m = new SqlBinary();
      m.Operation = this.Operation;
      if (this.Left != null)
        m.Left = (SqlNode) this.Left.Clone();
      if (this.Right != null)
        m.Right = (SqlNode) this.Right.Clone();
      return (object) m;
    }

    /// <summary>
    /// Double dispatch: the rewriter's VisitBinary decides how the children are walked and which
    /// node replaces this one.
    /// </summary>
    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitBinary(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitBinary(this);
    }
  }
}
