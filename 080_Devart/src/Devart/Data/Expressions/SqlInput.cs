/*
 * Abstract base for SQL nodes that serve as query inputs, each carrying an alias and a scoped
 * flag.
 */
using System;
using System.Diagnostics;

namespace Devart.Data.Expressions
{
  [DebuggerDisplayAttribute("{Type} : {Alias}")]
  internal abstract class SqlInput : SqlNode
  {
    internal string Alias;
    internal bool Scoped;

    internal SqlInput(SqlNodeType type)
      : base(type)
    { }
  }
}
