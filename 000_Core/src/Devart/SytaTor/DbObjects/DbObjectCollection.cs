using System;
using System.Collections;
using Devart.Shell;
using Devart.SytaTor.Data;
using System.Collections.ObjectModel;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A group of database objects in the object model (a provider's collections derive from it),
  /// kept in order and found by name.
  /// </summary>
  public class DbObjectCollection : Collection<IDbObject>, IDbObjectCollection
  {
    /// <summary>True for a collection of system objects (left out of a backup).</summary>
    public DbObjectCollection()
    {
    }

    /// <summary>A collection named <paramref name="name"/> whose objects <paramref name="createObjects"/> reads.</summary>
    public DbObjectCollection(object owner, string name, CreateObjectsDelegate createObjects)
    {
      Owner = owner;
      Name = name;
      ItemType = name;
      CreateObjects = createObjects;
    }

    public object Owner { get; private set; }

    /// <summary>The collection's name, as a tree shows its node.</summary>
    public string Name { get; set; }

    public CreateObjectsDelegate CreateObjects { get; private set; }

    public virtual bool IsSystem { get; set; }

    /// <summary>The object type of the collection's objects.</summary>
    public virtual string ItemType { get; set; }

    /// <summary>The object that holds the collection; null at the top.</summary>
    public virtual IDbObject OwnerObject { get; set; }

    /// <summary>True once the collection was read from the server; clearing it sets it back to false.</summary>
    public virtual bool Filled { get; set; }

    protected override void ClearItems()
    {
      base.ClearItems();
      Filled = false;
    }

    /// <summary>The index of the object of that name, or -1.</summary>
    public virtual void CreateChildren(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation)
    {
      if (CreateObjects != null && (force || !Filled))
      {
        var read = new ArrayList();
        CreateObjects(read, command, force, schemaType, asyncOperation);
        Clear();
        foreach (IDbObject dbObject in read)
          Add(dbObject);
        Filled = true;
      }
      if (list != null)
        foreach (IDbObject dbObject in this)
          list.Add(dbObject);
    }

    public virtual void ClearChildren()
    {
      Clear();
    }

    public int IndexOf(string name)
    {
      for (int i = 0; i < Count; i++)
        if (this[i].Name == name)
          return i;
      return -1;
    }
  }
}
