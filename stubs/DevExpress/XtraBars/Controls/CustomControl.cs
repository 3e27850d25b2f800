// Stand-in for the DevExpress XtraBars.Controls bar controls: the base of the controls bars and sub-menus are shown in.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Controls
{
  [ToolboxItem(false)]
  public class CustomControl : Control
  {
    /// <summary>Lays the control out again and repaints it.</summary>
    public virtual void LayoutChanged()
    {
      PerformLayout();
      Invalidate();
    }
  }

  /// <summary>The control a bar (tool bar, menu bar, status bar) is shown in.</summary>
  [ToolboxItem(false)]
  public class CustomBarControl : CustomControl
  {
  }
}
