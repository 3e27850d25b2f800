using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The Oracle loader's options (OracleDbLoader's mode, read by its strategies through HasOption and
  /// IsModeOn), which no file holds: the members its callers name, under their names, each its own bit.
  /// Default2 is no option; d switches redo logging, e indexes and f triggers off for the load; g leaves
  /// primary keys, h the foreign keys to other tables and i those to the same table out of the constraints
  /// switched; j leaves constraints alone; UseTransaction loads inside a transaction; NoCheck takes the
  /// insert path without checking for the direct path.
  /// </summary>
  [Flags]
  internal enum LoaderMode
  {
    Default2 = 0,
    d = 1,
    e = 2,
    f = 4,
    g = 8,
    h = 16,
    i = 32,
    j = 64,
    UseTransaction = 128,
    NoCheck = 256
  }
}
