// Stand-in for DevExpress.Utils.Menu.IDXMenuManager: what shows a control's popup menu (the filter control's menus).
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
  public interface IDXMenuManager
  {
    void ShowPopupMenu(DXPopupMenu menu, Control control, Point pos);
  }
}
