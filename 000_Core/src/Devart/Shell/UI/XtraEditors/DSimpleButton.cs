using DevExpress.XtraEditors;

namespace Devart.Shell.UI.XtraEditors
{
  /// <summary>
  /// The shell's push button: the DevExpress SimpleButton under the program's own name, so that
  /// its forms and the buttons derived from it share one type.
  /// </summary>
  public class DSimpleButton : SimpleButton
  {
    /// <summary>The size a new button takes (the SimpleButton's default, at 96 dpi).</summary>
    public static System.Drawing.Size DefaultPreferredSize
    {
      get { return new System.Drawing.Size(75, 23); }
    }
  }
}
