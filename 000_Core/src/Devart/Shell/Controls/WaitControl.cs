using System;
using System.Drawing;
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

    private const string StandardName = "StandardWaitControl";

    /// <summary>Places a hidden wait control with the description in the middle of the parent, kept there as the parent resizes; one a parent.</summary>
    public static WaitControl PlaceStandardWaitControl(Control parent, string description)
    {
      RemoveStandardWaitControl(parent);
      WaitControl wait = new WaitControl { Name = StandardName, Description = description, Visible = false, DrawBorder = true, Size = new Size(200, 44) };
      parent.Controls.Add(wait);
      wait.OnParentSizeChanged(parent, EventArgs.Empty);
      parent.SizeChanged += wait.OnParentSizeChanged;
      return wait;
    }

    /// <summary>Takes the parent's standard wait control off it and disposes it.</summary>
    public static void RemoveStandardWaitControl(Control parent)
    {
      foreach (Control found in parent.Controls.Find(StandardName, false))
      {
        WaitControl wait = found as WaitControl;
        if (wait == null)
          continue;
        parent.SizeChanged -= wait.OnParentSizeChanged;
        parent.Controls.Remove(wait);
        wait.Dispose();
      }
    }

    private void OnParentSizeChanged(object sender, EventArgs e)
    {
      Control parent = (Control)sender;
      Location = new Point(Math.Max(0, (parent.ClientSize.Width - Width) / 2), Math.Max(0, (parent.ClientSize.Height - Height) / 2));
    }
  }
}
