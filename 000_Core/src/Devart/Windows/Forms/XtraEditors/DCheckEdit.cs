using DevExpress.XtraEditors;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>The studio's check box.</summary>
  public class DCheckEdit : CheckEdit
  {
  }
}
