using System;

namespace Devart.Data.Expressions
{
  /// <summary>
  /// Represents the SQL table.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("{Type} : {Alias}, {Name}")]
  internal sealed class SqlTable : SqlInput
  {
    internal string Name;
    internal string CustomQuery;

    /// <summary>
    /// Tables always open a new alias scope.
    /// </summary>
    internal SqlTable()
      : base(SqlNodeType.Table)
    {
      Scoped = true;
    }

    internal SqlTable(string name)
      : this()
    {
      this.Name = name;
    }

    internal bool IsDefiningQuery
    {
      get { return !string.IsNullOrEmpty(this.CustomQuery); }
    }
    
    /// <summary>
    /// CustomQuery is copied, so a clone keeps IsDefiningQuery; Scoped is not, and comes back true
    /// from the constructor.
    /// </summary>
    public override object Clone()
    {
      SqlTable clone = new SqlTable();
      clone.Alias = this.Alias;
      clone.Name = this.Name;
      clone.CustomQuery = this.CustomQuery;
      return clone;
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
