using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Flags of a text format's line style (Defaults.DefaultMarkFlags: e | f; SyntaxStylePanel adds
  /// b | c | f).
  /// </summary>
  [Flags]
  internal enum ci
  {
    b = 1,
    c = 2,
    e = 8,
    f = 16
  }
}
