// Stand-in for the DevExpress XtraBars QueryShowPopupMenuEventArgs: the menu about to open (null
// for a sub menu) and the control it opens from.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  public class QueryShowPopupMenuEventArgs : CancelEventArgs
  {
    public PopupMenu Menu { get; set; }

    public Control Control { get; set; }
  }
}
