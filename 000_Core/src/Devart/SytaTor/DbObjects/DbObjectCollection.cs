using System;
using System.Collections.ObjectModel;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A group of database objects in the object model (a provider's collections derive from it).
  /// </summary>
  public class DbObjectCollection : Collection<IDbObject>, IDbObjectCollection
  {
    /// <summary>True for a collection of system objects (left out of a backup).</summary>
    public virtual bool IsSystem { get; set; }
  }
}
