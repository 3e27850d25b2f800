using DevExpress.XtraEditors;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>The studio's user control.</summary>
  public class DXtraUserControl : XtraUserControl
  {
  }
}
