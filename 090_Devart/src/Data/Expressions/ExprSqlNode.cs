/*
 * Defines the LIMIT node, which holds a row count and an offset, and SqlInput, the base for source
 * nodes that carry an alias.
 */
namespace Devart.Data.Expressions {

  internal sealed class SqlLimit : SqlNode {
    internal SqlNode Count;
    internal SqlNode Offset;

    internal SqlLimit() : base(SqlNodeType.Limit)
    {
    }

    internal SqlLimit(SqlNode count, SqlNode offset)
      : this()
    {
      Count = count;
      Offset = offset;
    }

    public override object Clone()
    {
      SqlLimit res = new SqlLimit();
      // Either part may be null. A null part stays null in the clone, and the other part is
      // deep-copied.
      if (Count != null)
        res.Count = (SqlNode)Count.Clone();
      if (Offset != null)
        res.Offset = (SqlNode)Offset.Clone();
      return res;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitLimit(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitLimit(this);
    }

  }

  [System.Diagnostics.DebuggerDisplay("{Type} : {Alias}")]
  internal abstract class SqlInput : SqlNode {
    internal string Alias;
    internal bool Scoped;

    internal SqlInput(SqlNodeType type)
      : base(type)
    {
    }

  } // SqlInput
}
