using DevExpress.Utils;
using Devart.Shell.Controls;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>
  /// A section heading of an options page: its caption with the separator line after it
  /// (the shell's LineControl), the caption aligned as given.
  /// </summary>
  public class DSeparator : LineControl
  {
    public DSeparator(string text, HorzAlignment alignment)
    {
      Text = text;
      Appearance.TextOptions.HAlignment = alignment;
      AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      LineLocation = DevExpress.XtraEditors.LineLocation.Right;
    }
  }
}
