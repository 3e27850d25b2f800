using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A strip that shows an information text, wrapped to its width; when CanClose is set it shows a
  /// close button that hides the strip.
  /// </summary>
  public class InfoPanel : Panel
  {
    private readonly Label label;
    private readonly Button closeButton;

    public InfoPanel()
    {
      label = new Label { AutoSize = true, Dock = DockStyle.Top, BackColor = Color.Transparent };
      closeButton = new Button { Text = "x", Dock = DockStyle.Right, Width = 20, FlatStyle = FlatStyle.Flat };
      closeButton.FlatAppearance.BorderSize = 0;
      closeButton.Click += delegate { Visible = false; };
      Controls.Add(label);
      Controls.Add(closeButton);
      BackColor = SystemColors.Info;
      ForeColor = SystemColors.InfoText;
    }

    public override string Text
    {
      get { return label.Text; }
      set { label.Text = value; }
    }

    /// <summary>Whether the close button is shown.</summary>
    public bool CanClose
    {
      get { return closeButton.Visible; }
      set { closeButton.Visible = value; }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      label.MaximumSize = new Size(Math.Max(1, ClientSize.Width - Padding.Horizontal - (CanClose ? closeButton.Width : 0)), 0);
    }
  }
}
