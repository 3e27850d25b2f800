namespace Devart.SytaTor.SourceControl
{
  /// <summary>
  /// Texts of 020's source control forms (the link wizard's link page) that no resource file holds: each property
  /// answers its own key, the same each time.
  /// </summary>
  internal static class SourceControlRes
  {
    public static string LinkPage_gbModel_Text
    {
      get { return "LinkPage_gbModel_Text"; }
    }

    public static string LinkPage_lbConnection_Text
    {
      get { return "LinkPage_lbConnection_Text"; }
    }

    public static string LinkPage_lbDatabase_Text
    {
      get { return "LinkPage_lbDatabase_Text"; }
    }

    public static string LinkPage_lbDedicatedDescription_Text
    {
      get { return "LinkPage_lbDedicatedDescription_Text"; }
    }

    public static string LinkPage_lbSharedDescription_Text
    {
      get { return "LinkPage_lbSharedDescription_Text"; }
    }

    public static string LinkPage_lbSourceControlRepository_Text
    {
      get { return "LinkPage_lbSourceControlRepository_Text"; }
    }

    public static string LinkPage_rbDedicated_Properties_Caption
    {
      get { return "LinkPage_rbDedicated_Properties_Caption"; }
    }

    public static string LinkPage_rbShared_Properties_Caption
    {
      get { return "LinkPage_rbShared_Properties_Caption"; }
    }

    public static string ActivityView_barButtonItemCollapseAll_Caption
    {
      get { return "ActivityView_barButtonItemCollapseAll_Caption"; }
    }

    public static string ActivityView_barButtonItemExpandAll_Caption
    {
      get { return "ActivityView_barButtonItemExpandAll_Caption"; }
    }

    public static string ActivityView_barButtonItemHistory_Caption
    {
      get { return "ActivityView_barButtonItemHistory_Caption"; }
    }

    public static string ActivityView_barButtonItemRefresh_Caption
    {
      get { return "ActivityView_barButtonItemRefresh_Caption"; }
    }

    public static string ActivityView_barButtonItemSettings_Caption
    {
      get { return "ActivityView_barButtonItemSettings_Caption"; }
    }

    public static string ActivityView_btnAssociateTask_Text
    {
      get { return "ActivityView_btnAssociateTask_Text"; }
    }

    public static string ActivityView_btnCommit_Text
    {
      get { return "ActivityView_btnCommit_Text"; }
    }

    public static string ActivityView_btnGetLatest_Text
    {
      get { return "ActivityView_btnGetLatest_Text"; }
    }

    public static string ActivityView_btnMerge_Text
    {
      get { return "ActivityView_btnMerge_Text"; }
    }

    public static string ActivityView_btnTakeMine_Text
    {
      get { return "ActivityView_btnTakeMine_Text"; }
    }

    public static string ActivityView_btnTakeTheirs_Text
    {
      get { return "ActivityView_btnTakeTheirs_Text"; }
    }

    public static string ActivityView_btnUndo_Text
    {
      get { return "ActivityView_btnUndo_Text"; }
    }

    public static string ActivityView_colCommitName_Caption
    {
      get { return "ActivityView_colCommitName_Caption"; }
    }

    public static string ActivityView_colCommitOwner_Caption
    {
      get { return "ActivityView_colCommitOwner_Caption"; }
    }

    public static string ActivityView_colConflictChangeType_Caption
    {
      get { return "ActivityView_colConflictChangeType_Caption"; }
    }

    public static string ActivityView_colConflictName_Caption
    {
      get { return "ActivityView_colConflictName_Caption"; }
    }

    public static string ActivityView_colConflictOwner_Caption
    {
      get { return "ActivityView_colConflictOwner_Caption"; }
    }

    public static string ActivityView_colConflictType_Caption
    {
      get { return "ActivityView_colConflictType_Caption"; }
    }

    public static string ActivityView_colGetLatestName_Caption
    {
      get { return "ActivityView_colGetLatestName_Caption"; }
    }

    public static string ActivityView_colGetLatestOwner_Caption
    {
      get { return "ActivityView_colGetLatestOwner_Caption"; }
    }

    public static string ActivityView_lbNoObjects_Text
    {
      get { return "ActivityView_lbNoObjects_Text"; }
    }

    public static string ActivityView_repositoryCommitCheckEdit_Caption
    {
      get { return "ActivityView_repositoryCommitCheckEdit_Caption"; }
    }

    public static string ActivityView_repositoryConflictCheck_Caption
    {
      get { return "ActivityView_repositoryConflictCheck_Caption"; }
    }

    public static string ActivityView_repositoryGetLatestCheck_Caption
    {
      get { return "ActivityView_repositoryGetLatestCheck_Caption"; }
    }
  }
}
