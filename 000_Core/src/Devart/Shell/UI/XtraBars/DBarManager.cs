using System.ComponentModel;
using DevExpress.XtraBars;

namespace Devart.Shell.UI.XtraBars
{
  /// <summary>The shell's bar manager: the DevExpress BarManager under the program's own name.</summary>
  public class DBarManager : BarManager
  {
    public DBarManager()
    {
    }

    public DBarManager(IContainer container)
      : base(container)
    {
    }
  }
}
