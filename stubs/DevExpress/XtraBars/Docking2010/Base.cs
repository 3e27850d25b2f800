// Stand-in for DevExpress.XtraBars.Docking2010.Base: the observable list the document manager's collections are
// made of, and its change notification.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.XtraBars.Docking2010.Base
{
  public enum CollectionChangedType
  {
    ElementAdded,
    ElementRemoved,
    ElementDisposed
  }

  public class CollectionChangedEventArgs<T> : EventArgs
  {
    public CollectionChangedEventArgs(T element, CollectionChangedType changedType)
    {
      Element = element;
      ChangedType = changedType;
    }

    public T Element { get; private set; }

    public CollectionChangedType ChangedType { get; private set; }
  }

  public delegate void CollectionChangedHandler<T>(CollectionChangedEventArgs<T> ea);

  /// <summary>A list that tells its listeners each element added or removed.</summary>
  public class BaseMutableList<T> : IList<T>, IList where T : class
  {
    private readonly List<T> list = new List<T>();

    public event CollectionChangedHandler<T> CollectionChanged;

    public int Count
    {
      get { return list.Count; }
    }

    public T this[int index]
    {
      get { return list[index]; }
      set { list[index] = value; }
    }

    public virtual bool Add(T element)
    {
      if (element == null || list.Contains(element))
        return false;
      list.Add(element);
      OnElementAdded(element);
      return true;
    }

    public void AddRange(IEnumerable<T> elements)
    {
      foreach (T element in elements)
        Add(element);
    }

    public bool Insert(int index, T element)
    {
      if (element == null || list.Contains(element))
        return false;
      list.Insert(Math.Max(0, Math.Min(index, list.Count)), element);
      OnElementAdded(element);
      return true;
    }

    public virtual bool Remove(T element)
    {
      if (!list.Remove(element))
        return false;
      OnElementRemoved(element);
      return true;
    }

    public void Clear()
    {
      T[] elements = list.ToArray();
      list.Clear();
      foreach (T element in elements)
        OnElementRemoved(element);
    }

    public bool Contains(T element)
    {
      return list.Contains(element);
    }

    public int IndexOf(T element)
    {
      return list.IndexOf(element);
    }

    public T FindFirst(Predicate<T> match)
    {
      return list.Find(match);
    }

    public T[] FindAll(Predicate<T> match)
    {
      return list.FindAll(match).ToArray();
    }

    public bool Exists(Predicate<T> match)
    {
      return list.Exists(match);
    }

    public void CopyTo(T[] array, int index)
    {
      list.CopyTo(array, index);
    }

    public T[] ToArray()
    {
      return list.ToArray();
    }

    internal void Move(T element, int index)
    {
      if (list.Remove(element))
        list.Insert(Math.Max(0, Math.Min(index, list.Count)), element);
    }

    protected virtual void OnElementAdded(T element)
    {
      if (CollectionChanged != null)
        CollectionChanged(new CollectionChangedEventArgs<T>(element, CollectionChangedType.ElementAdded));
    }

    protected virtual void OnElementRemoved(T element)
    {
      if (CollectionChanged != null)
        CollectionChanged(new CollectionChangedEventArgs<T>(element, CollectionChangedType.ElementRemoved));
    }

    public IEnumerator<T> GetEnumerator()
    {
      return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return list.GetEnumerator();
    }

    void ICollection<T>.Add(T item)
    {
      Add(item);
    }

    bool ICollection<T>.Remove(T item)
    {
      return Remove(item);
    }

    void IList<T>.Insert(int index, T item)
    {
      Insert(index, item);
    }

    void IList<T>.RemoveAt(int index)
    {
      Remove(list[index]);
    }

    void ICollection<T>.CopyTo(T[] array, int arrayIndex)
    {
      list.CopyTo(array, arrayIndex);
    }

    bool ICollection<T>.IsReadOnly
    {
      get { return false; }
    }

    int IList.Add(object value)
    {
      return Add((T)value) ? list.Count - 1 : -1;
    }

    bool IList.Contains(object value)
    {
      return list.Contains(value as T);
    }

    int IList.IndexOf(object value)
    {
      return list.IndexOf(value as T);
    }

    void IList.Insert(int index, object value)
    {
      Insert(index, (T)value);
    }

    void IList.Remove(object value)
    {
      Remove(value as T);
    }

    void IList.RemoveAt(int index)
    {
      Remove(list[index]);
    }

    object IList.this[int index]
    {
      get { return list[index]; }
      set { list[index] = (T)value; }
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
      ((ICollection)list).CopyTo(array, index);
    }

    bool ICollection.IsSynchronized
    {
      get { return false; }
    }

    object ICollection.SyncRoot
    {
      get { return this; }
    }
  }

  /// <summary>A component of the document manager that can tell when it is being disposed.</summary>
  public class BaseComponent : Component
  {
    private int lockUpdate;

    public BaseComponent()
    {
    }

    public BaseComponent(IContainer container)
    {
      if (container != null)
        container.Add(this);
    }

    public bool IsDisposing { get; private set; }

    public bool IsUpdateLocked
    {
      get { return lockUpdate > 0; }
    }

    public virtual void BeginUpdate()
    {
      lockUpdate++;
    }

    public virtual void EndUpdate()
    {
      if (lockUpdate > 0 && --lockUpdate == 0)
        OnUpdateObjectCore();
    }

    protected virtual void OnUpdateObjectCore()
    {
    }

    protected virtual void OnDispose()
    {
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && !IsDisposing)
      {
        IsDisposing = true;
        OnDispose();
      }
      base.Dispose(disposing);
    }
  }
}
