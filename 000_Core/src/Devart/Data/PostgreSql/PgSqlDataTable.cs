using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using Devart.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The data table a PgSqlDataSet makes and the data adapter fills: its composite (row type) columns are either
  /// spread into sub-columns named "column.field" (FlatColumns) or kept as PgSqlRow values (NestedRows); the adapter
  /// keeps the composite types it met (CompositeTypes) and where each result column landed (ColumnIndexMap). A
  /// composite value edited through its row view is written back to its cell (GetCellValue). 101's
  /// PgSqlDataTable.cs is another version of this class, on a table base that no file holds, and is left out.
  /// </summary>
  internal class PgSqlDataTable : NDataTable
  {
    public PgSqlDataTable()
    {
      FlatColumns = true;
      CompositeTypes = new Hashtable(StringComparer.OrdinalIgnoreCase);
    }

    public PgSqlDataTable(string tableName)
      : this()
    {
      TableName = tableName;
    }

    /// <summary>Whether composite columns are spread into sub-columns.</summary>
    public bool FlatColumns { get; set; }

    /// <summary>Whether composite columns keep their PgSqlRow values.</summary>
    public bool NestedRows { get; set; }

    /// <summary>Where each result column landed in the table (the adapter fills it).</summary>
    internal Hashtable ColumnIndexMap { get; set; }

    /// <summary>The composite types of the table's composite columns, by column name.</summary>
    internal Hashtable CompositeTypes;

    /// <summary>Writes a value edited through a row view back to its cell; answers the value.</summary>
    internal object GetCellValue(DataRowView row, object component, PropertyDescriptor descriptor)
    {
      DataColumn column = Columns[descriptor.Name];
      if (column != null)
        row.Row[column] = component ?? DBNull.Value;
      return component;
    }

    protected override DataTable CreateInstance()
    {
      return new PgSqlDataTable();
    }
  }
}
