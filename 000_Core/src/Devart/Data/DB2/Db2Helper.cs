using System;
using System.Collections;

namespace Devart.Data.DB2
{
  /// <summary>The DB2 provider's helpers (DB2ConnectionStringBuilder's keyword table).</summary>
  internal static class Db2Helper
  {
    /// <summary>A table whose keys are found in any case, as connection string keywords are.</summary>
    public static Hashtable CreateLookupTable()
    {
      return new Hashtable(StringComparer.OrdinalIgnoreCase);
    }
  }
}
