/*
 * A SQL expression-tree node for one column of a table definition: name, data type, nullability,
 * key and uniqueness flags, and the precision, scale and length sizes. The two Accept overloads
 * hand the node to a rewriter's or visitor's VisitColumnDeclaration.
 */
namespace Devart.Data.Expressions
{
  internal sealed class SqlColumnDeclaration : SqlNode
  {
    internal string Name;
    internal SqlDataType DataType;
    internal bool NotNull;
    internal bool Key;
    internal bool Unique;
    internal int Precision;
    internal int Scale;
    internal int Length;

    internal SqlColumnDeclaration(string name, SqlDataType dataType, bool key, bool notNull)
      : base(SqlNodeType.ColumnDeclaration)
    {
      Name = name;
      DataType = dataType;
      NotNull = notNull;
      // A key column is always marked Unique as well; a non-key column starts non-unique, and its
      // Unique flag and its size fields must be set after construction.
      if (key)
      {
        Key = true;
        Unique = true;
      }
    }

    public override object Clone()
    {
      // Passing Key back to the constructor also restores Unique, and Unique set by itself on a
      // non-key column is copied below.
      SqlColumnDeclaration result = new SqlColumnDeclaration(Name, DataType, Key, NotNull);
      result.Unique = Unique;
      result.Precision = Precision;
      result.Scale = Scale;
      result.Length = Length;
      return result;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitColumnDeclaration(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitColumnDeclaration(this);
    }
  }
}
