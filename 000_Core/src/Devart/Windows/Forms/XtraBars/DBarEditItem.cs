using DevExpress.XtraBars;

namespace Devart.Windows.Forms.XtraBars
{
  /// <summary>The studio's bar item that holds an editor.</summary>
  public class DBarEditItem : BarEditItem
  {
  }
}
