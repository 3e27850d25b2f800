using DevExpress.XtraBars;

namespace Devart.Shell.UI.XtraBars
{
  /// <summary>The shell's check button of a tool bar: the DevExpress BarCheckItem under the program's own name.</summary>
  public class DBarCheckItem : BarCheckItem
  {
    public DBarCheckItem()
    {
    }

    public DBarCheckItem(BarManager manager, bool isChecked)
      : base(manager, isChecked)
    {
    }
  }
}
