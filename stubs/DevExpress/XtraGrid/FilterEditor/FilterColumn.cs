// Stand-in for DevExpress.XtraGrid.FilterEditor: a grid column offered to a filter editor.
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.FilterEditor
{
  public class GridFilterColumn
  {
    public GridFilterColumn(GridColumn column)
    {
      Column = column;
    }

    public GridColumn Column { get; private set; }

    public string FieldName
    {
      get { return Column.FieldName; }
    }

    public string ColumnCaption
    {
      get { return Column.Caption; }
    }
  }
}
