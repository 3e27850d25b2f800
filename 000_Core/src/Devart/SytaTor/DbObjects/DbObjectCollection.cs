using System;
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
    public int IndexOf(string name)
    {
      for (int i = 0; i < Count; i++)
        if (this[i].Name == name)
          return i;
      return -1;
    }
  }
}
