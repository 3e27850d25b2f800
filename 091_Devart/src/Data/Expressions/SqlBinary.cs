/*
 * Represents a two-operand node in the SQL expression tree, pairing an operation with left and
 * right operands, classifying the operation, and supporting deep copy and visitor dispatch.
 */
namespace Devart.Data.Expressions
{
  internal sealed class SqlBinary : SqlNode
  {
    internal BinaryOperation Operation;
    internal SqlNode Left;
    internal SqlNode Right;

    /// <summary>
    /// Leaves Operation at its default and both operands null; Clone starts from this.
    /// </summary>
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

    internal bool IsArithmetic
    {
      get
      {
        // True only for the four arithmetic operators; comparisons and everything else give false.
        return Operation == BinaryOperation.Divide
          || Operation == BinaryOperation.Minus
          || Operation == BinaryOperation.Multiply
          || Operation == BinaryOperation.Plus;
      }
    }

    internal bool IsComparison
    {
      get
      {
        return Operation == BinaryOperation.Equals
          || Operation == BinaryOperation.GreaterThan
          || Operation == BinaryOperation.GreaterThanOrEquals
          || Operation == BinaryOperation.LessThan
          || Operation == BinaryOperation.LessThanOrEquals
          || Operation == BinaryOperation.NotEquals;
      }
    }

    public override object Clone()
    {
      // Deep copy: each non-null operand is cloned recursively, so edits to the copy's subtrees do
      // not reach the original. Null operands stay null.
      SqlBinary binary = new SqlBinary();
      binary.Operation = Operation;
      if (Left != null) binary.Left = (SqlNode)Left.Clone();
      if (Right != null) binary.Right = (SqlNode)Right.Clone();
      return binary;
    }

    /// <summary>
    /// A rewriter may return a replacement node, while a plain visitor only walks the tree.
    /// </summary>
    internal override SqlNode Accept(SqlRewriter visitor) { return visitor.VisitBinary(this); }
    internal override void Accept(SqlVisitor visitor) { visitor.VisitBinary(this); }
  }
}
