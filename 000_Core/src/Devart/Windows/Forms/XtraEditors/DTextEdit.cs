using DevExpress.XtraEditors;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>The studio's single-line text editor.</summary>
  public class DTextEdit : TextEdit
  {
  }
}
