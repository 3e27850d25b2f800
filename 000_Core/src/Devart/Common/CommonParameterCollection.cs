using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Devart.Common
{
  /// <summary>
  /// A provider's parameter list (PgSqlParameterCollection derives from it), owned by its command: each parameter
  /// added is first checked by the provider (ValidateParameter), each change is told to it (OnParametersChanged);
  /// names are found without regard to case, with or without their prefix.
  /// </summary>
  internal abstract class CommonParameterCollection : DbParameterCollection
  {
    private readonly List<DbParameter> items = new List<DbParameter>();

    protected abstract CommandBase Owner { get; }

    protected abstract Type ParameterType { get; }

    protected abstract void OnParametersChanged();

    protected abstract void ValidateParameter(object value);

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
      ValidateParameter(value);
      items.Add((DbParameter)value);
      OnParametersChanged();
      return items.Count - 1;
    }

    public override void AddRange(Array values)
    {
      foreach (object value in values)
        ValidateParameter(value);
      foreach (object value in values)
        items.Add((DbParameter)value);
      OnParametersChanged();
    }

    public override void Insert(int index, object value)
    {
      ValidateParameter(value);
      items.Insert(index, (DbParameter)value);
      OnParametersChanged();
    }

    public override void Remove(object value)
    {
      if (items.Remove((DbParameter)value))
        OnParametersChanged();
    }

    public override void RemoveAt(int index)
    {
      items.RemoveAt(index);
      OnParametersChanged();
    }

    public override void RemoveAt(string parameterName)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Parameter '{0}' not found.", parameterName));
      RemoveAt(index);
    }

    public override void Clear()
    {
      items.Clear();
      OnParametersChanged();
    }

    public override bool Contains(object value)
    {
      return value is DbParameter && items.Contains((DbParameter)value);
    }

    public override bool Contains(string value)
    {
      return IndexOf(value) >= 0;
    }

    public override int IndexOf(object value)
    {
      return value is DbParameter ? items.IndexOf((DbParameter)value) : -1;
    }

    public override int IndexOf(string parameterName)
    {
      string name = TrimPrefix(parameterName);
      for (int i = 0; i < items.Count; i++)
        if (string.Compare(TrimPrefix(items[i].ParameterName), name, StringComparison.OrdinalIgnoreCase) == 0)
          return i;
      return -1;
    }

    public override void CopyTo(Array array, int index)
    {
      ((ICollection)items).CopyTo(array, index);
    }

    public override IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }

    protected override DbParameter GetParameter(int index)
    {
      return items[index];
    }

    protected override DbParameter GetParameter(string parameterName)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Parameter '{0}' not found.", parameterName));
      return items[index];
    }

    protected override void SetParameter(int index, DbParameter value)
    {
      ValidateParameter(value);
      items[index] = value;
      OnParametersChanged();
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Parameter '{0}' not found.", parameterName));
      SetParameter(index, value);
    }

    /// <summary>A parameter's name without its prefix (":" or "@"), as the command text names it.</summary>
    private static string TrimPrefix(string name)
    {
      if (!string.IsNullOrEmpty(name) && (name[0] == ':' || name[0] == '@'))
        return name.Substring(1);
      return name ?? string.Empty;
    }
  }
}
