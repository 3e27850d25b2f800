using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's parameter collection (DB2ParameterCollection derives from it): a list of the provider's own
  /// parameter type (GetParameterType; ValidateParameterType refuses others), found by name without regard to case,
  /// that tells its command (NotifyOwnerChanged) whenever a parameter is added, replaced, removed or changed.
  /// A replacement is told through SetItemUnlessSuppressed, which a collection may skip while it rearranges itself.
  /// </summary>
  internal abstract class DbParameterCollectionBase : DbParameterCollection
  {
    private readonly List<DbParameter> items = new List<DbParameter>();

    protected abstract Type GetParameterType();

    protected abstract DbCommand GetOwner();

    protected abstract void ValidateParameterType(object value);

    protected virtual void NotifyOwnerChanged()
    {
    }

    internal void OnParameterModified()
    {
      NotifyOwnerChanged();
    }

    private DbParameter Take(object value)
    {
      ValidateParameterType(value);
      DbParameter parameter = (DbParameter)value;
      if (items.Contains(parameter))
        throw new ArgumentException("The parameter is already in the collection.");
      DbParameterBase owned = parameter as DbParameterBase;
      if (owned != null)
        owned.SetCollection(this);
      return parameter;
    }

    private static void Release(DbParameter parameter)
    {
      DbParameterBase owned = parameter as DbParameterBase;
      if (owned != null)
        owned.SetCollection(null);
    }

    public override int Count
    {
      get { return items.Count; }
    }

    public override object SyncRoot
    {
      get { return ((ICollection)items).SyncRoot; }
    }

    public override int Add(object value)
    {
      items.Add(Take(value));
      NotifyOwnerChanged();
      return items.Count - 1;
    }

    public override void AddRange(Array values)
    {
      if (values == null)
        throw new ArgumentNullException("values");
      foreach (object value in values)
        items.Add(Take(value));
      NotifyOwnerChanged();
    }

    public override void Insert(int index, object value)
    {
      items.Insert(index, Take(value));
      NotifyOwnerChanged();
    }

    public override void Remove(object value)
    {
      int index = IndexOf(value);
      if (index < 0)
        throw new ArgumentException("The parameter is not in the collection.");
      RemoveAt(index);
    }

    public override void RemoveAt(int index)
    {
      DbParameter parameter = items[index];
      items.RemoveAt(index);
      Release(parameter);
      NotifyOwnerChanged();
    }

    public override void RemoveAt(string parameterName)
    {
      RemoveAt(IndexOfParameter(parameterName));
    }

    public override void Clear()
    {
      foreach (DbParameter parameter in items)
        Release(parameter);
      items.Clear();
      NotifyOwnerChanged();
    }

    public override bool Contains(object value)
    {
      return IndexOf(value) >= 0;
    }

    public override bool Contains(string value)
    {
      return IndexOf(value) >= 0;
    }

    public override void CopyTo(Array array, int index)
    {
      ((ICollection)items).CopyTo(array, index);
    }

    public override IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }

    public override int IndexOf(object value)
    {
      return items.IndexOf(value as DbParameter);
    }

    public override int IndexOf(string parameterName)
    {
      for (int i = 0; i < items.Count; i++)
        if (string.Equals(items[i].ParameterName, parameterName, StringComparison.OrdinalIgnoreCase))
          return i;
      return -1;
    }

    /// <summary>The index of the parameter of that name; an IndexOutOfRangeException when there is none.</summary>
    protected int IndexOfParameter(string parameterName)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
        throw new IndexOutOfRangeException("Parameter '" + parameterName + "' not found in the collection.");
      return index;
    }

    protected override DbParameter GetParameter(int index)
    {
      return items[index];
    }

    protected override DbParameter GetParameter(string parameterName)
    {
      return items[IndexOfParameter(parameterName)];
    }

    /// <summary>Puts the parameter in the place of the one at index; SetItemUnlessSuppressed then tells the command.</summary>
    protected override void SetParameter(int index, DbParameter value)
    {
      DbParameter old = items[index];
      if (old != value)
      {
        ValidateParameterType(value);
        Release(old);
        items[index] = value;
        DbParameterBase owned = value as DbParameterBase;
        if (owned != null)
          owned.SetCollection(this);
      }
      SetItemUnlessSuppressed(index, value);
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
      SetParameter(IndexOfParameter(parameterName), value);
    }

    /// <summary>Tells the command that the parameter at index was replaced (a collection skips it while it rearranges itself).</summary>
    protected virtual void SetItemUnlessSuppressed(int index, object value)
    {
      NotifyOwnerChanged();
    }

    public override bool IsFixedSize
    {
      get { return false; }
    }

    public override bool IsReadOnly
    {
      get { return false; }
    }

    public override bool IsSynchronized
    {
      get { return false; }
    }
  }
}
