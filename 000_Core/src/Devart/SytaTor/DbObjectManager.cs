using System;
using System.Collections.Generic;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor
{
  /// <summary>
  /// Keeps the objects of a connection by id (their class, owner type and full name) and raises
  /// the news of their changes. Locked by the connection's structure lock.
  /// </summary>
  public class DbObjectManager : IDbObjectManager, IDisposable
  {
    private readonly Dictionary<string, IDbObject> objects = new Dictionary<string, IDbObject>();
    private readonly Dictionary<string, CacheItemState> states = new Dictionary<string, CacheItemState>();
    private readonly object syncRoot;

    public DbObjectManager(IDataConnectionSupport connectionSupport, object syncRoot)
    {
      ConnectionSupport = connectionSupport;
      this.syncRoot = syncRoot ?? new object();
    }

    public IDataConnectionSupport ConnectionSupport { get; private set; }

    public event EventHandler<DbObjectEventArgs> ObjectModified;

    public event EventHandler<DbObjectEventArgs> ObjectRemoved;

    public event EventHandler<DbObjectRenamedEventArgs> ObjectRenamed;

    /// <summary>The id of an object of the class, full name and owner's class (null for an object without owner).</summary>
    public string GetObjectId(Type type, string fullName, Type ownerType)
    {
      return type.FullName + "|" + (ownerType != null ? ownerType.FullName : null) + "|" + fullName;
    }

    private string GetObjectId(IDbObject dbObject)
    {
      return GetObjectId(dbObject.GetType(), dbObject.FullName, dbObject.OwnerObject != null ? dbObject.OwnerObject.GetType() : null);
    }

    /// <summary>The object kept under the id, or null.</summary>
    public IDbObject GetObject(string id)
    {
      IDbObject dbObject;
      lock (syncRoot)
        return id != null && objects.TryGetValue(id, out dbObject) ? dbObject : null;
    }

    /// <summary>The object of the class kept under the full name, or a new one made with the arguments (the class's constructor's) and kept.</summary>
    public IDbObject GetObject(string fullName, Type type, params object[] args)
    {
      string id = GetObjectId(type, fullName, null);
      lock (syncRoot)
      {
        IDbObject dbObject;
        if (!objects.TryGetValue(id, out dbObject))
        {
          dbObject = (IDbObject)Activator.CreateInstance(type, args);
          objects[id] = dbObject;
        }
        return dbObject;
      }
    }

    /// <summary>Notes how much of the kept object is known (a new object from the server Existed, a reused one Partial).</summary>
    public void SetObjectCacheState(IDbObject dbObject, CacheItemState state)
    {
      lock (syncRoot)
        states[GetObjectId(dbObject)] = state;
    }

    public void AddObject(IDbObject dbObject)
    {
      AddObject(dbObject, true);
    }

    /// <summary>Keeps the object; without replaceExisting an object already kept under its id stays.</summary>
    public void AddObject(IDbObject dbObject, bool replaceExisting)
    {
      string id = GetObjectId(dbObject);
      lock (syncRoot)
      {
        if (replaceExisting || !objects.ContainsKey(id))
          objects[id] = dbObject;
      }
    }

    public void ModifyObject(IDbObject dbObject)
    {
      EventHandler<DbObjectEventArgs> handler = ObjectModified;
      if (handler != null)
        handler(this, new DbObjectEventArgs(dbObject));
    }

    public void RemoveObject(IDbObject dbObject)
    {
      string id = GetObjectId(dbObject);
      lock (syncRoot)
      {
        IDbObject kept;
        if (objects.TryGetValue(id, out kept) && ReferenceEquals(kept, dbObject))
          objects.Remove(id);
      }
      EventHandler<DbObjectEventArgs> handler = ObjectRemoved;
      if (handler != null)
        handler(this, new DbObjectEventArgs(dbObject));
    }

    /// <summary>Keeps the object under the id of its new name and tells the documents of its old id.</summary>
    public void RenameObject(IDbObject dbObject, string newFullName, string oldFullName)
    {
      Type ownerType = dbObject.OwnerObject != null ? dbObject.OwnerObject.GetType() : null;
      string oldId = GetObjectId(dbObject.GetType(), oldFullName, ownerType);
      string newId = GetObjectId(dbObject.GetType(), newFullName, ownerType);
      lock (syncRoot)
      {
        objects.Remove(oldId);
        objects[newId] = dbObject;
      }
      EventHandler<DbObjectRenamedEventArgs> handler = ObjectRenamed;
      if (handler != null)
        handler(this, new DbObjectRenamedEventArgs(oldId, newId, dbObject));
    }

    /// <summary>Hands the subscribers of this manager's events to another manager (the one that replaces it).</summary>
    public void MoveEventsTo(IDbObjectManager target)
    {
      target.ObjectModified += ObjectModified;
      target.ObjectRemoved += ObjectRemoved;
      target.ObjectRenamed += ObjectRenamed;
      ObjectModified = null;
      ObjectRemoved = null;
      ObjectRenamed = null;
    }

    public void Dispose()
    {
      lock (syncRoot)
      {
        objects.Clear();
        states.Clear();
      }
    }
  }
}
