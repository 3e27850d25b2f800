using DevExpress.XtraGrid;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The shell's grid control; a grid that gets no view of its own shows a CustomGridView.
  /// </summary>
  public class CustomGridControl : GridControl
  {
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
