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

    /// <summary>The images that the view's cells show by index (their custom draw handlers read it).</summary>
    public object Images { get; set; }

    /// <summary>Whether the selected rows stay selected when the focus moves to another row.</summary>
    public bool KeepSelection { get; set; }

    // The shell's settings of its grid views that the designer sets (their painting and customization form are
    // the stand-in grid's own).
    public bool AllowEditorNullInput { get; set; } = true;

    public bool AllowReorderingDuringCustomization { get; set; } = true;

    public bool AlwaysShowHint { get; set; }

    public int BestFitMaxColumnsCount { get; set; }

    public string CustomizationHelpKeyword { get; set; }

    public bool DoubleClickSupressesClick { get; set; } = true;

    public bool UseGdiPlusPainter { get; set; }

    /// <summary>Whether typing in a cell opens its editor.</summary>
    public bool AllowEditByKeyPress { get; set; } = true;

    /// <summary>Whether the view is in its resting state: no cell editor is open.</summary>
    public bool IsDefaultState
    {
      get { return !IsEditing; }
    }
  }
}
