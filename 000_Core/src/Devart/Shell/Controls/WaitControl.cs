using System;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A small panel shown over a list while it is read: its description and a moving bar while it is active.
  /// </summary>
  public class WaitControl : UserControl
  {
    private readonly Label captionLabel = new Label();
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
      captionLabel.AutoSize = true;
      captionLabel.Dock = DockStyle.Top;
      Controls.Add(captionLabel);
    }

    /// <summary>A wait panel with the caption, centred over the control and shown over its content; hidden until the caller shows it.</summary>
    public static WaitControl PlaceStandardWaitControl(Control parent, string caption)
    {
      var waitControl = new WaitControl { Caption = caption, Active = true, DrawBorder = true, Visible = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
      parent.Controls.Add(waitControl);
      waitControl.Anchor = AnchorStyles.None;
      waitControl.Location = new System.Drawing.Point(Math.Max(0, (parent.ClientSize.Width - waitControl.Width) / 2), Math.Max(0, (parent.ClientSize.Height - waitControl.Height) / 2));
      waitControl.BringToFront();
      return waitControl;
    }

    /// <summary>The first line: what is being waited for.</summary>
    public string Caption
    {
      get { return captionLabel.Text; }
      set { captionLabel.Text = value; }
    }

    /// <summary>The panel's text is its caption.</summary>
    public override string Text
    {
      get { return Caption; }
      set { Caption = value; }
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
