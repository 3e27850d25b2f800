using System.Collections.Generic;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A collection of objects of a container (a connection's databases) that also holds collections below it (the
  /// system databases, the snapshots); its objects are read by the container's method given to it.
  /// </summary>
  public class DbObjectExtendedCollection : DbObjectCollection
  {
    private readonly List<IDbObjectCollection> subCollections = new List<IDbObjectCollection>();

    public DbObjectExtendedCollection(object owner, string name, CreateObjectsDelegate createObjects)
      : base(owner, name, createObjects)
    {
      Owner = owner;
      ItemType = name;
      CreateObjects = createObjects;
    }

    /// <summary>The container that holds the collection.</summary>
    public object Owner { get; private set; }

    /// <summary>The container's method that reads the collection's objects; null when they are added by hand.</summary>
    public CreateObjectsDelegate CreateObjects { get; private set; }

    /// <summary>The collections shown below this one.</summary>
    public IList<IDbObjectCollection> SubCollections
    {
      get { return subCollections; }
    }

    /// <summary>Reads the objects, then adds the sub-collections (each a node of its own) after them.</summary>
    public override void CreateChildren(System.Collections.IList list, Devart.SytaTor.Data.IDbCommandExtension command, bool force, SchemaType schemaType, Devart.Shell.IAsyncOperation asyncOperation)
    {
      base.CreateChildren(list, command, force, schemaType, asyncOperation);
      if (list != null)
        foreach (IDbObjectCollection collection in subCollections)
          list.Add(collection);
    }

    public override void ClearChildren()
    {
      base.ClearChildren();
      foreach (IDbObjectCollection collection in subCollections)
        collection.ClearChildren();
    }

    /// <summary>The object of that name in one of the sub-collections (as they were read); null where none holds it.</summary>
    public IDbObject FindInSubCollection(string name)
    {
      foreach (IDbObjectCollection collection in subCollections)
        foreach (IDbObject dbObject in collection)
          if (string.Equals(dbObject.Name, name, System.StringComparison.OrdinalIgnoreCase))
            return dbObject;
      return null;
    }
  }
}
