// Stand-in for the DevExpress.Utils.Win IPopupControl: an editor with a popup window (its size sets the drop-down's size).
using System.Windows.Forms;

namespace DevExpress.Utils.Win
{
  public interface IPopupControl
  {
    Control PopupWindow { get; }
  }
}
