namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>The studio's label under the editors' namespace (the shell's Devart.Shell.UI.XtraEditors.DLabelControl, which it extends).</summary>
  public class DLabelControl : Devart.Shell.UI.XtraEditors.DLabelControl
  {
  }
}
