using System;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
  /// <summary>
  /// A row of a provider's data table as a bound control sees it: the component whose properties
  /// DbDataColumnPropertyDescriptor reads and writes. A column property reads or writes the row's
  /// value; a relation property (no column) answers the related child rows as a bindable view. Its
  /// edits are the row's (the object and collection descriptors end them through it).
  /// </summary>
  internal class DbDataRowView : IEditableObject
  {
    private readonly DataRow row;

    public DbDataRowView(DataRow row)
    {
      if (row == null)
        throw new ArgumentNullException("row");
      this.row = row;
    }

    public DataRow GetRow()
    {
      return row;
    }

    public object GetColumnValue(DataColumn column, PropertyDescriptor property)
    {
      DbDataColumnPropertyDescriptor descriptor = property as DbDataColumnPropertyDescriptor;
      if (column == null && descriptor != null && descriptor.GetRelation() != null)
        return GetChildView(descriptor.GetRelation());
      return row[column];
    }

    public void SetColumnValue(DataColumn column, object value, PropertyDescriptor property)
    {
      row[column] = value ?? DBNull.Value;
    }

    public void BeginEdit()
    {
      row.BeginEdit();
    }

    public void EndEdit()
    {
      row.EndEdit();
    }

    public void CancelEdit()
    {
      row.CancelEdit();
    }

    private DataView GetChildView(DataRelation relation)
    {
      foreach (DataRowView view in row.Table.DefaultView)
      {
        if (view.Row == row)
          return view.CreateChildView(relation);
      }
      return null;
    }
  }
}
