using DevExpress.XtraBars;

namespace Devart.Windows.Forms.XtraBars
{
  /// <summary>The studio's bar button.</summary>
  public class DBarButtonItem : BarButtonItem
  {
  }
}
