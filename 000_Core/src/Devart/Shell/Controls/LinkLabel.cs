using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The shell's link label: a WinForms LinkLabel that keeps the text as it was last assigned
  /// (OriginalText), so that a caller can look for its own markers in it and set the text shown
  /// and the link area from that.
  /// </summary>
  public class LinkLabel : System.Windows.Forms.LinkLabel
  {
    private string originalText = string.Empty;

    public LinkLabel()
    {
      LinkBehavior = LinkBehavior.HoverUnderline;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string OriginalText
    {
      get { return this.originalText; }
    }

    public override string Text
    {
      get { return base.Text; }
      set
      {
        this.originalText = value ?? string.Empty;
        base.Text = value;
      }
    }
  }
}
