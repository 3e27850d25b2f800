using System;
using System.Windows.Forms;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// The page a wizard shows while it runs: the overall progress with its message and, for two-level
  /// progress, the progress of the current sub-task, as the wizard's Progress event tells them.
  /// </summary>
  public class ProgressPage : WizardPage
  {
    private readonly Label mainLabel = new Label();
    private readonly ProgressBar mainBar = new ProgressBar();
    private readonly Label subLabel = new Label();
    private readonly ProgressBar subBar = new ProgressBar();

    /// <summary>For the designer only.</summary>
    public ProgressPage()
      : this(null)
    {
    }

    public ProgressPage(IWizard wizard)
      : base(wizard)
    {
      TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 1 };
      foreach (Control control in new Control[] { mainLabel, mainBar, subLabel, subBar })
      {
        control.Dock = DockStyle.Top;
        layout.Controls.Add(control);
      }
      mainLabel.AutoSize = subLabel.AutoSize = true;
      subLabel.Visible = subBar.Visible = false;
      Controls.Add(layout);
      Wizard owner = wizard as Wizard;
      if (owner != null)
        owner.Progress += Wizard_Progress;
    }

    /// <summary>The overall progress, in percent.</summary>
    public int MainPosition
    {
      get { return mainBar.Value; }
    }

    public string MainMessage
    {
      get { return mainLabel.Text; }
    }

    private void Wizard_Progress(object sender, WizardProgressEventArgs e)
    {
      if (IsDisposed)
        return;
      if (InvokeRequired)
      {
        BeginInvoke(new EventHandler<WizardProgressEventArgs>(Wizard_Progress), sender, e);
        return;
      }
      mainBar.Value = Math.Max(0, Math.Min(100, e.MainPosition));
      mainLabel.Text = e.MainMessage ?? string.Empty;
      bool hasSubTask = !string.IsNullOrEmpty(e.SubMessage) || e.SubPosition > 0;
      subLabel.Visible = subBar.Visible = hasSubTask;
      subBar.Value = Math.Max(0, Math.Min(100, e.SubPosition));
      subLabel.Text = e.SubMessage ?? string.Empty;
    }

    protected override void Dispose(bool disposing)
    {
      Wizard owner = Wizard as Wizard;
      if (disposing && owner != null)
        owner.Progress -= Wizard_Progress;
      base.Dispose(disposing);
    }
  }
}
