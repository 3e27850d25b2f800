using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.SytaTor
{
  /// <summary>
  /// The default owners (database, schema) that unqualified names in a script resolve against.
  /// </summary>
  public interface IDefaultNameMap
  {
    /// <summary>The name of the default owner of that kind (the current database...), or null.</summary>
    string GetCurrentOwner(BitSet type);

    void SetCurrentOwner(BitSet type, string name);

    IEnumerable<KeyValuePair<BitSet, string>> GetCurrentOwners();

    /// <summary>True when the owner of that kind and name is the current default one.</summary>
    bool IsDefaultOwner(BitSet type, string name);
  }
}
