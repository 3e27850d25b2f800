using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Devart.Data.QuickBooks
{
  internal struct NamedFlag
  {
    public readonly string Name;
    public readonly bool IsEnabled;

    internal NamedFlag(string name, bool isEnabled)
    {
      Name = name;
      IsEnabled = isEnabled;
    }
  }
}

// A second copy of 080's ColumnInfoCollection (MakeReadOnly = Seal), which is built: kept out here.
#if QUICKBOOKS_COLUMN_COLLECTION
namespace Devart.Data
{
  internal sealed class ColumnCollection : Collection<SelectedColumn>
  {
    /// <summary>
    /// Once locked by MakeReadOnly, every insert, set, remove and clear throws
    /// InvalidOperationException.
    /// </summary>
    private bool _locked = false;

    internal ColumnCollection MakeReadOnly()
    {
      _locked = true;
      return this;
    }

    internal void AddColumn(string columnName, string tableName, string alias, DbType dbType)
    {
      // An empty or null alias falls back to the column name.
      if (String.IsNullOrEmpty(alias))
        alias = columnName;

      SelectedColumn column = new SelectedColumn();
      column.Name = columnName;
      column.DbType = dbType;
      column.Table = tableName;
      column.Alias = alias;
      this.Add(column);
    }

    protected override void ClearItems()
    {
      CheckReadOnly();
      base.ClearItems();
    }

    protected override void InsertItem(int index, SelectedColumn item)
    {
      CheckReadOnly();
      base.InsertItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
      CheckReadOnly();
      base.RemoveItem(index);
    }

    protected override void SetItem(int index, SelectedColumn item)
    {
      CheckReadOnly();
      base.SetItem(index, item);
    }

    private void CheckReadOnly()
    {
      if (_locked)
        throw new InvalidOperationException("Collection is read-only.");
    }

    /// <summary>
    /// A shared, locked empty instance, so no caller can add to it.
    /// </summary>
    public static readonly ColumnCollection Empty = new ColumnCollection().MakeReadOnly();
  }
}
#endif
