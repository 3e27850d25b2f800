/*
 * Holds column descriptors in order and can be frozen. Once MakeReadOnly sets the lock, every
 * insert, replace, remove or clear throws InvalidOperationException, including those made through
 * AddColumn. Empty is one shared instance that is already frozen.
 */
namespace Devart.Data
{
	using System;
	using System.Collections.ObjectModel;
	using System.Data;

	internal sealed class ColumnList : Collection<ColumnDescriptor>
	{
    public static readonly ColumnList Empty = new ColumnList().MakeReadOnly();

    private bool Locked;

    internal ColumnList MakeReadOnly()
    {
      Locked = true;
      return this;
    }

    internal void AddColumn(string name, string table, string alias, DbType type)
    {
      // A null or empty alias falls back to the column name.
      if (String.IsNullOrEmpty(alias))
        alias = name;
      ColumnDescriptor field = new ColumnDescriptor();
      field.Name = name;
      field.DbType = type;
      field.Table = table;
      field.Alias = alias;
      // base.Add routes through InsertItem, so this also throws on a locked list.
      base.Add(field);
    }

    protected override void ClearItems()
    {
      CheckCollectionEditable();
      base.ClearItems();
    }

    protected override void InsertItem(int index, ColumnDescriptor item)
    {
      CheckCollectionEditable();
      base.InsertItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
      CheckCollectionEditable();
      base.RemoveItem(index);
    }

    protected override void SetItem(int index, ColumnDescriptor item)
    {
      CheckCollectionEditable();
      base.SetItem(index, item);
    }

    private void CheckCollectionEditable()
    {
      if (this.Locked)
        throw new InvalidOperationException("Collection is read-only.");
    }
	}
}
