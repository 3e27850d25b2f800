using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A small modal window shown while an operation runs: a caption, a description whose links
  /// are reported by DescriptionLinkClick, a running progress bar and optional buttons, each
  /// running its own action.
  /// </summary>
  public class WaitForm : XtraForm
  {
    private readonly LabelControl lbCaption;
    private readonly LabelControl lbDescription;
    private readonly ProgressBar progressBar;
    private readonly FlowLayoutPanel pnButtons;

    public WaitForm()
    {
      lbCaption = new LabelControl();
      lbCaption.Dock = DockStyle.Top;
      lbCaption.AutoSizeMode = LabelAutoSizeMode.Vertical;
      lbCaption.Font = new Font(Font, FontStyle.Bold);
      lbCaption.Padding = new Padding(0, 0, 0, 4);

      lbDescription = new LabelControl();
      lbDescription.Dock = DockStyle.Top;
      lbDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
      lbDescription.AllowHtmlString = true;
      lbDescription.Padding = new Padding(0, 0, 0, 6);
      lbDescription.HyperlinkClick += OnDescriptionHyperlinkClick;

      progressBar = new ProgressBar();
      progressBar.Dock = DockStyle.Top;
      progressBar.Height = 16;
      progressBar.Style = ProgressBarStyle.Marquee;
      progressBar.MarqueeAnimationSpeed = 30;

      pnButtons = new FlowLayoutPanel();
      pnButtons.Dock = DockStyle.Bottom;
      pnButtons.AutoSize = true;
      pnButtons.FlowDirection = FlowDirection.RightToLeft;
      pnButtons.Padding = new Padding(0, 8, 0, 0);
      pnButtons.Visible = false;

      SuspendLayout();
      Controls.Add(pnButtons);
      Controls.Add(progressBar);
      Controls.Add(lbDescription);
      Controls.Add(lbCaption);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      ControlBox = false;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Padding = new Padding(12);
      ClientSize = new Size(360, 110);
      ResumeLayout(false);
    }

    /// <summary>Raised when a link in the description is clicked.</summary>
    public event HyperlinkClickEventHandler DescriptionLinkClick;

    public string Caption
    {
      get { return lbCaption.Text; }
      set
      {
        lbCaption.Text = value;
        Text = value;
        FitHeight();
      }
    }

    public string Description
    {
      get { return lbDescription.Text; }
      set
      {
        lbDescription.Text = value;
        lbDescription.Visible = !string.IsNullOrEmpty(value);
        FitHeight();
      }
    }

    /// <summary>Shows one button a caption; each runs its action. Null or empty removes them.</summary>
    public void SetButtons(IDictionary<string, Action> buttons)
    {
      foreach (Control control in pnButtons.Controls)
        control.Dispose();
      pnButtons.Controls.Clear();
      if (buttons != null)
      {
        foreach (KeyValuePair<string, Action> pair in buttons)
        {
          SimpleButton button = new SimpleButton();
          button.Text = pair.Key;
          button.Size = new Size(75, 25);
          Action action = pair.Value;
          button.Click += delegate
          {
            if (action != null)
              action();
          };
          pnButtons.Controls.Add(button);
        }
      }
      pnButtons.Visible = pnButtons.Controls.Count > 0;
      FitHeight();
    }

    private void FitHeight()
    {
      int height = Padding.Vertical + progressBar.Height;
      if (lbCaption.Visible)
        height += lbCaption.GetPreferredSize(new Size(ClientSize.Width - Padding.Horizontal, 0)).Height;
      if (lbDescription.Visible)
        height += lbDescription.GetPreferredSize(new Size(ClientSize.Width - Padding.Horizontal, 0)).Height;
      if (pnButtons.Visible)
        height += pnButtons.GetPreferredSize(new Size(ClientSize.Width - Padding.Horizontal, 0)).Height;
      ClientSize = new Size(ClientSize.Width, height);
    }

    private void OnDescriptionHyperlinkClick(object sender, HyperlinkClickEventArgs e)
    {
      if (DescriptionLinkClick != null)
        DescriptionLinkClick(this, e);
    }
  }
}
