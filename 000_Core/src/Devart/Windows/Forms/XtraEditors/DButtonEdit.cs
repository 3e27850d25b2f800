using DevExpress.XtraEditors;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>The studio's text editor with buttons.</summary>
  public class DButtonEdit : ButtonEdit
  {
  }
}
