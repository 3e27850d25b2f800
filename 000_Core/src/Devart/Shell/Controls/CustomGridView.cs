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

    /// <summary>Whether the selected rows stay selected when the focus moves to another row.</summary>
    public bool KeepSelection { get; set; }

    /// <summary>Whether the view is in its resting state: no cell editor is open.</summary>
    public bool IsDefaultState
    {
      get { return !IsEditing; }
    }
  }
}
