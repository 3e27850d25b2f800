using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The list under a MySQL command's parameters (ParameterCollection): the framework's
  /// parameter collection over a list of CommandParameter, names matched without regard to case
  /// and to a leading ':', '@' or '?'.
  /// </summary>
  internal abstract class CommandParameterList : DbParameterCollection
  {
    private readonly List<CommandParameter> items = new List<CommandParameter>();

    protected List<CommandParameter> Items
    {
      get { return items; }
    }

    private static string Bare(string name)
    {
      if (!string.IsNullOrEmpty(name) && (name[0] == ':' || name[0] == '@' || name[0] == '?'))
        return name.Substring(1);
      return name ?? string.Empty;
    }

    private static CommandParameter Check(object value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      CommandParameter parameter = value as CommandParameter;
      if (parameter == null)
        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "The parameter is a {0}, not a MySQL command's parameter.", value.GetType().Name));
      return parameter;
    }

    public override int Count
    {
      get { return items.Count; }
    }

    public override object SyncRoot
    {
      get { return ((ICollection)items).SyncRoot; }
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
      items.Add(Check(value));
      return items.Count - 1;
    }

    public override void AddRange(Array values)
    {
      foreach (object value in values)
        Add(value);
    }

    public override void Clear()
    {
      items.Clear();
    }

    public override bool Contains(object value)
    {
      return value is CommandParameter && items.Contains((CommandParameter)value);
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
      return value is CommandParameter ? items.IndexOf((CommandParameter)value) : -1;
    }

    public override int IndexOf(string parameterName)
    {
      string name = Bare(parameterName);
      for (int i = 0; i < items.Count; i++)
      {
        if (string.Compare(Bare(items[i].ParameterName), name, StringComparison.OrdinalIgnoreCase) == 0)
          return i;
      }
      return -1;
    }

    public override void Insert(int index, object value)
    {
      items.Insert(index, Check(value));
    }

    public override void Remove(object value)
    {
      int index = IndexOf(value);
      if (index >= 0)
        items.RemoveAt(index);
    }

    public override void RemoveAt(int index)
    {
      items.RemoveAt(index);
    }

    public override void RemoveAt(string parameterName)
    {
      RemoveAt(IndexOfExisting(parameterName));
    }

    protected int IndexOfExisting(string parameterName)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
        throw new IndexOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Parameter '{0}' not found in the collection.", parameterName));
      return index;
    }

    protected override DbParameter GetParameter(int index)
    {
      return items[index];
    }

    protected override DbParameter GetParameter(string parameterName)
    {
      return items[IndexOfExisting(parameterName)];
    }

    protected override void SetParameter(int index, DbParameter value)
    {
      items[index] = Check(value);
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
      items[IndexOfExisting(parameterName)] = Check(value);
    }
  }
}
