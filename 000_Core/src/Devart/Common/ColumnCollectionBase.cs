using System;
using System.Collections;
using System.ComponentModel;

namespace Devart.Common
{
  /// <summary>
  /// The ordered columns of a loader (SQLiteColumnCollection, ColumnCollection). A column added
  /// without a name is named "ColumnN" with the first free N. Names are looked up exactly first,
  /// then without regard to case; a case-insensitive name that fits two columns is an error.
  /// </summary>
  [ListBindable(false)]
  public class ColumnCollectionBase : CollectionBase
  {
    public ColumnBase this[int index]
    {
      get { return GetItem(index); }
      set { SetItem(index, value); }
    }

    public ColumnBase this[string name]
    {
      get { return GetItem(name); }
      set { SetItem(name, value); }
    }

    public ColumnBase GetItem(int index)
    {
      return (ColumnBase)List[index];
    }

    /// <summary>The column named name, or null.</summary>
    public ColumnBase GetItem(string name)
    {
      int index = IndexOfName(name);
      return index < 0 ? null : (ColumnBase)List[index];
    }

    public void SetItem(int index, ColumnBase value)
    {
      List[index] = value;
    }

    /// <summary>Replaces the column named name; nothing happens when there is none.</summary>
    public void SetItem(string name, ColumnBase value)
    {
      int index = IndexOfName(name);
      if (index >= 0)
      {
        List[index] = value;
      }
    }

    public ColumnBase GetParameter(int index)
    {
      return GetItem(index);
    }

    public ColumnBase GetParameter(string name)
    {
      return GetItem(name);
    }

    public void SetParameter(int index, ColumnBase value)
    {
      SetItem(index, value);
    }

    public void SetParameter(string name, ColumnBase value)
    {
      SetItem(name, value);
    }

    public int Add(ColumnBase value)
    {
      return List.Add(value);
    }

    public void Insert(int index, ColumnBase value)
    {
      List.Insert(index, value);
    }

    public int IndexOf(ColumnBase value)
    {
      return List.IndexOf(value);
    }

    /// <summary>The position of the column named name, or -1.</summary>
    public int IndexOfName(string name)
    {
      if (name == null)
      {
        throw new ArgumentNullException("name");
      }
      for (int i = 0; i < List.Count; i++)
      {
        if (string.Equals(((ColumnBase)List[i]).ParameterName, name, StringComparison.Ordinal))
        {
          return i;
        }
      }
      int index = -1;
      for (int i = 0; i < List.Count; i++)
      {
        if (string.Equals(((ColumnBase)List[i]).ParameterName, name, StringComparison.OrdinalIgnoreCase))
        {
          if (index != -1)
          {
            throw new ArgumentException(string.Format("Two columns named '{0}' exist.", name), "name");
          }
          index = i;
        }
      }
      return index;
    }

    public bool Contains(ColumnBase value)
    {
      return List.Contains(value);
    }

    public bool ContainsName(string name)
    {
      for (int i = 0; i < List.Count; i++)
      {
        if (string.Equals(((ColumnBase)List[i]).ParameterName, name, StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }
      }
      return false;
    }

    public void Remove(ColumnBase value)
    {
      List.Remove(value);
    }

    public void CopyTo(ColumnBase[] array, int start)
    {
      List.CopyTo(array, start);
    }

    protected override void OnValidate(object value)
    {
      base.OnValidate(value);
      if (!(value is ColumnBase))
      {
        throw new ArgumentException("The value is not a column.", "value");
      }
    }

    protected override void OnInsert(int index, object value)
    {
      ColumnBase column = (ColumnBase)value;
      if (string.IsNullOrEmpty(column.ParameterName))
      {
        column.ParameterName = "Column" + GetNextColumnNumber();
      }
    }

    /// <summary>The least N for which no column is named "ColumnN".</summary>
    private int GetNextColumnNumber()
    {
      int number = 1;
      bool found;
      do
      {
        found = false;
        for (int i = 0; i < List.Count; i++)
        {
          if (((ColumnBase)List[i]).ParameterName == "Column" + number)
          {
            found = true;
            number++;
            break;
          }
        }
      }
      while (found);
      return number;
    }
  }
}
