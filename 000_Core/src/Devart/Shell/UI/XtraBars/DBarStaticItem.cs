using DevExpress.XtraBars;

namespace Devart.Shell.UI.XtraBars
{
  /// <summary>The shell's text item of a tool bar: the DevExpress BarStaticItem under the program's own name.</summary>
  public class DBarStaticItem : BarStaticItem
  {
  }
}
