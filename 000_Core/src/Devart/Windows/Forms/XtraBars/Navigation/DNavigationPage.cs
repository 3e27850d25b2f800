using System.Windows.Forms;

namespace Devart.Windows.Forms.XtraBars.Navigation
{
  /// <summary>A page of a DNavigationFrame: a panel that fills the frame while it is the selected page.</summary>
  public class DNavigationPage : Panel
  {
    public DNavigationPage()
    {
      Dock = DockStyle.Fill;
    }
  }
}
