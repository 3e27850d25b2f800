using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A small panel shown over a list while it is read: its description and a moving bar while it is active.
  /// </summary>
  public class WaitControl : UserControl
  {
    private readonly Label label = new Label();
    private readonly ProgressBar bar = new ProgressBar();

    public WaitControl()
    {
      label.AutoSize = true;
      label.Dock = DockStyle.Top;
      bar.Dock = DockStyle.Bottom;
      bar.Style = ProgressBarStyle.Marquee;
      bar.Height = 12;
      bar.Visible = false;
      Controls.Add(bar);
      Controls.Add(label);
    }

    public string Description
    {
      get { return label.Text; }
      set { label.Text = value; }
    }

    /// <summary>Whether the bar moves (the list is being read).</summary>
    public bool Active
    {
      get { return bar.Visible; }
      set { bar.Visible = value; }
    }

    public bool DrawBorder
    {
      get { return BorderStyle != BorderStyle.None; }
      set { BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None; }
    }
  }
}
