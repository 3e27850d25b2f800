using DevExpress.XtraBars;

namespace Devart.Shell
{
  /// <summary>The bar manager of the tool window's toolbar, where a window's designer code adds its items.</summary>
  public partial class ToolWindowControlWithToolbar
  {
    protected BarManager BarManager
    {
      get { return barManager; }
    }
  }
}
