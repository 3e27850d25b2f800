/*
 * Represents a named table node. It may carry CustomQuery text, and IsDefiningQuery reports
 * whether that text is non-empty. Accept dispatches to VisitTable.
 */
using Devart.Data;
using System.Diagnostics;

namespace Devart.Data.Expressions
{
  [DebuggerDisplay("{Type} : {Alias}, {Name}")]
  internal sealed class SqlTable : SqlInput
  {
    internal string Name;
    internal string CustomQuery;

    internal SqlTable()
      : base(SqlNodeType.Table)
    {
      // Every table node starts scoped, including copies made by Clone.
      this.Scoped = true;
    }

    internal SqlTable(string name)
      : this()
    {
      this.Name = name;
    }

    internal bool IsDefiningQuery
    {
      get
      {
        return !string.IsNullOrEmpty(this.CustomQuery);
      }
    }

    public override object Clone()
    {
      // The copy keeps only Alias and Name. CustomQuery stays null, so IsDefiningQuery is false on
      // the copy.
      return (object) new SqlTable() { Alias = this.Alias, Name = this.Name };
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
