using DevExpress.XtraEditors;

namespace Devart.Shell.UI.XtraEditors
{
  /// <summary>
  /// The shell's push button: the DevExpress SimpleButton under the program's own name, so that
  /// its forms and the buttons derived from it share one type.
  /// </summary>
  public class DSimpleButton : SimpleButton
  {
  }
}
