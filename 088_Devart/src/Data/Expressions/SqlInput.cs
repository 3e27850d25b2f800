using System;

namespace Devart.Data.Expressions
{
  /// <summary>
  /// Represents the SQL input source.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("{Type} : {Alias}")]
  internal abstract class SqlInput : SqlNode
  {
    internal string Alias;
    /// <summary>
    /// Marks whether this input starts its own alias scope.
    /// </summary>
    internal bool Scoped;

    internal SqlInput(SqlNodeType type)
      : base(type)
    {
    }
  }
}
