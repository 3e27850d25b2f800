using System.Windows.Forms;

namespace Devart.Shell.Common.Utils
{
  /// <summary>The layout of a tool window's control.</summary>
  public static partial class MiscUtils
  {
    /// <summary>The tool window control's main control fills the room its toolbars and panels leave.</summary>
    public static void SetToolWindowControlLayout(Control toolWindowControl, Control mainControl)
    {
      mainControl.Dock = DockStyle.Fill;
      mainControl.BringToFront();
    }
  }
}
