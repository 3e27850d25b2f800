using DevExpress.XtraEditors;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>The studio's combo box editor.</summary>
  public class DComboBoxEdit : ComboBoxEdit
  {
  }
}
