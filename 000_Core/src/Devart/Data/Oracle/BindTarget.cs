using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The behaviour flags of a statement's execute, which no file holds; written from
  /// OracleStatement.Execute (SingleRow and SequentialAccess are tested as bits) and its callers (Default,
  /// ItemParams for the type describe calls, a for the LOB calls).
  /// </summary>
  [Flags]
  internal enum BindTarget
  {
    Default = 0,
    ItemParams = 1,
    SingleRow = 8,
    SequentialAccess = 16,
    a = Default
  }
}
