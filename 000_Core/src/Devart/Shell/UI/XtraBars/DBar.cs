using DevExpress.XtraBars;

namespace Devart.Shell.UI.XtraBars
{
  /// <summary>The shell's tool bar: the DevExpress Bar under the program's own name.</summary>
  public class DBar : Bar
  {
    public DBar()
    {
    }

    public DBar(BarManager manager)
      : base(manager)
    {
    }

    public DBar(BarManager manager, string name)
      : base(manager, name)
    {
    }
  }
}
