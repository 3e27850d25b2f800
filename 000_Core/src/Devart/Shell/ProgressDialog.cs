using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A small modal dialog that shows what is being waited for (Title) over a progress bar, with a Cancel
  /// button: the caller closes it by setting DialogResult to OK when the work is done, and reads Cancel when
  /// the user stopped it. A marquee dialog shows no steps, only that the work goes on.
  /// </summary>
  public class ProgressDialog : Form
  {
    private readonly Label titleLabel = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
    private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Top, Height = 18 };
    private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

    public ProgressDialog()
      : this(string.Empty, false)
    {
    }

    public ProgressDialog(string title)
      : this(title, false)
    {
    }

    public ProgressDialog(string title, bool marquee)
    {
      FormBorderStyle = FormBorderStyle.FixedDialog;
      ControlBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new Size(360, 90);
      Padding = new Padding(10);
      cancelButton.Location = new Point(ClientSize.Width - cancelButton.Width - 10, ClientSize.Height - cancelButton.Height - 8);
      Controls.Add(cancelButton);
      Controls.Add(progressBar);
      Controls.Add(titleLabel);
      CancelButton = cancelButton;
      Title = title;
      if (marquee)
        Style = ProgressBarStyle.Marquee;
    }

    public string Title
    {
      get { return titleLabel.Text; }
      set { titleLabel.Text = value; }
    }

    public ProgressBarStyle Style
    {
      get { return progressBar.Style; }
      set { progressBar.Style = value; }
    }
  }
}
