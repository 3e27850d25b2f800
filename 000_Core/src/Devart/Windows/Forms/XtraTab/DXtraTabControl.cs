using DevExpress.XtraTab;

namespace Devart.Windows.Forms.XtraTab
{
  /// <summary>
  /// The studio's tab control (the editors' page tabs): the library's tab control in the studio's skin.
  /// </summary>
  public class DXtraTabControl : XtraTabControl
  {
  }
}
