/*
 * Base nodes for DML statements in the SQL expression tree. They hold the target table and an
 * optional RETURNING select. The update-style base keeps column and value lists that are created
 * on first add and can be deep-copied into a clone.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  #region SqlDmlStatement
  internal abstract class SqlDmlStatement : SqlNode
  {
    internal SqlTable Table;
    internal SqlSelect Returning;

    internal SqlDmlStatement(SqlNodeType type)
      : base(type)
    {
    }

    /// <summary>
    /// False both when Returning is null and when it has no columns.
    /// </summary>
    internal bool HasReturning
    {
      get => Returning != null ? Returning.Columns.Count > 0 : false;
    }
  }
  #endregion

  #region SqlUpdateStatementBase
  internal abstract class SqlUpdateStatementBase : SqlDmlStatement
  {
    internal List<SqlColumn> Columns;
    internal List<SqlNode> Values;

    internal SqlUpdateStatementBase(SqlNodeType type)
      : base(type)
    {
    }

    #region Methods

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
    /// Each node is cloned individually, so the copy shares no nodes with the source. A list that
    /// is null here stays null in the clone.
    /// </summary>
    protected void CloneColumnsAndValues(SqlUpdateStatementBase clone)
    {
      if (Columns != null)
      {
        clone.Columns = new List<SqlColumn>(Columns.Count);
        foreach (SqlNode node in Columns)
          clone.Columns.Add((SqlColumn)node.Clone());
      }
      if (Values != null)
      {
        clone.Values = new List<SqlNode>(Values.Count);
        foreach (SqlNode node in Values)
          clone.Values.Add((SqlNode)node.Clone());
      }
    }

    #endregion
  }
  #endregion
}
