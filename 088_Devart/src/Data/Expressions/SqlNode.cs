/*
 * Defines three expression-tree nodes: a column reference, a binary operation and a constant. Each
 * Clone copies its child nodes deeply, so a rewriter can change a copy without touching the source
 * tree. Each pair of Accept overloads dispatches to the matching method of a SqlVisitor or of a
 * SqlRewriter, and the rewriter's result may replace the node.
 */
using System;

namespace Devart.Data.Expressions
{
  /// <summary>
  /// Represents SQL Column.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("{Type} : {OwnerAlias}.{Name} {Alias}, {TableName}")]
  internal sealed class SqlColumn : SqlNode
  {
    internal string Name;
    internal string TableName;
    internal string Alias;
    internal string OwnerAlias;
    internal SqlDataType ColumnType;
    internal SqlNode Expression;

    internal SqlColumn()
      : base(SqlNodeType.Column)
    {
      // A new column has Unknown type until a caller sets ColumnType.
      this.ColumnType = SqlDataType.Unknown;
    }

    /// <summary>
    /// A column counts as computed when Expression is set, whatever Name holds.
    /// </summary>
    internal bool IsExpression { get { return this.Expression != null; } }
    /// <summary>
    /// Exact match only, so a Name of "t.*" does not count as a star.
    /// </summary>
    internal bool IsStar { get { return this.Name == "*"; } }

    public override object Clone()
    {
      SqlColumn clone = new SqlColumn();
      clone.Name = this.Name;
      clone.TableName = this.TableName;
      clone.Alias = this.Alias;
      clone.OwnerAlias = this.OwnerAlias;
      clone.ColumnType = this.ColumnType;
      if (this.Expression != null)
        clone.Expression = (SqlNode)this.Expression.Clone();
      return clone;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitColumn(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitColumn(this);
    }
  }

  /// <summary>
  /// Represents the SQL binary.
  /// </summary>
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
    /// True only for the four operations listed; comparisons and any other operation give false.
    /// </summary>
    internal bool IsArithmetic
    {
      get
      {
        return this.Operation == BinaryOperation.Divide
          || this.Operation == BinaryOperation.Minus
          || this.Operation == BinaryOperation.Multiply
          || this.Operation == BinaryOperation.Plus;
      }
    }

    /// <summary>
    /// Six comparison operations; arithmetic ones give false here, so no operation is both
    /// arithmetic and comparison.
    /// </summary>
    internal bool IsComparison
    {
      get
      {
        return this.Operation == BinaryOperation.Equals
          || this.Operation == BinaryOperation.GreaterThan
          || this.Operation == BinaryOperation.GreaterThanOrEquals
          || this.Operation == BinaryOperation.LessThan
          || this.Operation == BinaryOperation.LessThanOrEquals
          || this.Operation == BinaryOperation.NotEquals;
      }
    }

    public override object Clone()
    {
      SqlBinary clone = new SqlBinary();
      clone.Operation = this.Operation;
      // Null sides stay null, so a half-built node clones without error.
      if (this.Left != null)
        clone.Left = (SqlNode)this.Left.Clone();
      if (this.Right != null)
        clone.Right = (SqlNode)this.Right.Clone();
      return clone;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitBinary(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitBinary(this);
    }
  }

  /// <summary>
  /// Represents the SQL constant value.
  /// </summary>
  internal sealed class SqlConstant : SqlNode
  {
    internal object Value;
    internal SqlDataType ValueType;
    internal string OriginalValue;

    internal SqlConstant()
      : base(SqlNodeType.Constant)
    {
      // Constants default to String type, so new SqlConstant(5) keeps ValueType String unless the
      // two-argument constructor sets another.
      this.ValueType = SqlDataType.String;
    }

    internal SqlConstant(object value)
      : this()
    {
      this.Value = value;
    }

    internal SqlConstant(object value, SqlDataType dataType)
      : this()
    {
      this.Value = value;
      this.ValueType = dataType;
    }

    public override object Clone()
    {
      SqlConstant clone = new SqlConstant();
      // Value is a reference copy, so a mutable value object is shared by the clone and the
      // source.
      clone.Value = this.Value;
      clone.ValueType = this.ValueType;
      clone.OriginalValue = this.OriginalValue;
      return clone;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitConstant(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitConstant(this);
    }
  }
}
