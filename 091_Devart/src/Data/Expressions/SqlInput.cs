/*
 * Shared base for the table and join nodes, giving each an Alias and a Scoped flag.
 */
using System.Diagnostics;

namespace Devart.Data.Expressions
{
  [DebuggerDisplay("{Type} : {Alias}")]
  internal abstract class SqlInput : SqlNode
  {
    internal string Alias;
    internal bool Scoped;

    internal SqlInput(SqlNodeType type)
      : base(type)
    {
    }
  }
}
