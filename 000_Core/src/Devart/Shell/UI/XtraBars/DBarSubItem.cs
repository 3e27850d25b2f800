using DevExpress.XtraBars;

namespace Devart.Shell.UI.XtraBars
{
  /// <summary>The shell's sub menu of a tool bar: the DevExpress BarSubItem under the program's own name.</summary>
  public class DBarSubItem : BarSubItem
  {
  }
}
