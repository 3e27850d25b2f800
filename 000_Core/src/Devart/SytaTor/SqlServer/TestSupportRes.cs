namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The test support windows' designer strings (captions, hints, tool tips) that no resource file holds: each
  /// property answers its own key, the same each time.
  /// </summary>
  public static class TestSupportRes
  {
    public static string AddTestPage_gcConnection_Text
    {
      get { return "AddTestPage_gcConnection_Text"; }
    }

    public static string AddTestPage_gcTest_Text
    {
      get { return "AddTestPage_gcTest_Text"; }
    }

    public static string AddTestPage_lbClassName_Text
    {
      get { return "AddTestPage_lbClassName_Text"; }
    }

    public static string AddTestPage_lbTestName_Text
    {
      get { return "AddTestPage_lbTestName_Text"; }
    }

    public static string ConnectionErrorBox_lbError_Text
    {
      get { return "ConnectionErrorBox_lbError_Text"; }
    }

    public static string InstallSampleDatabaseTargetPage_lbDatabase_Text
    {
      get { return "InstallSampleDatabaseTargetPage_lbDatabase_Text"; }
    }

    public static string TestManagerView_btAddTest_Caption
    {
      get { return "TestManagerView_btAddTest_Caption"; }
    }

    public static string TestManagerView_btAddTest_Hint
    {
      get { return "TestManagerView_btAddTest_Hint"; }
    }

    public static string TestManagerView_btDeleteTestClass_Caption
    {
      get { return "TestManagerView_btDeleteTestClass_Caption"; }
    }

    public static string TestManagerView_btDeleteTestClass_Hint
    {
      get { return "TestManagerView_btDeleteTestClass_Hint"; }
    }

    public static string TestManagerView_btDeleteTest_Caption
    {
      get { return "TestManagerView_btDeleteTest_Caption"; }
    }

    public static string TestManagerView_btDeleteTest_Hint
    {
      get { return "TestManagerView_btDeleteTest_Hint"; }
    }

    public static string TestManagerView_btOpenTest_Caption
    {
      get { return "TestManagerView_btOpenTest_Caption"; }
    }

    public static string TestManagerView_btRefresh_Caption
    {
      get { return "TestManagerView_btRefresh_Caption"; }
    }

    public static string TestManagerView_btRefresh_Hint
    {
      get { return "TestManagerView_btRefresh_Hint"; }
    }

    public static string TestManagerView_btRenameClass_Caption
    {
      get { return "TestManagerView_btRenameClass_Caption"; }
    }

    public static string TestManagerView_btRunCheckedTests_Caption
    {
      get { return "TestManagerView_btRunCheckedTests_Caption"; }
    }

    public static string TestManagerView_btRunCheckedTests_Hint
    {
      get { return "TestManagerView_btRunCheckedTests_Hint"; }
    }

    public static string TestManagerView_btRunClass_Caption
    {
      get { return "TestManagerView_btRunClass_Caption"; }
    }

    public static string TestManagerView_btRunDatabase_Caption
    {
      get { return "TestManagerView_btRunDatabase_Caption"; }
    }

    public static string TestManagerView_btRunSelected_Caption
    {
      get { return "TestManagerView_btRunSelected_Caption"; }
    }

    public static string TestManagerView_btSelectAll_Caption
    {
      get { return "TestManagerView_btSelectAll_Caption"; }
    }

    public static string TestManagerView_btUninstallFramework_Caption
    {
      get { return "TestManagerView_btUninstallFramework_Caption"; }
    }

    public static string TestManagerView_classNameColumn_Caption
    {
      get { return "TestManagerView_classNameColumn_Caption"; }
    }

    public static string TestManagerView_nameColumn_Caption
    {
      get { return "TestManagerView_nameColumn_Caption"; }
    }

    public static string TestManagerView_riCheckEdit_Caption
    {
      get { return "TestManagerView_riCheckEdit_Caption"; }
    }

    public static string TestManagerView_toolBar_Text
    {
      get { return "TestManagerView_toolBar_Text"; }
    }

    public static string TestManagerView_toolTipTitleItem1_Text
    {
      get { return "TestManagerView_toolTipTitleItem1_Text"; }
    }

    public static string TestManagerView_toolTipTitleItem2_Text
    {
      get { return "TestManagerView_toolTipTitleItem2_Text"; }
    }

    public static string TestResultsView_btOpenTest_Caption
    {
      get { return "TestResultsView_btOpenTest_Caption"; }
    }

    public static string TestResultsView_btRunAllTests_Caption
    {
      get { return "TestResultsView_btRunAllTests_Caption"; }
    }

    public static string TestResultsView_btRunAllTests_Hint
    {
      get { return "TestResultsView_btRunAllTests_Hint"; }
    }

    public static string TestResultsView_btRunCheckedTests_Caption
    {
      get { return "TestResultsView_btRunCheckedTests_Caption"; }
    }

    public static string TestResultsView_btRunCheckedTests_Description
    {
      get { return "TestResultsView_btRunCheckedTests_Description"; }
    }

    public static string TestResultsView_btRunCheckedTests_Hint
    {
      get { return "TestResultsView_btRunCheckedTests_Hint"; }
    }

    public static string TestResultsView_btRunSelected_Caption
    {
      get { return "TestResultsView_btRunSelected_Caption"; }
    }

    public static string TestResultsView_btStopTests_Caption
    {
      get { return "TestResultsView_btStopTests_Caption"; }
    }

    public static string TestResultsView_btStopTests_Hint
    {
      get { return "TestResultsView_btStopTests_Hint"; }
    }

    public static string TestResultsView_classColumn_Caption
    {
      get { return "TestResultsView_classColumn_Caption"; }
    }

    public static string TestResultsView_errorColumn_Caption
    {
      get { return "TestResultsView_errorColumn_Caption"; }
    }

    public static string TestResultsView_nameColumn_Caption
    {
      get { return "TestResultsView_nameColumn_Caption"; }
    }

    public static string TestResultsView_riCheckEdit_Caption
    {
      get { return "TestResultsView_riCheckEdit_Caption"; }
    }

    public static string TestResultsView_statusColumn_Caption
    {
      get { return "TestResultsView_statusColumn_Caption"; }
    }

    public static string TestResultsView_toolBar_Text
    {
      get { return "TestResultsView_toolBar_Text"; }
    }

    public static string TestResultsView_toolTipTitleItem1_Text
    {
      get { return "TestResultsView_toolTipTitleItem1_Text"; }
    }
  }
}
