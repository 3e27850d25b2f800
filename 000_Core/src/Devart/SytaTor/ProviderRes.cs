namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the studio that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static class ProviderRes
  {
    public static string AdditionalConnectionParamsEditor_lbAdditionalConnectionParamsNode_Text
    {
      get { return "AdditionalConnectionParamsEditor_lbAdditionalConnectionParamsNode_Text"; }
    }

    public static string AdditionalConnectionParamsEditor_lbAdditionalConnectionParams_Text
    {
      get { return "AdditionalConnectionParamsEditor_lbAdditionalConnectionParams_Text"; }
    }

    public static string AdditionalConnectionParamsEditor_lbNoteAdditionalConnectionParams_Text
    {
      get { return "AdditionalConnectionParamsEditor_lbNoteAdditionalConnectionParams_Text"; }
    }

    public static string BackupObjectsPage_chkAllObjects_Text
    {
      get { return "BackupObjectsPage_chkAllObjects_Text"; }
    }

    public static string BackupObjectsPage_chkData_Text
    {
      get { return "BackupObjectsPage_chkData_Text"; }
    }

    public static string BackupObjectsPage_chkStructure_Text
    {
      get { return "BackupObjectsPage_chkStructure_Text"; }
    }

    public static string BackupObjectsPage_lbChoose_Text
    {
      get { return "BackupObjectsPage_lbChoose_Text"; }
    }

    public static string ConnectionPage_btBrowse_Text
    {
      get { return "ConnectionPage_btBrowse_Text"; }
    }

    public static string ConnectionPage_lbConnection_Text
    {
      get { return "ConnectionPage_lbConnection_Text"; }
    }

    public static string ConnectionPage_lbDatabase_Text
    {
      get { return "ConnectionPage_lbDatabase_Text"; }
    }

    public static string ConnectionPage_lbFileEncoding_Text
    {
      get { return "ConnectionPage_lbFileEncoding_Text"; }
    }

    public static string ConnectionPage_lbFileName_Text
    {
      get { return "ConnectionPage_lbFileName_Text"; }
    }

    public static string DbSecurityManager_btShowSql_Caption
    {
      get { return "DbSecurityManager_btShowSql_Caption"; }
    }

    public static string DbSecurityManager_btShowSql_Hint
    {
      get { return "DbSecurityManager_btShowSql_Hint"; }
    }

    public static string DbSecurityManager_btnDelete_Text
    {
      get { return "DbSecurityManager_btnDelete_Text"; }
    }

    public static string ExecuteScriptConnectionPage_chkCreateIfExists_Text
    {
      get { return "ExecuteScriptConnectionPage_chkCreateIfExists_Text"; }
    }

    public static string ExecuteScriptConnectionPage_gbArchiveInfo_Text
    {
      get { return "ExecuteScriptConnectionPage_gbArchiveInfo_Text"; }
    }

    public static string ExecuteScriptConnectionPage_lbArchiveComment_Text
    {
      get { return "ExecuteScriptConnectionPage_lbArchiveComment_Text"; }
    }

    public static string ExecuteScriptConnectionPage_lbFileEncoding_Text
    {
      get { return "ExecuteScriptConnectionPage_lbFileEncoding_Text"; }
    }

    public static string ExecuteScriptConnectionPage_lbSqlFilename_Text
    {
      get { return "ExecuteScriptConnectionPage_lbSqlFilename_Text"; }
    }

    public static string LoadProjectControl_btTemplate_Text
    {
      get { return "LoadProjectControl_btTemplate_Text"; }
    }

    public static string LoadProjectControl_gbTemplate_Text
    {
      get { return "LoadProjectControl_gbTemplate_Text"; }
    }

    public static string ObjectSelectPage_chkShowAll_Text
    {
      get { return "ObjectSelectPage_chkShowAll_Text"; }
    }

    public static string ParameterValueEditorForm_btCancel_Text
    {
      get { return "ParameterValueEditorForm_btCancel_Text"; }
    }

    public static string ParameterValueEditorForm_btOK_Text
    {
      get { return "ParameterValueEditorForm_btOK_Text"; }
    }

    public static string ParameterValueEditorForm_this_Text
    {
      get { return "ParameterValueEditorForm_this_Text"; }
    }

    public static string ParametersEditorForm_btCancel_Text
    {
      get { return "ParametersEditorForm_btCancel_Text"; }
    }

    public static string ParametersEditorForm_btOk_Text
    {
      get { return "ParametersEditorForm_btOk_Text"; }
    }

    public static string ParametersEditorForm_colIncluded_Caption
    {
      get { return "ParametersEditorForm_colIncluded_Caption"; }
    }

    public static string ParametersEditorForm_colName_Caption
    {
      get { return "ParametersEditorForm_colName_Caption"; }
    }

    public static string ParametersEditorForm_colValue_Caption
    {
      get { return "ParametersEditorForm_colValue_Caption"; }
    }

    public static string ParametersEditorForm_this_Text
    {
      get { return "ParametersEditorForm_this_Text"; }
    }

    public static string ParametersForm_btCancel_Text
    {
      get { return "ParametersForm_btCancel_Text"; }
    }

    public static string ParametersForm_btOK_Text
    {
      get { return "ParametersForm_btOK_Text"; }
    }

    public static string ParametersForm_chkShowOutParams_Text
    {
      get { return "ParametersForm_chkShowOutParams_Text"; }
    }

    public static string ParametersForm_this_Text
    {
      get { return "ParametersForm_this_Text"; }
    }

    public static string ProfileDdlOptionsControl_lbSettings_Text
    {
      get { return "ProfileDdlOptionsControl_lbSettings_Text"; }
    }

    public static string ProjectBuildPropertyPage_chkCheckReferences_Text
    {
      get { return "ProjectBuildPropertyPage_chkCheckReferences_Text"; }
    }

    public static string ProjectBuildPropertyPage_chkFullPaths_Text
    {
      get { return "ProjectBuildPropertyPage_chkFullPaths_Text"; }
    }

    public static string ProjectBuildPropertyPage_chkIgnoreErrors_Text
    {
      get { return "ProjectBuildPropertyPage_chkIgnoreErrors_Text"; }
    }

    public static string ProjectBuildPropertyPage_chkKeepOriginalObjects_Text
    {
      get { return "ProjectBuildPropertyPage_chkKeepOriginalObjects_Text"; }
    }

    public static string ProjectBuildPropertyPage_chkRecreateObjects_Text
    {
      get { return "ProjectBuildPropertyPage_chkRecreateObjects_Text"; }
    }

    public static string ProjectBuildPropertyPage_chkRegions_Text
    {
      get { return "ProjectBuildPropertyPage_chkRegions_Text"; }
    }

    public static string ProjectBuildPropertyPage_lbBuildOutputPath_Text
    {
      get { return "ProjectBuildPropertyPage_lbBuildOutputPath_Text"; }
    }

    public static string ProjectBuildPropertyPage_lbErrors_Text
    {
      get { return "ProjectBuildPropertyPage_lbErrors_Text"; }
    }

    public static string ProjectBuildPropertyPage_lbOutput_Text
    {
      get { return "ProjectBuildPropertyPage_lbOutput_Text"; }
    }

    public static string ProjectBuildPropertyPage_lbTargetName_Text
    {
      get { return "ProjectBuildPropertyPage_lbTargetName_Text"; }
    }

    public static string ProjectBuildPropertyPage_rbBatchOnly_Text
    {
      get { return "ProjectBuildPropertyPage_rbBatchOnly_Text"; }
    }

    public static string ProjectBuildPropertyPage_rbBatch_Text
    {
      get { return "ProjectBuildPropertyPage_rbBatch_Text"; }
    }

    public static string ProjectBuildPropertyPage_rbKeepFolders_Text
    {
      get { return "ProjectBuildPropertyPage_rbKeepFolders_Text"; }
    }

    public static string ProjectBuildPropertyPage_rbOneFolder_Text
    {
      get { return "ProjectBuildPropertyPage_rbOneFolder_Text"; }
    }

    public static string ProjectBuildPropertyPage_rbSingleFile_Text
    {
      get { return "ProjectBuildPropertyPage_rbSingleFile_Text"; }
    }

    public static string ProjectConnectionForm_Text
    {
      get { return "ProjectConnectionForm_Text"; }
    }

    public static string ProjectConnectionForm_btCancelText
    {
      get { return "ProjectConnectionForm_btCancelText"; }
    }

    public static string ProjectConnectionForm_btOkText
    {
      get { return "ProjectConnectionForm_btOkText"; }
    }

    public static string ProjectConnectionForm_lbChooseText
    {
      get { return "ProjectConnectionForm_lbChooseText"; }
    }

    public static string SaveNewProjectControl_chkCreateDirectory_Text
    {
      get { return "SaveNewProjectControl_chkCreateDirectory_Text"; }
    }

    public static string SaveNewProjectControl_lLocation_Text
    {
      get { return "SaveNewProjectControl_lLocation_Text"; }
    }

    public static string SaveNewProjectControl_lName_Text
    {
      get { return "SaveNewProjectControl_lName_Text"; }
    }

    public static string SchemaExportObjectsPage_chkAllObjects_Text
    {
      get { return "SchemaExportObjectsPage_chkAllObjects_Text"; }
    }

    public static string SchemaExportObjectsPage_chkData_Text
    {
      get { return "SchemaExportObjectsPage_chkData_Text"; }
    }

    public static string SchemaExportObjectsPage_chkStructure_Text
    {
      get { return "SchemaExportObjectsPage_chkStructure_Text"; }
    }

    public static string SelectConnectionForm_btnCancel_Text
    {
      get { return "SelectConnectionForm_btnCancel_Text"; }
    }

    public static string SelectConnectionForm_btnConnect_Text
    {
      get { return "SelectConnectionForm_btnConnect_Text"; }
    }

    public static string SelectConnectionForm_btnNew_Text
    {
      get { return "SelectConnectionForm_btnNew_Text"; }
    }

    public static string SelectConnectionForm_lbConnections_Text
    {
      get { return "SelectConnectionForm_lbConnections_Text"; }
    }

    public static string SelectConnectionForm_this_Text
    {
      get { return "SelectConnectionForm_this_Text"; }
    }

    public static string SqlHistoryForm_btAppend_Text
    {
      get { return "SqlHistoryForm_btAppend_Text"; }
    }

    public static string SqlHistoryForm_btCancel_Text
    {
      get { return "SqlHistoryForm_btCancel_Text"; }
    }

    public static string SqlHistoryForm_btEdit_Text
    {
      get { return "SqlHistoryForm_btEdit_Text"; }
    }

    public static string SqlHistoryForm_btHelp_Text
    {
      get { return "SqlHistoryForm_btHelp_Text"; }
    }

    public static string SqlHistoryForm_miClear_Caption
    {
      get { return "SqlHistoryForm_miClear_Caption"; }
    }

    public static string SqlHistoryForm_miCopy_Caption
    {
      get { return "SqlHistoryForm_miCopy_Caption"; }
    }

    public static string SqlHistoryForm_miDelete_Caption
    {
      get { return "SqlHistoryForm_miDelete_Caption"; }
    }

    public static string SqlHistoryForm_miEdit_Caption
    {
      get { return "SqlHistoryForm_miEdit_Caption"; }
    }

    public static string SqlHistoryForm_this_Text
    {
      get { return "SqlHistoryForm_this_Text"; }
    }

    public static string SqlProfilerControl_btClearHistory_Hint
    {
      get { return "SqlProfilerControl_btClearHistory_Hint"; }
    }

    public static string SqlProfilerControl_btComparisonFiveResults_Caption
    {
      get { return "SqlProfilerControl_btComparisonFiveResults_Caption"; }
    }

    public static string SqlProfilerControl_btComparisonFourResults_Caption
    {
      get { return "SqlProfilerControl_btComparisonFourResults_Caption"; }
    }

    public static string SqlProfilerControl_btComparisonNo_Caption
    {
      get { return "SqlProfilerControl_btComparisonNo_Caption"; }
    }

    public static string SqlProfilerControl_btComparisonThreeResults_Caption
    {
      get { return "SqlProfilerControl_btComparisonThreeResults_Caption"; }
    }

    public static string SqlProfilerControl_btComparisonTwoResults_Caption
    {
      get { return "SqlProfilerControl_btComparisonTwoResults_Caption"; }
    }

    public static string SqlProfilerControl_btComparison_Hint
    {
      get { return "SqlProfilerControl_btComparison_Hint"; }
    }

    public static string SqlProfilerControl_btGetNewResults_Hint
    {
      get { return "SqlProfilerControl_btGetNewResults_Hint"; }
    }

    public static string SqlProfilerControl_btRemove_Hint
    {
      get { return "SqlProfilerControl_btRemove_Hint"; }
    }

    public static string SqlProfilerControl_lbShowSql_Text
    {
      get { return "SqlProfilerControl_lbShowSql_Text"; }
    }

    public static string SqlProfilerOptionsControl_chkPrintSqlQuery_Text
    {
      get { return "SqlProfilerOptionsControl_chkPrintSqlQuery_Text"; }
    }

    public static string SqlProfilerOptionsControl_chkShowHint_Text
    {
      get { return "SqlProfilerOptionsControl_chkShowHint_Text"; }
    }

    public static string SqlProfilerOptionsControl_lbMaxHistorySize_Text
    {
      get { return "SqlProfilerOptionsControl_lbMaxHistorySize_Text"; }
    }

    public static string SqlProfilerOptionsControl_lbProfilerDelta_Text
    {
      get { return "SqlProfilerOptionsControl_lbProfilerDelta_Text"; }
    }

    public static string SqlProfilerOptionsControl_lbSeconds_Text
    {
      get { return "SqlProfilerOptionsControl_lbSeconds_Text"; }
    }

    public static string SqlProfilerOptionsControl_lbSettings_Text
    {
      get { return "SqlProfilerOptionsControl_lbSettings_Text"; }
    }

    public static string SchemaExportConnectionPage_chkAppendTimestamp_Text
    {
      get { return "SchemaExportConnectionPage_chkAppendTimestamp_Text"; }
    }

    public static string SchemaExportConnectionPage_lbPath_Text
    {
      get { return "SchemaExportConnectionPage_lbPath_Text"; }
    }

    public static string SchemaExportConnectionPage_lbFileName_Text
    {
      get { return "SchemaExportConnectionPage_lbFileName_Text"; }
    }

    public static string SchemaExportConnectionPage_lbDays_Text
    {
      get { return "SchemaExportConnectionPage_lbDays_Text"; }
    }

    public static string SchemaExportConnectionPage_lbQuantityMore_Text
    {
      get { return "SchemaExportConnectionPage_lbQuantityMore_Text"; }
    }

    public static string SchemaExportConnectionPage_lbFilesOlder_Text
    {
      get { return "SchemaExportConnectionPage_lbFilesOlder_Text"; }
    }

    public static string SchemaExportConnectionPage_lbCompressionLevel_Text
    {
      get { return "SchemaExportConnectionPage_lbCompressionLevel_Text"; }
    }

    public static string SchemaExportConnectionPage_lbCompressionComment_Text
    {
      get { return "SchemaExportConnectionPage_lbCompressionComment_Text"; }
    }

    public static string SchemaExportConnectionPage_gbAutodelete_Text
    {
      get { return "SchemaExportConnectionPage_gbAutodelete_Text"; }
    }

    public static string SchemaExportConnectionPage_gbCompression_Text
    {
      get { return "SchemaExportConnectionPage_gbCompression_Text"; }
    }
  }
}
