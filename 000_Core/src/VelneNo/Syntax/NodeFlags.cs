using System;

namespace VelneNo.Syntax
{
  /// <summary>
  /// Flags of a syntax tree node.
  /// </summary>
  [Flags]
  public enum NodeFlags
  {
    None = 0,
    c = 0x1,
    d = 0x2,
    e = 0x4,
    f = 0x8,
    Closed = 0x10,
    ComparisonOperator = 0x20,
    Continuation = 0x40,
    Declaration = 0x80,
    Final2 = 0x100,
    Hidden = 0x200,
    Import2 = 0x400,
    Inner = 0x800,
    Public2 = 0x1000,
    Scope = 0x2000,
    Statement = 0x4000,
    Static2 = 0x8000
  }
}
