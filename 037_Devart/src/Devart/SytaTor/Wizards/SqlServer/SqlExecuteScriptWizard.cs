/*
 * A SQL Server execute-script wizard that starts with ignoreAll set and puts a SQL Server warning
 * text on the script file connection page.
 */
using Devart.SytaTor.SqlServer;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards.SqlServer
{
  public class SqlExecuteScriptWizard : ExecuteScriptWizard
  {
    public SqlExecuteScriptWizard()
    {
      this.ignoreAll = true;
    }

    protected override WizardPage CreatePage()
    {
      WizardPage page = base.CreatePage();
      if (page.Id == "PageExecuteScriptFile")
        ((ExecuteScriptConnectionPage) page).WarningText = MsSqlSR.WarningExecuteToSchema;
      return page;
    }
  }
}
