// Stand-in for DevExpress.XtraGrid.Views.Grid.GridEditingMode: how a grid view edits its cells.
namespace DevExpress.XtraGrid.Views.Grid
{
  public enum GridEditingMode { Default, Inplace, EditForm }
}
