namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// Strings of the test support that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static class TestSupportSR
  {
    public static string AddNewTestCaption
    {
      get { return "AddNewTestCaption"; }
    }

    public static string AddTest
    {
      get { return "AddTest"; }
    }

    public static string AddTestAction
    {
      get { return "AddTestAction"; }
    }

    public static string AddTestPage
    {
      get { return "AddTestPage"; }
    }

    public static string AddTestPageDescription
    {
      get { return "AddTestPageDescription"; }
    }

    public static string AddTestProgressPage
    {
      get { return "AddTestProgressPage"; }
    }

    public static string AddTestProgressPageDescription
    {
      get { return "AddTestProgressPageDescription"; }
    }

    public static string AskInstallFramework
    {
      get { return "AskInstallFramework"; }
    }

    public static string AskUpdateFramework
    {
      get { return "AskUpdateFramework"; }
    }

    public static string CheckFrameworkMessage
    {
      get { return "CheckFrameworkMessage"; }
    }

    public static string ConfirmDropTestClass
    {
      get { return "ConfirmDropTestClass"; }
    }

    public static string ConfirmDropTests
    {
      get { return "ConfirmDropTests"; }
    }

    public static string ConfirmUninstall
    {
      get { return "ConfirmUninstall"; }
    }

    public static string CreateTestFailed
    {
      get { return "CreateTestFailed"; }
    }

    public static string CreateTestFailedDescription
    {
      get { return "CreateTestFailedDescription"; }
    }

    public static string CreateTestSucceded
    {
      get { return "CreateTestSucceded"; }
    }

    public static string CreateTestSuccededDescription
    {
      get { return "CreateTestSuccededDescription"; }
    }

    public static string CreatingTestClassMessage
    {
      get { return "CreatingTestClassMessage"; }
    }

    public static string CreatingTestMessage
    {
      get { return "CreatingTestMessage"; }
    }

    public static string ExecutionIsBusy
    {
      get { return "ExecutionIsBusy"; }
    }

    public static string FrameworkAlreadyInstalled
    {
      get { return "FrameworkAlreadyInstalled"; }
    }

    public static string FrameworkUninstalled
    {
      get { return "FrameworkUninstalled"; }
    }

    public static string InstallProgressPage
    {
      get { return "InstallProgressPage"; }
    }

    public static string InstallProgressPageDescription
    {
      get { return "InstallProgressPageDescription"; }
    }

    public static string InstallSampleDatabase
    {
      get { return "InstallSampleDatabase"; }
    }

    public static string InstallSampleDatabaseCaption
    {
      get { return "InstallSampleDatabaseCaption"; }
    }

    public static string InstallSampleDatabaseDescription
    {
      get { return "InstallSampleDatabaseDescription"; }
    }

    public static string InstallSampleDatabaseFailed
    {
      get { return "InstallSampleDatabaseFailed"; }
    }

    public static string InstallSampleDatabaseProgress
    {
      get { return "InstallSampleDatabaseProgress"; }
    }

    public static string InstallSampleDatabaseProgressDescription
    {
      get { return "InstallSampleDatabaseProgressDescription"; }
    }

    public static string InstallTestFramework
    {
      get { return "InstallTestFramework"; }
    }

    public static string InstallTestFrameworkAction
    {
      get { return "InstallTestFrameworkAction"; }
    }

    public static string InstallTestFrameworkCaption
    {
      get { return "InstallTestFrameworkCaption"; }
    }

    public static string InstallTestFrameworkDescription
    {
      get { return "InstallTestFrameworkDescription"; }
    }

    public static string InstallTestFrameworkFailed
    {
      get { return "InstallTestFrameworkFailed"; }
    }

    public static string InstallTestFrameworkFailedDescription
    {
      get { return "InstallTestFrameworkFailedDescription"; }
    }

    public static string InstallTestFrameworkSucceded
    {
      get { return "InstallTestFrameworkSucceded"; }
    }

    public static string InstallingSampleDatabase
    {
      get { return "InstallingSampleDatabase"; }
    }

    public static string InstallingTestFramework
    {
      get { return "InstallingTestFramework"; }
    }

    public static string ManageTests
    {
      get { return "ManageTests"; }
    }

    public static string NoFramework
    {
      get { return "NoFramework"; }
    }

    public static string NoTestsToRun
    {
      get { return "NoTestsToRun"; }
    }

    public static string NotSupportedVersionToolTip
    {
      get { return "NotSupportedVersionToolTip"; }
    }

    public static string RetrievingTests
    {
      get { return "RetrievingTests"; }
    }

    public static string RunAllTests
    {
      get { return "RunAllTests"; }
    }

    public static string RunTest
    {
      get { return "RunTest"; }
    }

    public static string RunTestClass
    {
      get { return "RunTestClass"; }
    }

    public static string SampleDatabaseInstalled
    {
      get { return "SampleDatabaseInstalled"; }
    }

    public static string SampleDatabaseInstalledDescription
    {
      get { return "SampleDatabaseInstalledDescription"; }
    }

    public static string StatusAborted
    {
      get { return "StatusAborted"; }
    }

    public static string StatusError
    {
      get { return "StatusError"; }
    }

    public static string StatusExecuting
    {
      get { return "StatusExecuting"; }
    }

    public static string StatusFailed
    {
      get { return "StatusFailed"; }
    }

    public static string StatusNotExecuted
    {
      get { return "StatusNotExecuted"; }
    }

    public static string StatusPending
    {
      get { return "StatusPending"; }
    }

    public static string StatusSucceded
    {
      get { return "StatusSucceded"; }
    }

    public static string TargetPage
    {
      get { return "TargetPage"; }
    }

    public static string TargetPageDescription
    {
      get { return "TargetPageDescription"; }
    }

    public static string TestResultsSummary
    {
      get { return "TestResultsSummary"; }
    }

    public static string UninstallFailed
    {
      get { return "UninstallFailed"; }
    }

    public static string UninstallTestFramework
    {
      get { return "UninstallTestFramework"; }
    }

    public static string UninstallTestFrameworkAction
    {
      get { return "UninstallTestFrameworkAction"; }
    }

    public static string UninstallTestFrameworkCaption
    {
      get { return "UninstallTestFrameworkCaption"; }
    }

    public static string UninstallingTestFramework
    {
      get { return "UninstallingTestFramework"; }
    }

    public static string UninstallingTestFrameworkDescription
    {
      get { return "UninstallingTestFrameworkDescription"; }
    }

    public static string UnitTests
    {
      get { return "UnitTests"; }
    }

    public static string VersionConflict
    {
      get { return "VersionConflict"; }
    }

    public static string AddTestPage_ClassName
    {
      get { return "AddTestPage_ClassName"; }
    }

    public static string AddTestPage_TestName
    {
      get { return "AddTestPage_TestName"; }
    }
  }
}
