using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A group of database objects in the object model (a provider's collections derive from it),
  /// kept in order and found by name.
  /// </summary>
  public class DbObjectCollection : IDbObjectCollection, IList
  {
    private readonly List<IDbObject> items = new List<IDbObject>();

    /// <summary>True for a collection of system objects (left out of a backup).</summary>
    public virtual bool IsSystem { get; set; }

    public int Count
    {
      get { return items.Count; }
    }

    public IDbObject this[int index]
    {
      get { return items[index]; }
      set { items[index] = value; }
    }

    object IList.this[int index]
    {
      get { return items[index]; }
      set { items[index] = (IDbObject)value; }
    }

    public int Add(IDbObject item)
    {
      items.Add(item);
      return items.Count - 1;
    }

    int IList.Add(object value)
    {
      return Add((IDbObject)value);
    }

    public void Insert(int index, IDbObject item)
    {
      items.Insert(index, item);
    }

    void IList.Insert(int index, object value)
    {
      Insert(index, (IDbObject)value);
    }

    public bool Remove(IDbObject item)
    {
      return items.Remove(item);
    }

    void IList.Remove(object value)
    {
      Remove(value as IDbObject);
    }

    public void RemoveAt(int index)
    {
      items.RemoveAt(index);
    }

    public void Clear()
    {
      items.Clear();
    }

    public bool Contains(object value)
    {
      return items.Contains(value as IDbObject);
    }

    public int IndexOf(object value)
    {
      return items.IndexOf(value as IDbObject);
    }

    /// <summary>The index of the object of that name, or -1.</summary>
    public int IndexOf(string name)
    {
      return items.FindIndex(item => item.Name == name);
    }

    bool IList.IsFixedSize
    {
      get { return false; }
    }

    bool IList.IsReadOnly
    {
      get { return false; }
    }

    void ICollection.CopyTo(Array array, int index)
    {
      ((ICollection)items).CopyTo(array, index);
    }

    bool ICollection.IsSynchronized
    {
      get { return false; }
    }

    object ICollection.SyncRoot
    {
      get { return ((ICollection)items).SyncRoot; }
    }

    public IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }
  }
}
