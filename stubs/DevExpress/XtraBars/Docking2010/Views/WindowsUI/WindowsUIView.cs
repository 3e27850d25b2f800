// Stand-in for the DevExpress XtraBars.Docking2010.Views.WindowsUI namespace, which the studio imports: its view,
// a document view whose documents fill the host one at a time, as the tabbed view shows them.
using System.ComponentModel;

namespace DevExpress.XtraBars.Docking2010.Views.WindowsUI
{
  [ToolboxItem(false)]
  public class WindowsUIView : DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView
  {
  }
}
