using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// The SQL Server provider's schema export wizard (037's SqlWizardFactory makes it as "SchemaExportWizard"): 001's
  /// export wizard with the pages its ids and 037's help topics name (connection, objects, options, errors, progress,
  /// finish). No file holds a SQL Server Backup (the export's engine), so the run itself is not reached; the
  /// connection page opens the server's connection before it lets the wizard on.
  /// </summary>
  internal class SqlSchemaExportWizard : SchemaExportWizard
  {
    public SqlSchemaExportWizard()
    {
      Provider = Devart.Shell.Constants.SqlProviderId;
    }

    protected override void RegisterPages()
    {
      base.RegisterPages();
      RegisterPage(typeof(SchemaExportConnectionPage), "PageSchemaConnection", SR.SchemaExportWizardCaption, selectSchemaToExport, HelpKeywords.SchemaExportConnectionPage);
      RegisterPage(typeof(SchemaExportObjectsPage), "PageSchemaMode", SR.SchemaExportWizardCaption, chooseContentText, HelpKeywords.SchemaExportObjectsPage);
      RegisterPage(typeof(DdlOptionsPage), "PageDdlOptions", SR.DdlOptionsPage_CaptionForSchemaExport, SR.DdlOptionsPage_DescriptionForSchemaExport, HelpKeywords.SchemaExportOptionsPage);
      RegisterPage(ErrorOptionsPageType, "PageErrorsOptions", SR.ErrorOptionsPage_Caption, SR.ErrorOptionsPage_Caption, HelpKeywords.SchemaExportErrorsPage);
      RegisterPage(typeof(ProgressPage), "PageProgress", SR.SchemaExportWizardCaption, SR.ProgressPage_Description, HelpKeywords.SchemaExportProgressPage);
      RegisterPage(typeof(SchemaExportFinishPage), "PageFinish", SR.FinishPage_Caption, DbStringsRes.FinishPage_Description, HelpKeywords.SchemaExportFinishPage);
    }
  }
}
