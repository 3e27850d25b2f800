using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// The last page of a wizard: reaching it runs the wizard (Wizard.NextPage), and it shows the
  /// run's result (the wizard's WizardResult description and summary). Only Finish, which closes
  /// the window, stays enabled on it.
  /// </summary>
  public class FinishPage : WizardPage
  {
    private TextBox tbResult;
    private Button btOpenLogFile;

    /// <summary>The page's layout: the result text on top, the log file's button below; pages add their own rows.</summary>
    protected TableLayoutPanel tlPageLayout;

    /// <summary>For the designer only.</summary>
    public FinishPage()
    {
      InitializeComponent();
    }

    public FinishPage(IWizard wizard)
      : base(wizard)
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      tbResult = new TextBox();
      btOpenLogFile = new Button();
      tlPageLayout = new TableLayoutPanel();
      tlPageLayout.SuspendLayout();
      SuspendLayout();
      tbResult.BorderStyle = BorderStyle.None;
      tbResult.Dock = DockStyle.Fill;
      tbResult.Multiline = true;
      tbResult.ReadOnly = true;
      tbResult.ScrollBars = ScrollBars.Vertical;
      tbResult.TabStop = false;
      tbResult.Name = "tbResult";
      btOpenLogFile.AutoSize = true;
      btOpenLogFile.Name = "btOpenLogFile";
      btOpenLogFile.Text = "Open log file";
      btOpenLogFile.Visible = false;
      btOpenLogFile.Click += OpenLogFile_Click;
      tlPageLayout.ColumnCount = 2;
      tlPageLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      tlPageLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      tlPageLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      tlPageLayout.Controls.Add(tbResult, 0, 0);
      tlPageLayout.SetColumnSpan(tbResult, 2);
      tlPageLayout.Controls.Add(btOpenLogFile, 0, 1);
      tlPageLayout.Dock = DockStyle.Fill;
      tlPageLayout.Name = "tlPageLayout";
      AutoScaleDimensions = new SizeF(6F, 13F);
      Controls.Add(tlPageLayout);
      Name = "FinishPage";
      Padding = new Padding(12);
      Size = new Size(513, 314);
      tlPageLayout.ResumeLayout(false);
      tlPageLayout.PerformLayout();
      ResumeLayout(false);
    }

    /// <summary>The log file of the run, which the page's button opens.</summary>
    public string LogFilePath { get; set; }

    /// <summary>Whether the page shows the button that opens the run's log file.</summary>
    public bool OpenLogFileButtonEnabled
    {
      get { return btOpenLogFile.Visible; }
      set { btOpenLogFile.Visible = value; }
    }

    private void OpenLogFile_Click(object sender, EventArgs e)
    {
      if (string.IsNullOrEmpty(LogFilePath))
        return;
      string path = Environment.ExpandEnvironmentVariables(LogFilePath);
      if (System.IO.File.Exists(path))
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
      else
        ServiceManager.Messages.ShowWarning(this, string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorsRes.FileNotExists, path));
    }

    /// <summary>The text shown: the result's description, then its summary.</summary>
    protected string ResultText
    {
      get { return tbResult.Text; }
      set { tbResult.Text = value; }
    }

    protected override void OnBackColorChanged(EventArgs e)
    {
      base.OnBackColorChanged(e);
      tbResult.BackColor = BackColor;
    }

    protected override void LoadStateInternal(bool reload)
    {
      base.LoadStateInternal(reload);
      Devart.Shell.Wizards.Wizard owner = Wizard as Devart.Shell.Wizards.Wizard;
      WizardResult result = owner != null ? owner.Result : null;
      StringBuilder text = new StringBuilder();
      if (result != null)
      {
        if (!string.IsNullOrEmpty(result.Description))
          text.Append(result.Description);
        if (!string.IsNullOrEmpty(result.Summary))
        {
          if (text.Length > 0)
            text.Append(Environment.NewLine).Append(Environment.NewLine);
          text.Append(result.Summary);
        }
      }
      ResultText = text.ToString().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
      tbResult.BackColor = BackColor;
    }

    protected override void UpdateButtons()
    {
      if (Wizard == null)
        return;
      Wizard.SetButtonsState(WizardButtons.Next | WizardButtons.Prev | WizardButtons.Cancel, false);
      Wizard.SetButtonsState(WizardButtons.Finish, true);
    }
  }
}
