/*
 * Represents a parameter placeholder in the SQL expression tree, identified by name and carrying
 * an optional declared data type.
 */
namespace Devart.Data.Expressions
{
  internal sealed class SqlParameter : SqlNode
  {
    internal string Name;
    internal SqlDataType DataType;

    internal SqlParameter()
      : base(SqlNodeType.Parameter)
    {
    }

    /// <summary>
    /// DataType stays Unknown unless given, and ParameterCollector then registers the parameter as
    /// a string.
    /// </summary>
    internal SqlParameter(string name, SqlDataType dataType = SqlDataType.Unknown)
      : this()
    {
      this.Name = name;
      this.DataType = dataType;
    }

    /// <summary>
    /// Only a null name marks the parameter unnamed; an empty string still counts as named.
    /// </summary>
    internal bool IsUnnamed
    {
      get
      {
        return this.Name == null;
      }
    }

    public override object Clone()
    {
      SqlParameter m = new SqlParameter();
      m.Name = this.Name;
      m.DataType = this.DataType;
      return (object) m;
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
