// Stand-in for the DevExpress XtraBars StandaloneBarDockControl: a dock control placed anywhere on a form (not along its side); the bars that name it dock in it.
using System.ComponentModel;

namespace DevExpress.XtraBars
{
  [ToolboxItem(false)]
  public class StandaloneBarDockControl : BarDockControl
  {
  }
}
