using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// The source of a repository's models; InitialServer is the server model it was loaded under.
  /// </summary>
  public interface IDbObjectSourceConnection
  {
    IDbObjectModel InitialServer { get; set; }

    /// <summary>The owner taken for a name written without one, by the kind of owner (database, schema).</summary>
    Dictionary<DbObjectType, string> DefaultOwners { get; }
  }
}
