// Stand-in for DevExpress.XtraEditors.Controls.BeforeShowMenuEventArgs: the context menu of a text editor before it
// opens, which a handler may change.
using System;
using System.Drawing;
using DevExpress.Utils.Menu;

namespace DevExpress.XtraEditors.Controls
{
  public class BeforeShowMenuEventArgs : EventArgs
  {
    public BeforeShowMenuEventArgs(DXPopupMenu menu, Point point)
    {
      Menu = menu;
      Point = point;
    }

    public DXPopupMenu Menu { get; private set; }

    public Point Point { get; private set; }
  }

  public delegate void BeforeShowMenuEventHandler(object sender, BeforeShowMenuEventArgs e);
}
