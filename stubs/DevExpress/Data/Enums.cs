// Stand-in for the DevExpress.Data enumerations of sorting and the selection-changed event of data views.
namespace DevExpress.Data
{
  public enum ColumnSortOrder
  {
    None,
    Ascending,
    Descending
  }

  /// <summary>What a column's footer summary computes over the view's rows (Custom: only its display format is shown).</summary>
  public enum SummaryItemType
  {
    Sum,
    Min,
    Max,
    Count,
    Average,
    Custom,
    None
  }
}

namespace DevExpress.Data
{
  public enum SelectionChangedAction
  {
    Add,
    Remove,
    Refresh
  }

  public class SelectionChangedEventArgs : System.EventArgs
  {
    public SelectionChangedEventArgs(SelectionChangedAction action, int controllerRow)
    {
      Action = action;
      ControllerRow = controllerRow;
    }

    public SelectionChangedAction Action { get; private set; }

    public int ControllerRow { get; private set; }
  }

  public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
