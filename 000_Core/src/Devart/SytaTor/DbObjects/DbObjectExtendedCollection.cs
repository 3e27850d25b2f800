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
  }
}
