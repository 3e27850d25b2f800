using System;
using System.Collections;
using System.Data.Common;
using System.Globalization;

namespace Devart.Common
{
  /// <summary>
  /// Base of the providers' parameter collections (SQLiteParameterCollection): an ordered list of
  /// parameters of one provider type (ParameterType, checked by CheckParameterType), looked up by
  /// index or by name (case-insensitive). Every change calls CheckCommand, so the owning command
  /// (Command) can rebind its parameters.
  /// </summary>
  internal abstract class DBParameterCollection : DbParameterCollection
  {
    private readonly ArrayList items = new ArrayList();

    protected DBParameterCollection()
    {
    }

    /// <summary>The provider's parameter type.</summary>
    protected abstract Type ParameterType { get; }

    /// <summary>The command that owns the collection, or null.</summary>
    protected abstract DBCommand Command { get; }

    /// <summary>Throws when the value is not a parameter of the provider.</summary>
    protected abstract void CheckParameterType(object value);

    /// <summary>Called after each change of the collection.</summary>
    protected virtual void CheckCommand()
    {
    }

    public override int Count
    {
      get { return items.Count; }
    }

    public override object SyncRoot
    {
      get { return items.SyncRoot; }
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

    public override int Add(object value)
    {
      CheckParameterType(value);
      int index = items.Add(value);
      CheckCommand();
      return index;
    }

    public override void AddRange(Array values)
    {
      if (values == null)
        throw new ArgumentNullException("values");
      foreach (object value in values)
        CheckParameterType(value);
      items.AddRange(values);
      CheckCommand();
    }

    public override void Clear()
    {
      items.Clear();
      CheckCommand();
    }

    public override bool Contains(object value)
    {
      return items.Contains(value);
    }

    public override bool Contains(string value)
    {
      return IndexOfInternal(value) >= 0;
    }

    public override void CopyTo(Array array, int index)
    {
      items.CopyTo(array, index);
    }

    public override IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }

    public override int IndexOf(object value)
    {
      return items.IndexOf(value);
    }

    public override int IndexOf(string parameterName)
    {
      return IndexOfInternal(parameterName);
    }

    /// <summary>
    /// The index of the parameter with the given name, compared without case; -1 when none has it.
    /// </summary>
    protected int IndexOfInternal(string parameterName)
    {
      for (int i = 0; i < items.Count; i++)
      {
        DbParameter parameter = (DbParameter)items[i];
        if (string.Compare(parameter.ParameterName, parameterName, true, CultureInfo.InvariantCulture) == 0)
          return i;
      }
      return -1;
    }

    public override void Insert(int index, object value)
    {
      CheckParameterType(value);
      items.Insert(index, value);
      CheckCommand();
    }

    public override void Remove(object value)
    {
      items.Remove(value);
      CheckCommand();
    }

    public override void RemoveAt(int index)
    {
      items.RemoveAt(index);
      CheckCommand();
    }

    public override void RemoveAt(string parameterName)
    {
      int index = IndexOfInternal(parameterName);
      if (index < 0)
        throw new IndexOutOfRangeException(parameterName);
      RemoveAt(index);
    }

    protected override DbParameter GetParameter(int index)
    {
      return (DbParameter)items[index];
    }

    protected override DbParameter GetParameter(string parameterName)
    {
      int index = IndexOfInternal(parameterName);
      if (index < 0)
        throw new IndexOutOfRangeException(parameterName);
      return (DbParameter)items[index];
    }

    protected override void SetParameter(int index, DbParameter value)
    {
      CheckParameterType(value);
      items[index] = value;
      CheckCommand();
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
      int index = IndexOfInternal(parameterName);
      if (index < 0)
        throw new IndexOutOfRangeException(parameterName);
      SetParameter(index, value);
    }
  }
}
