/*
 * Represents a query parameter, identified by name and an optional data type, and dispatched to
 * VisitParameter by visitors and rewriters.
 */
namespace Devart.Data.Expressions
{
  internal sealed class SqlParameter : SqlNode
  {
    internal string Name;
    internal SqlDataType DataType;

    internal SqlParameter() : base(SqlNodeType.Parameter)
    {
    }

    /// <summary>
    /// DataType is Unknown when the caller does not supply one.
    /// </summary>
    internal SqlParameter(string name, SqlDataType dataType = SqlDataType.Unknown) : this()
    {
      this.Name = name;
      this.DataType = dataType;
    }

    internal bool IsUnnamed
    {
      get
      {
        // Only a null Name makes a parameter unnamed.
        return (this.Name == null);
      }
    }

    public override object Clone()
    {
      return new SqlParameter {
        Name = this.Name,
        DataType = this.DataType
      };
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitParameter(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitParameter(this);
    }
  }
}
