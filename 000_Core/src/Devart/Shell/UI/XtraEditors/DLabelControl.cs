using DevExpress.XtraEditors;

namespace Devart.Shell.UI.XtraEditors
{
  /// <summary>The shell's label: the DevExpress LabelControl under the program's own name.</summary>
  public class DLabelControl : LabelControl
  {
  }
}
