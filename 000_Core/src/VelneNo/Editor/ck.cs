using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Token kinds an editor handles by default (Defaults.DefaultTokenKinds).
  /// </summary>
  [Flags]
  internal enum ck
  {
    b = 1,
    c = 2,
    d = 4,
    e = 8,
    g = 32,
    h = 64,
    j = 256,
    k = 512
  }
}
