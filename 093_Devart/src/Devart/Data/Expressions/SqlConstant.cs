/*
 * Holds a literal value in the SQL tree: the value, its SQL data type and its source text. It
 * dispatches to VisitConstant on visitors and rewriters.
 */
using System;

namespace Devart.Data.Expressions
{
  internal sealed class SqlConstant : SqlNode
  {
    internal object Value;
    internal SqlDataType ValueType;
    internal string OriginalValue;

    internal SqlConstant() : base(SqlNodeType.Constant)
    {
      // A constant has type String unless the two-argument constructor supplies another type.
      this.ValueType = SqlDataType.String;
    }

    internal SqlConstant(object value) : this()
    {
      this.Value = value;
    }

    internal SqlConstant(object value, SqlDataType dataType) : this()
    {
      this.Value = value;
      this.ValueType = dataType;
    }

    public override object Clone()
    {
      // The copy shares the same Value reference, so the two nodes share a mutable value object.
      return new SqlConstant {
        Value = this.Value,
        ValueType = this.ValueType,
        OriginalValue = this.OriginalValue
      };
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
