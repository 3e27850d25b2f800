using DevExpress.XtraGrid;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The shell's grid control; a grid that gets no view of its own shows a CustomGridView.
  /// </summary>
  public class CustomGridControl : GridControl
  {
    /// <summary>The number of the data page's first row, in paged (paginal) mode.</summary>
    public int CurrentPageOffset { get; set; }

    /// <summary>Whether a click on a cell opens its editor at once.</summary>
    public bool EditImmediatelly { get; set; }

    /// <summary>Whether the disabled grid is painted greyed out (the designer's setting).</summary>
    public bool UseDisabledStatePainter { get; set; } = true;

    /// <summary>The grid's shortcut menu, shown where the right mouse button is released (null: none).</summary>
    public DevExpress.XtraBars.PopupMenu PopupMenu { get; set; }

    /// <summary>Whether a shortcut menu of the window may show over the grid: not while the grid is disabled or shows its own menu.</summary>
    public bool CanShowMenu
    {
      get { return Enabled && PopupMenu == null; }
    }

    /// <summary>Raised for each key pressed in the grid.</summary>
    public event System.Windows.Forms.KeyEventHandler ProcessGridKey;

    protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
    {
      base.OnKeyDown(e);
      ProcessGridKey?.Invoke(this, e);
    }

    protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (e.Button == System.Windows.Forms.MouseButtons.Right && PopupMenu != null)
        PopupMenu.ShowPopup(PointToScreen(e.Location));
    }

    protected override void OnHandleCreated(System.EventArgs e)
    {
      if (MainView == null)
      {
        MainView = new CustomGridView(this);
      }
      base.OnHandleCreated(e);
    }
  }
}
