/*
 * A SQL expression-tree node for dropping a table by name. The constructor sets IfExists to true,
 * so a caller that wants a plain drop must clear it, and Clone copies the flag.
 */
namespace Devart.Data.Expressions
{
  internal sealed class SqlDropTable : SqlNode
  {
    internal string TableName;
    internal bool IfExists;

    internal SqlDropTable(string tableName)
      : base(SqlNodeType.DropTable)
    {
      TableName = tableName;
      IfExists = true;
    }

    public override object Clone()
    {
      SqlDropTable result = new SqlDropTable(TableName);
      result.IfExists = IfExists;
      return result;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitDropTable(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitDropTable(this);
    }
  }
}
