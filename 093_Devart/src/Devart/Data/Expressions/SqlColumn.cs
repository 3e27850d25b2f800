/*
 * Represents a column in a parsed SQL tree, either a plain column reference or a computed column.
 * It carries a name, table, alias and owner alias, plus an optional expression subtree. Visitors
 * and rewriters reach it through double dispatch to VisitColumn.
 */
using System;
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

    internal SqlColumn() : base(SqlNodeType.Column)
    {
      // ColumnType starts as Unknown, and nothing here derives a type from Name or Expression.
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
        // A column counts as a star selection only when Name is exactly "*".
        return (this.Name == "*");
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
      // The expression subtree is cloned as well, so rewriting the copy's expression leaves the
      // source column unchanged.
      if (this.Expression != null)
        sqlColumn.Expression = (SqlNode)this.Expression.Clone();
      return sqlColumn;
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
