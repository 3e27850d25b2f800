// Stand-in for the DevExpress XtraBars.BarTabControl namespace: the tab control of the bars' customization control.
using System.ComponentModel;

namespace DevExpress.XtraBars.BarTabControl
{
  [ToolboxItem(false)]
  public class BarTabControl : System.Windows.Forms.TabControl
  {
  }
}
