using DevExpress.XtraEditors;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>The studio's number editor with spin buttons.</summary>
  public class DSpinEdit : SpinEdit
  {
  }
}
