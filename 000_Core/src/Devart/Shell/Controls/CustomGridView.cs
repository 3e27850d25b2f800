using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The shell's grid view, shown by CustomGridControl.
  /// </summary>
  public class CustomGridView : GridView
  {
    public CustomGridView()
    {
    }

    public CustomGridView(GridControl gridControl)
      : base(gridControl)
    {
    }
  }
}
