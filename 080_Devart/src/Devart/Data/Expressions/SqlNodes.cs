/*
 * Defines SQL expression tree nodes: a column reference that may carry a computed expression, and
 * DML statement bases holding a target table, an optional RETURNING select and lazily created
 * column and value lists. Column expressions and the column and value lists are cloned element by
 * element, so a copy can be rewritten apart from its source.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  #region SqlColumn
  [DebuggerDisplay("{Type} : {OwnerAlias}.{Name} {Alias}, {TableName}")]
  internal sealed class SqlColumn : SqlNode
  {
    internal string Name;
    internal string TableName;
    internal string Alias;
    internal string OwnerAlias;
    internal SqlDataType ColumnType;
    internal SqlNode Expression;

    internal SqlColumn() : base(SqlNodeType.Column) => ColumnType = SqlDataType.Unknown;

    internal bool IsExpression => Expression != null;

    internal bool IsStar => Name == "*";

    /// <summary>
    /// Strings are shared, being immutable; Expression is cloned recursively so the copy owns a
    /// separate tree.
    /// </summary>
    public override object Clone()
    {
      var clone = new SqlColumn() {Name = Name, TableName = TableName, Alias = Alias, OwnerAlias = OwnerAlias, ColumnType = ColumnType};
      if (Expression != null)
        clone.Expression = (SqlNode) Expression.Clone();
      return clone;
    }

    internal override SqlNode Accept(SqlRewriter visitor) => visitor.VisitColumn(this);
    internal override void Accept(SqlVisitor visitor) => visitor.VisitColumn(this);
  }
  #endregion

  #region SqlDmlStatement
  internal abstract class SqlDmlStatement : SqlNode
  {
    internal SqlTable Table;
    internal SqlSelect Returning;

    internal SqlDmlStatement(SqlNodeType type) : base(type)
    {
    }

    /// <summary>
    /// True only when a Returning select exists and lists at least one column; an empty select
    /// counts as none.
    /// </summary>
    internal bool HasReturning => Returning != null && Returning.Columns.Count > 0;
  }
  #endregion

  #region SqlUpdateStatementBase
  internal abstract class SqlUpdateStatementBase : SqlDmlStatement
  {
    internal List<SqlColumn> Columns;
    internal List<SqlNode> Values;

    internal SqlUpdateStatementBase(SqlNodeType type) : base(type)
    {
    }

    /// <summary>
    /// Lists are created on first add, so Columns and Values stay null until something is added.
    /// </summary>
    internal void AddColumn(SqlColumn col)
    {
      if (Columns == null)
        Columns = new List<SqlColumn>();
      Columns.Add(col);
    }

    internal void AddValue(SqlNode val)
    {
      if (Values == null)
        Values = new List<SqlNode>();
      Values.Add(val);
    }

    /// <summary>
    /// A null list here leaves the clone's list as it was, rather than setting it to an empty list.
    /// </summary>
    protected void CloneColumnsAndValues(SqlUpdateStatementBase clone)
    {
      if (Columns != null)
      {
        clone.Columns = new List<SqlColumn>(Columns.Count);
        foreach (SqlNode col in Columns)
          clone.Columns.Add((SqlColumn)col.Clone());
      }
      if (Values != null)
      {
        clone.Values = new List<SqlNode>(Values.Count);
        foreach (SqlNode val in Values)
          clone.Values.Add((SqlNode)val.Clone());
      }
    }
  }
  #endregion
}
