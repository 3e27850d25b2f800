using System;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor
{
  /// <summary>
  /// The objects of a connection that its documents edit, kept by id, and the news of their
  /// changes, so that every document of an object learns of what another did to it.
  /// </summary>
  public interface IDbObjectManager
  {
    event EventHandler<DbObjectEventArgs> ObjectModified;

    event EventHandler<DbObjectEventArgs> ObjectRemoved;

    event EventHandler<DbObjectRenamedEventArgs> ObjectRenamed;

    /// <summary>Tells that the object was changed (saved).</summary>
    void ModifyObject(IDbObject dbObject);

    /// <summary>Forgets the object and tells that it was dropped.</summary>
    void RemoveObject(IDbObject dbObject);
  }
}
