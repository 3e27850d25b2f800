/*
 * Shared base for update-like statements. Target columns and values are kept in two lists that
 * stay null until the first add.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  internal abstract class SqlUpdateStatementBase : SqlDmlStatement
  {
    internal List<SqlColumn> Columns;
    internal List<SqlNode> Values;

    internal SqlUpdateStatementBase(SqlNodeType type)
      : base(type)
    {
    }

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
    /// Deep-copies both lists by cloning each node. A list that is null stays null in the clone
    /// rather than becoming empty.
    /// </summary>
    protected void CloneColumnsAndValues(SqlUpdateStatementBase clone)
    {
      if (Columns != null)
      {
        clone.Columns = new List<SqlColumn>(Columns.Count);
        foreach (SqlNode n in Columns)
          clone.Columns.Add((SqlColumn)n.Clone());
      }

      if (Values != null)
      {
        clone.Values = new List<SqlNode>(Values.Count);
        foreach (SqlNode n in Values)
          clone.Values.Add((SqlNode)n.Clone());
      }
    }
  }
}
