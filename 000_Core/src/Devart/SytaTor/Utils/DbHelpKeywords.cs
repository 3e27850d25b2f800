namespace Devart.SytaTor.Utils
{
  /// <summary>
  /// The help topics of the studio's windows (a window names its topic as its help keyword); the help files were not
  /// shipped, so each keyword answers its own name.
  /// </summary>
  public static partial class DbHelpKeywords
  {
    public static string ConnectionManager
    {
      get { return "ConnectionManager"; }
    }

    public static string DdlObjectPage
    {
      get { return "DdlObjectPage"; }
    }

    public static string DdlOptionsPage
    {
      get { return "DdlOptionsPage"; }
    }

    public static string DdlOptionsProjectWizardPage
    {
      get { return "DdlOptionsProjectWizardPage"; }
    }

    public static string DdlProgressPage
    {
      get { return "DdlProgressPage"; }
    }

    public static string ExecuteScriptFilePage
    {
      get { return "ExecuteScriptFilePage"; }
    }

    public static string InstallSampleDatabaseFinishPage
    {
      get { return "InstallSampleDatabaseFinishPage"; }
    }

    public static string InstallSampleDatabaseProgressPage
    {
      get { return "InstallSampleDatabaseProgressPage"; }
    }

    public static string InstallSampleDatabaseTargetPage
    {
      get { return "InstallSampleDatabaseTargetPage"; }
    }

    public static string InstallTestFrameworkFinishPage
    {
      get { return "InstallTestFrameworkFinishPage"; }
    }

    public static string InstallTestFrameworkProgressPage
    {
      get { return "InstallTestFrameworkProgressPage"; }
    }

    public static string InstallTestFrameworkTargetPage
    {
      get { return "InstallTestFrameworkTargetPage"; }
    }

    public static string NewTestAddTestPage
    {
      get { return "NewTestAddTestPage"; }
    }

    public static string NewTestFinishPage
    {
      get { return "NewTestFinishPage"; }
    }

    public static string NewTestProgressPage
    {
      get { return "NewTestProgressPage"; }
    }

    public static string OptionsGenerateDdlObjects
    {
      get { return "OptionsGenerateDdlObjects"; }
    }

    public static string OptionsProfiler
    {
      get { return "OptionsProfiler"; }
    }

    public static string ProjectBuildPage
    {
      get { return "ProjectBuildPage"; }
    }

    public static string ProjectImportPage
    {
      get { return "ProjectImportPage"; }
    }

    public static string ProjectNamePage
    {
      get { return "ProjectNamePage"; }
    }

    public static string ProjectObjectsPage
    {
      get { return "ProjectObjectsPage"; }
    }

    public static string ProjectOptionsPage
    {
      get { return "ProjectOptionsPage"; }
    }

    public static string ProjectProgressPage
    {
      get { return "ProjectProgressPage"; }
    }

    public static string SelectConnectionAndConnect
    {
      get { return "SelectConnectionAndConnect"; }
    }

    public static string SqlHistory
    {
      get { return "SqlHistory"; }
    }

    public static string ProjectConnectionForm
    {
      get { return "ProjectConnectionForm"; }
    }

    public static string SqlProfiler
    {
      get { return "SqlProfiler"; }
    }

    /// <summary>The help topics of grid columns.</summary>
    public static class Columns
    {
    }

    public static string TestListManagerWindow
    {
      get { return "TestListManagerWindow"; }
    }

    public static string TestResultsWindow
    {
      get { return "TestResultsWindow"; }
    }
  }
}
