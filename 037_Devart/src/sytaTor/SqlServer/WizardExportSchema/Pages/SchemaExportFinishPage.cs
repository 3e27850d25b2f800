/*
 * Final wizard page that, on load, takes the log file path from the export tool's config and
 * enables the open-log button only when the report is written to a log file.
 */
using Devart.Shell;
using Devart.Shell.Wizards;

namespace sytaTor.SqlServer.WizardExportSchema.Pages
{
  internal class SchemaExportFinishPage : FinishPage
  {
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // SchemaExportFinishPage
      // 
      this.Name = "SchemaExportFinishPage";
      this.ResumeLayout(false);

    }

    public SchemaExportFinishPage(IWizard wizard)
      : base(wizard)
    {
      InitializeComponent();
    }

    protected override void LoadStateInternal(bool isStarted)
    {
      base.LoadStateInternal(isStarted);
      // The cast throws InvalidCastException unless the page belongs to a SchemaExportWizard.
      SchemaExportToolConfig toolConfig = ((SchemaExportWizard) Wizard).GetToolDocument().GetToolConfig();
      LogFilePath = toolConfig.LogFilePath;
      OpenLogFileButtonEnabled = toolConfig.WriteReportToLogFile;
    }
  }
}
