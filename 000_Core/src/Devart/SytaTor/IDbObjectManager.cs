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

    /// <summary>The id of an object of the class, full name and owner's class.</summary>
    string GetObjectId(Type type, string fullName, Type ownerType);

    /// <summary>The object kept under the id, or null.</summary>
    IDbObject GetObject(string id);

    /// <summary>The object of the class kept under the full name, or a new one made with the arguments and kept.</summary>
    IDbObject GetObject(string fullName, Type type, params object[] args);

    /// <summary>Notes how much of the kept object is known.</summary>
    void SetObjectCacheState(IDbObject dbObject, CacheItemState state);
  }
}
