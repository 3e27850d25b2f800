using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.UI.Snippets
{
  /// <summary>
  /// The popup window of a snippet controller (SnippetControllerBase): a borderless window near the caret
  /// that shows its text in the font the controller gives it, sized to the text. Built with 022 only,
  /// since ZalbeLiaWindow stands in 022.
  /// </summary>
  internal class SnippetWindow : ZalbeLiaWindow
  {
    private readonly Label label = new Label { AutoSize = true, Padding = new Padding(2) };

    public SnippetWindow(IIocContainer container)
      : base(container)
    {
      FormBorderStyle = FormBorderStyle.None;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      BackColor = SystemColors.Info;
      Controls.Add(label);
    }

    public override string Text
    {
      get { return label.Text; }
      set { label.Text = value; }
    }

    protected override void OnFontChanged(System.EventArgs e)
    {
      base.OnFontChanged(e);
      label.Font = Font;
    }
  }
}
