using DevExpress.XtraEditors;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>The program's password box: a text editor that shows its text masked.</summary>
  public class DPasswordEdit : TextEdit
  {
    public DPasswordEdit()
    {
      Properties.PasswordChar = '*';
    }
  }
}
