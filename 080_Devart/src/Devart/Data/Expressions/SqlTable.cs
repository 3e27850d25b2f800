/*
 * Represents a table source in the SQL expression tree, named by table name and optionally backed
 * by custom query text that defines its contents.
 */
using System;
using System.Diagnostics;

namespace Devart.Data.Expressions
{
  [DebuggerDisplay("{Type} : {Alias}, {Name}")]
  internal sealed class SqlTable : SqlInput
  {
    internal string Name;
    internal string CustomQuery;

    /// <summary>
    /// Every table is scoped, and Clone relies on this constructor to set that flag rather than
    /// copying it.
    /// </summary>
    internal SqlTable()
      : base(SqlNodeType.Table)
    {
      this.Scoped = true;
    }

    internal SqlTable(string name)
      : this()
    {
      this.Name = name;
    }

    /// <summary>
    /// False for both a null and an empty CustomQuery, so an empty string does not make the table
    /// query-defined.
    /// </summary>
    internal bool IsDefiningQuery
    {
      get
      {
        return !string.IsNullOrEmpty(this.CustomQuery);
      }
    }

    /// <summary>
    /// CustomQuery is copied, so a clone keeps IsDefiningQuery.
    /// </summary>
    public override object Clone()
    {
      SqlTable m = new SqlTable();
      m.Alias = this.Alias;
      m.Name = this.Name;
      m.CustomQuery = this.CustomQuery;
      return (object) m;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitTable(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitTable(this);
    }
  }
}
