/*
 * A SQL expression-tree node for a table definition, holding the table name, a temp-table flag and
 * the column declarations in list order. Rewriters and visitors reach it through Accept, which
 * dispatches to VisitTableDeclaration.
 */
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  internal sealed class SqlTableDeclaration : SqlNode
  {
    internal string Name;
    internal bool IsTemp;
    /// <summary>
    /// Starts empty, so callers add columns after construction without creating the list.
    /// </summary>
    internal List<SqlColumnDeclaration> ColumnDeclarations = new List<SqlColumnDeclaration>();

    internal SqlTableDeclaration(string name)
      : base(SqlNodeType.TableDeclaration)
    {
      Name = name;
    }

    public override object Clone()
    {
      // The clone copies the name, the temp flag and cloned column declarations.
      SqlTableDeclaration result = new SqlTableDeclaration(this.Name);
      result.IsTemp = this.IsTemp;
      foreach (SqlColumnDeclaration column in ColumnDeclarations)
        result.ColumnDeclarations.Add((SqlColumnDeclaration)column.Clone());
      return result;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitTableDeclaration(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitTableDeclaration(this);
    }
  }
}
