// Stand-in for DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs: the comparison of two rows by a column, which a handler may give itself.
using System;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
  public class CustomColumnSortEventArgs : EventArgs
  {
    public CustomColumnSortEventArgs(GridColumn column, int listSourceRowIndex1, int listSourceRowIndex2, object value1, object value2)
    {
      Column = column;
      ListSourceRowIndex1 = listSourceRowIndex1;
      ListSourceRowIndex2 = listSourceRowIndex2;
      Value1 = value1;
      Value2 = value2;
    }

    public GridColumn Column { get; private set; }

    public int ListSourceRowIndex1 { get; private set; }

    public int ListSourceRowIndex2 { get; private set; }

    public object Value1 { get; private set; }

    public object Value2 { get; private set; }

    /// <summary>The column's sort order and the two rows compared, as the view that asks gives them.</summary>
    public DevExpress.Data.ColumnSortOrder SortOrder { get; set; }

    public object RowObject1 { get; set; }

    public object RowObject2 { get; set; }

    /// <summary>The order of the two rows (below zero: the first comes first), when Handled.</summary>
    public int Result { get; set; }

    public bool Handled { get; set; }
  }

  public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
}
