/*
 * Represents a literal value in the SQL expression tree, tagged with its SQL data type and an
 * optional source text, with support for cloning and visitor dispatch.
 */
using System;

namespace Devart.Data.Expressions
{
  internal sealed class SqlConstant : SqlNode
  {
    internal object Value;
    internal SqlDataType ValueType;
    internal string OriginalValue;

    /// <summary>
    /// ValueType defaults to String, so a constant built from a value alone is typed as a string
    /// whatever the value holds.
    /// </summary>
    internal SqlConstant()
      : base(SqlNodeType.Constant)
    {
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

    /// <summary>
    /// Value is copied by reference, so a mutable value object is shared between the original and
    /// the clone.
    /// </summary>
    public override object Clone()
    {
      SqlConstant m = new SqlConstant();
      m.Value = this.Value;
      m.ValueType = this.ValueType;
      m.OriginalValue = this.OriginalValue;
      return (object) m;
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
