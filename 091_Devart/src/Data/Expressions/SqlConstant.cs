/*
 * Holds a literal value in the SQL expression tree together with its declared SQL type and its
 * original source text.
 */
using System;
using System.Data.Common;

namespace Devart.Data.Expressions
{
  internal sealed class SqlConstant : SqlNode
  {
    internal object Value;
    internal SqlDataType ValueType;
    internal string OriginalValue;

    internal SqlConstant()
      : base(SqlNodeType.Constant)
    {
      // Constants are typed String unless a type is given.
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
      SqlConstant constant = new SqlConstant();
      // Value is copied by reference, so a mutable value object is shared between the original and
      // the clone.
      constant.Value = Value;
      constant.ValueType = ValueType;
      constant.OriginalValue = OriginalValue;
      return constant;
    }

    internal override SqlNode Accept(SqlRewriter visitor) { return visitor.VisitConstant(this); }
    internal override void Accept(SqlVisitor visitor) { visitor.VisitConstant(this); }
  }
}
