using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The default owners (database, schema) that unqualified names in a script resolve against.
  /// </summary>
  public interface IDefaultNameMap
  {
    /// <summary>The name of the default owner of that kind (the current database...), or null.</summary>
    string GetCurrentOwner(Devart.Shell.Common.BitSet type);
  }
}
