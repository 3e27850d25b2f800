/*
 * Describes one column reference in a SQL expression tree: name, table, alias, owning alias, type,
 * and an optional computed expression. Clone copies the fields and deep-copies the expression.
 * Accept sends the node to VisitColumn on a rewriter or visitor.
 */
using Devart.Data;
using System.Diagnostics;

namespace Devart.Data.Expressions
{
  [DebuggerDisplay("{Type} : {OwnerAlias}.{Name} {Alias}, {TableName}")]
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
      // Stays Unknown until a caller sets a real type.
      this.ColumnType = SqlDataType.Unknown;
    }

    internal bool IsExpression
    {
      get
      {
        return this.Expression != null;
      }
    }

    internal bool IsStar
    {
      get
      {
        // True only when Name is exactly "*".
        return this.Name == "*";
      }
    }

    public override object Clone()
    {
      SqlColumn sqlColumn = new SqlColumn();
      sqlColumn.Name = this.Name;
      sqlColumn.TableName = this.TableName;
      sqlColumn.Alias = this.Alias;
      sqlColumn.OwnerAlias = this.OwnerAlias;
      sqlColumn.ColumnType = this.ColumnType;
      if (this.Expression != null)
        sqlColumn.Expression = (SqlNode) this.Expression.Clone();
      return (object) sqlColumn;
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
}
