namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the studio that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  internal static partial class SR
  {
    public static string AbortMessage
    {
      get { return "AbortMessage"; }
    }

    public static string AbortQuestion
    {
      get { return "AbortQuestion"; }
    }

    public static string ActionDesignGeneratedText
    {
      get { return "ActionDesignGeneratedText"; }
    }

    public static string AddExFile
    {
      get { return "AddExFile"; }
    }

    public static string AddNewFile
    {
      get { return "AddNewFile"; }
    }

    public static string AllUsersHaveBeenRemoved
    {
      get { return "AllUsersHaveBeenRemoved"; }
    }

    public static string AskCloseOnDelete
    {
      get { return "AskCloseOnDelete"; }
    }

    public static string AutoCompletionAction
    {
      get { return "AutoCompletionAction"; }
    }

    public static string BackupFinishPage_BackupFailMsg
    {
      get { return "BackupFinishPage_BackupFailMsg"; }
    }

    public static string BackupFinishPage_BackupSuccessMsg
    {
      get { return "BackupFinishPage_BackupSuccessMsg"; }
    }

    public static string BackupFinishPage_OpenFolder
    {
      get { return "BackupFinishPage_OpenFolder"; }
    }

    public static string BackupFinishPage_OpenScript
    {
      get { return "BackupFinishPage_OpenScript"; }
    }

    public static string BackupObjectsNotFoundLogHeader
    {
      get { return "BackupObjectsNotFoundLogHeader"; }
    }

    public static string BackupProgressPage_lbCurrentOperation
    {
      get { return "BackupProgressPage_lbCurrentOperation"; }
    }

    public static string BackupWarningObjectsCannotContaintData
    {
      get { return "BackupWarningObjectsCannotContaintData"; }
    }

    public static string BackupWizard_SaveAndProceed
    {
      get { return "BackupWizard_SaveAndProceed"; }
    }

    public static string Backuping
    {
      get { return "Backuping"; }
    }

    public static string BrowseOuput
    {
      get { return "BrowseOuput"; }
    }

    public static string CannotChangeConnectionForNonEmptyQB
    {
      get { return "CannotChangeConnectionForNonEmptyQB"; }
    }

    public static string CannotChangeConnectionWhileOperation
    {
      get { return "CannotChangeConnectionWhileOperation"; }
    }

    public static string CommandLineExecuteMoniker
    {
      get { return "CommandLineExecuteMoniker"; }
    }

    public static string CommandLineOptionEncoding
    {
      get { return "CommandLineOptionEncoding"; }
    }

    public static string CommentDefinition
    {
      get { return "CommentDefinition"; }
    }

    public static string CommentDefinitionPattern
    {
      get { return "CommentDefinitionPattern"; }
    }

    public static string CommentDropping
    {
      get { return "CommentDropping"; }
    }

    public static string CommentTableData
    {
      get { return "CommentTableData"; }
    }

    public static string CompareDocument_AskStopOperation
    {
      get { return "CompareDocument_AskStopOperation"; }
    }

    public static string CompressionLevelBestSpeed
    {
      get { return "CompressionLevelBestSpeed"; }
    }

    public static string CompressionLevelDefault
    {
      get { return "CompressionLevelDefault"; }
    }

    public static string CompressionLevelFast
    {
      get { return "CompressionLevelFast"; }
    }

    public static string CompressionLevelGood
    {
      get { return "CompressionLevelGood"; }
    }

    public static string CompressionLevelMaximum
    {
      get { return "CompressionLevelMaximum"; }
    }

    public static string CompressionLevelNone
    {
      get { return "CompressionLevelNone"; }
    }

    public static string ConfirmRemoveFileFromProject
    {
      get { return "ConfirmRemoveFileFromProject"; }
    }

    public static string ConfirmRemoveFolderFromProject
    {
      get { return "ConfirmRemoveFolderFromProject"; }
    }

    public static string ConfirmRemoveObjectItem
    {
      get { return "ConfirmRemoveObjectItem"; }
    }

    public static string ConnectionEditorForm_EmptyConnectionString
    {
      get { return "ConnectionEditorForm_EmptyConnectionString"; }
    }

    public static string Continue
    {
      get { return "Continue"; }
    }

    public static string CreateNewUser
    {
      get { return "CreateNewUser"; }
    }

    public static string DatabaseBackupResults
    {
      get { return "DatabaseBackupResults"; }
    }

    public static string DatabaseProviderObjectFactory_NotSupported
    {
      get { return "DatabaseProviderObjectFactory_NotSupported"; }
    }

    public static string DdlOptionsPage_CaptionForSchemaExport
    {
      get { return "DdlOptionsPage_CaptionForSchemaExport"; }
    }

    public static string DdlOptionsPage_DescriptionForSchemaExport
    {
      get { return "DdlOptionsPage_DescriptionForSchemaExport"; }
    }

    public static string DefaultPlanItemDescription
    {
      get { return "DefaultPlanItemDescription"; }
    }

    public static string DeleteBreakpointCmdText
    {
      get { return "DeleteBreakpointCmdText"; }
    }

    public static string DeleteBreakpointCmdToolTip
    {
      get { return "DeleteBreakpointCmdToolTip"; }
    }

    public static string Design
    {
      get { return "Design"; }
    }

    public static string DoneText
    {
      get { return "DoneText"; }
    }

    public static string EnterValidValue
    {
      get { return "EnterValidValue"; }
    }

    public static string ErrorGeneratingDDL
    {
      get { return "ErrorGeneratingDDL"; }
    }

    public static string ErrorNavigationFailedExists
    {
      get { return "ErrorNavigationFailedExists"; }
    }

    public static string ErrorOptionsPage_Caption
    {
      get { return "ErrorOptionsPage_Caption"; }
    }

    /// <summary>A format (line, column, the error's text): the key with its arguments, so that the error's own text is kept.</summary>
    public static string ErrorWithPosition
    {
      get { return "ErrorWithPosition ({0}, {1}): {2}"; }
    }

    public static string ExecuteDatabaseProgressText
    {
      get { return "ExecuteDatabaseProgressText"; }
    }

    public static string ExecuteSaveSuggestion
    {
      get { return "ExecuteSaveSuggestion"; }
    }

    public static string ExecuteScriptFilePage_Caption
    {
      get { return "ExecuteScriptFilePage_Caption"; }
    }

    public static string ExecuteScriptFilePage_Description
    {
      get { return "ExecuteScriptFilePage_Description"; }
    }

    public static string ExecuteScriptFinishPage_Failed
    {
      get { return "ExecuteScriptFinishPage_Failed"; }
    }

    public static string ExecuteScriptFinishPage_Succeeded
    {
      get { return "ExecuteScriptFinishPage_Succeeded"; }
    }

    public static string ExecuteScriptFinishPage_Successfully
    {
      get { return "ExecuteScriptFinishPage_Successfully"; }
    }

    public static string ExecuteScriptOnMultipleTargetsMenuText
    {
      get { return "ExecuteScriptOnMultipleTargetsMenuText"; }
    }

    public static string ExecuteScriptMenuText
    {
      get { return "ExecuteScriptMenuText"; }
    }

    public static string ExecuteScriptProgressPage_Caption
    {
      get { return "ExecuteScriptProgressPage_Caption"; }
    }

    public static string ExecuteScriptWizard_ActionText
    {
      get { return "ExecuteScriptWizard_ActionText"; }
    }

    public static string ExecuteScriptWizard_Caption
    {
      get { return "ExecuteScriptWizard_Caption"; }
    }

    public static string ExecutingScript
    {
      get { return "ExecutingScript"; }
    }

    public static string ExecutionPlanItem
    {
      get { return "ExecutionPlanItem"; }
    }

    public static string ExportObject
    {
      get { return "ExportObject"; }
    }

    public static string ExportedData
    {
      get { return "ExportedData"; }
    }

    public static string Exporting
    {
      get { return "Exporting"; }
    }

    public static string ExportingConsole
    {
      get { return "ExportingConsole"; }
    }

    public static string ExportingGenerateDdl
    {
      get { return "ExportingGenerateDdl"; }
    }

    public static string ExportingGetMetadata
    {
      get { return "ExportingGetMetadata"; }
    }

    public static string FileBlankProjectCmdText
    {
      get { return "FileBlankProjectCmdText"; }
    }

    public static string FileBlankProjectCmdTooltip
    {
      get { return "FileBlankProjectCmdTooltip"; }
    }

    public static string FileExecuteScriptCmdTooltip
    {
      get { return "FileExecuteScriptCmdTooltip"; }
    }

    public static string FileExecution
    {
      get { return "FileExecution"; }
    }

    public static string FileItemAlreadyExists
    {
      get { return "FileItemAlreadyExists"; }
    }

    public static string FileProjectNewCmdText
    {
      get { return "FileProjectNewCmdText"; }
    }

    public static string FileProjectNewCmdTooltip
    {
      get { return "FileProjectNewCmdTooltip"; }
    }

    public static string FindObjectForm_CannotFindObject
    {
      get { return "FindObjectForm_CannotFindObject"; }
    }

    public static string FindObjectForm_SearchStatusData
    {
      get { return "FindObjectForm_SearchStatusData"; }
    }

    public static string FindObjectForm_SearchStatusName
    {
      get { return "FindObjectForm_SearchStatusName"; }
    }

    public static string FindObjectForm_SearchStatusSource
    {
      get { return "FindObjectForm_SearchStatusSource"; }
    }

    public static string FinishPage_Caption
    {
      get { return "FinishPage_Caption"; }
    }

    public static string ForCluster
    {
      get { return "ForCluster"; }
    }

    public static string ForDatabase
    {
      get { return "ForDatabase"; }
    }

    public static string ForDbLink
    {
      get { return "ForDbLink"; }
    }

    public static string ForEvent
    {
      get { return "ForEvent"; }
    }

    public static string ForFunction
    {
      get { return "ForFunction"; }
    }

    public static string ForMaterializedView
    {
      get { return "ForMaterializedView"; }
    }

    public static string ForMaterializedViewLog
    {
      get { return "ForMaterializedViewLog"; }
    }

    public static string ForPackage
    {
      get { return "ForPackage"; }
    }

    public static string ForProcedure
    {
      get { return "ForProcedure"; }
    }

    public static string ForProfile
    {
      get { return "ForProfile"; }
    }

    public static string ForRole
    {
      get { return "ForRole"; }
    }

    public static string ForSequence
    {
      get { return "ForSequence"; }
    }

    public static string ForSynonym
    {
      get { return "ForSynonym"; }
    }

    public static string ForTable
    {
      get { return "ForTable"; }
    }

    public static string ForTrigger
    {
      get { return "ForTrigger"; }
    }

    public static string ForUser
    {
      get { return "ForUser"; }
    }

    public static string ForView
    {
      get { return "ForView"; }
    }

    public static string GroupNodeDescription
    {
      get { return "GroupNodeDescription"; }
    }

    public static string IWizard
    {
      get { return "IWizard"; }
    }

    public static string ImportObjectError
    {
      get { return "ImportObjectError"; }
    }

    public static string ImportObjectErrorLine
    {
      get { return "ImportObjectErrorLine"; }
    }

    public static string InternalServerError_Procedure
    {
      get { return "InternalServerError_Procedure"; }
    }

    public static string InvalidConnectionLink
    {
      get { return "InvalidConnectionLink"; }
    }

    public static string InvalidObjectLink
    {
      get { return "InvalidObjectLink"; }
    }

    public static string InvalidParameterValue
    {
      get { return "InvalidParameterValue"; }
    }

    public static string InvalidSqlFile
    {
      get { return "InvalidSqlFile"; }
    }

    public static string InvalidSqlFileFormat
    {
      get { return "InvalidSqlFileFormat"; }
    }

    public static string InvalidSqlFileWithMessage
    {
      get { return "InvalidSqlFileWithMessage"; }
    }

    public static string Log_AutoDeleteFile
    {
      get { return "Log_AutoDeleteFile"; }
    }

    public static string Log_ErrorCountFormat
    {
      get { return "Log_ErrorCountFormat"; }
    }

    public static string Log_WarningCountFormat
    {
      get { return "Log_WarningCountFormat"; }
    }

    public static string NewProjectWizardRequiresConnection
    {
      get { return "NewProjectWizardRequiresConnection"; }
    }

    public static string NewRefactorCmdText
    {
      get { return "NewRefactorCmdText"; }
    }

    public static string NewRoleCmdText
    {
      get { return "NewRoleCmdText"; }
    }

    public static string NewRoleCmdToolTip
    {
      get { return "NewRoleCmdToolTip"; }
    }

    public static string NewSqlEditorCmdToolTip
    {
      get { return "NewSqlEditorCmdToolTip"; }
    }

    public static string NewSqlEditorNewCmdText
    {
      get { return "NewSqlEditorNewCmdText"; }
    }

    public static string NoData
    {
      get { return "NoData"; }
    }

    public static string NoObjectError
    {
      get { return "NoObjectError"; }
    }

    public static string NoSupportedColumns
    {
      get { return "NoSupportedColumns"; }
    }

    public static string ObjectModification
    {
      get { return "ObjectModification"; }
    }

    public static string ObjectsModification
    {
      get { return "ObjectsModification"; }
    }

    public static string OpenFolderAfterExport
    {
      get { return "OpenFolderAfterExport"; }
    }

    public static string OpenFolderAfterImport
    {
      get { return "OpenFolderAfterImport"; }
    }

    public static string OpenSourceFile
    {
      get { return "OpenSourceFile"; }
    }

    public static string OperationsConflict
    {
      get { return "OperationsConflict"; }
    }

    public static string OutsideObjectModification
    {
      get { return "OutsideObjectModification"; }
    }

    public static string ParameterCannotEmpty
    {
      get { return "ParameterCannotEmpty"; }
    }

    public static string ParameterExists
    {
      get { return "ParameterExists"; }
    }

    public static string PortIsUsedByAnotherApplication
    {
      get { return "PortIsUsedByAnotherApplication"; }
    }

    public static string ProcessAbortedByTimeout
    {
      get { return "ProcessAbortedByTimeout"; }
    }

    public static string ProfilerSqlQuery
    {
      get { return "ProfilerSqlQuery"; }
    }

    public static string ProfilingGetNewResultsNowText
    {
      get { return "ProfilingGetNewResultsNowText"; }
    }

    public static string ProfilingOrText
    {
      get { return "ProfilingOrText"; }
    }

    public static string ProfilingSeveralStatements
    {
      get { return "ProfilingSeveralStatements"; }
    }

    public static string ProfilingTurnOnExecuteNow
    {
      get { return "ProfilingTurnOnExecuteNow"; }
    }

    public static string ProgressPage_Description
    {
      get { return "ProgressPage_Description"; }
    }

    public static string ProjectBuildCmdText
    {
      get { return "ProjectBuildCmdText"; }
    }

    public static string ProjectBuildCmdTooltip
    {
      get { return "ProjectBuildCmdTooltip"; }
    }

    public static string ProjectDeployCmdText
    {
      get { return "ProjectDeployCmdText"; }
    }

    public static string ProjectDeployCmdTooltip
    {
      get { return "ProjectDeployCmdTooltip"; }
    }

    public static string ProjectNameTooLong
    {
      get { return "ProjectNameTooLong"; }
    }

    public static string ProjectProgressStatusText
    {
      get { return "ProjectProgressStatusText"; }
    }

    public static string ProjectWizard_Caption
    {
      get { return "ProjectWizard_Caption"; }
    }

    public static string ProjectWizard_Create
    {
      get { return "ProjectWizard_Create"; }
    }

    public static string ProjectWizard_ImportPage_Caption
    {
      get { return "ProjectWizard_ImportPage_Caption"; }
    }

    public static string ProjectWizard_ImportPage_Description
    {
      get { return "ProjectWizard_ImportPage_Description"; }
    }

    public static string ProjectWizard_NamePage_Caption
    {
      get { return "ProjectWizard_NamePage_Caption"; }
    }

    public static string ProjectWizard_NamePage_Description
    {
      get { return "ProjectWizard_NamePage_Description"; }
    }

    public static string ProjectWizard_ObjectPage_Caption
    {
      get { return "ProjectWizard_ObjectPage_Caption"; }
    }

    public static string ProjectWizard_ObjectPage_Description
    {
      get { return "ProjectWizard_ObjectPage_Description"; }
    }

    public static string ProjectWizard_OptionsPage_Caption
    {
      get { return "ProjectWizard_OptionsPage_Caption"; }
    }

    public static string ProjectWizard_OptionsPage_Description
    {
      get { return "ProjectWizard_OptionsPage_Description"; }
    }

    public static string ProjectWizard_ProgressPage_Caption
    {
      get { return "ProjectWizard_ProgressPage_Caption"; }
    }

    public static string ProjectWizard_ProgressPage_Description
    {
      get { return "ProjectWizard_ProgressPage_Description"; }
    }

    public static string RefactorDbObjectCmdText
    {
      get { return "RefactorDbObjectCmdText"; }
    }

    public static string RefactorDbObjectCmdToolTip
    {
      get { return "RefactorDbObjectCmdToolTip"; }
    }

    public static string ReportMessage
    {
      get { return "ReportMessage"; }
    }

    public static string RestoreCheck_Caption
    {
      get { return "RestoreCheck_Caption"; }
    }

    public static string RestoreFinishPage_CheckOpenFolder
    {
      get { return "RestoreFinishPage_CheckOpenFolder"; }
    }

    public static string RestoreFinishPage_CheckOpenScript
    {
      get { return "RestoreFinishPage_CheckOpenScript"; }
    }

    public static string RestoreFinishPage_RestoreFailMsg
    {
      get { return "RestoreFinishPage_RestoreFailMsg"; }
    }

    public static string RestoreFinishPage_RestoreFailSeeOutputMsg
    {
      get { return "RestoreFinishPage_RestoreFailSeeOutputMsg"; }
    }

    public static string RestoreFinishPage_RestoreSuccessMsg
    {
      get { return "RestoreFinishPage_RestoreSuccessMsg"; }
    }

    public static string RestoreWizard_StartText
    {
      get { return "RestoreWizard_StartText"; }
    }

    public static string RestoringFile
    {
      get { return "RestoringFile"; }
    }

    public static string SchemaExportWizardCaption
    {
      get { return "SchemaExportWizardCaption"; }
    }

    public static string SchemaImportBegin
    {
      get { return "SchemaImportBegin"; }
    }

    public static string SchemaImportOutput
    {
      get { return "SchemaImportOutput"; }
    }

    public static string SchemaImportProgressMessage
    {
      get { return "SchemaImportProgressMessage"; }
    }

    public static string SchemaImportWizardCaption
    {
      get { return "SchemaImportWizardCaption"; }
    }

    public static string SelectedFileInvalidFormat
    {
      get { return "SelectedFileInvalidFormat"; }
    }

    public static string ShemaExportWizardDdlExportingSchema
    {
      get { return "ShemaExportWizardDdlExportingSchema"; }
    }

    public static string SomeUsersHaveBeenRemoved
    {
      get { return "SomeUsersHaveBeenRemoved"; }
    }

    public static string SqlDocumentDataViewToolTip
    {
      get { return "SqlDocumentDataViewToolTip"; }
    }

    public static string SqlDocumentPivotViewToolTip
    {
      get { return "SqlDocumentPivotViewToolTip"; }
    }

    public static string SqlDocumentProfilerViewToolTip
    {
      get { return "SqlDocumentProfilerViewToolTip"; }
    }

    public static string SqlDocumentQueryBuilderViewToolTip
    {
      get { return "SqlDocumentQueryBuilderViewToolTip"; }
    }

    public static string SqlDocumentSqlViewToolTip
    {
      get { return "SqlDocumentSqlViewToolTip"; }
    }

    public static string SqlDocument_CloseExecuting
    {
      get { return "SqlDocument_CloseExecuting"; }
    }

    public static string SqlDocument_Done
    {
      get { return "SqlDocument_Done"; }
    }

    public static string SqlDocument_Executing
    {
      get { return "SqlDocument_Executing"; }
    }

    public static string SqlDocument_ExecutionStarted
    {
      get { return "SqlDocument_ExecutionStarted"; }
    }

    public static string SqlDocument_ExecutionStopped
    {
      get { return "SqlDocument_ExecutionStopped"; }
    }

    public static string SqlDocument_ScriptSucceeded
    {
      get { return "SqlDocument_ScriptSucceeded"; }
    }

    public static string SqlExecutor_CanContinue
    {
      get { return "SqlExecutor_CanContinue"; }
    }

    public static string SqlExecutor_SFExecuteSucceeded
    {
      get { return "SqlExecutor_SFExecuteSucceeded"; }
    }

    public static string SqlExecutor_SPExecuteFailed
    {
      get { return "SqlExecutor_SPExecuteFailed"; }
    }

    public static string SqlExecutor_SPExecuteSucceeded
    {
      get { return "SqlExecutor_SPExecuteSucceeded"; }
    }

    public static string SqlHistoryForm_colExecutionTimes_Caption
    {
      get { return "SqlHistoryForm_colExecutionTimes_Caption"; }
    }

    public static string SqlHistoryForm_colExecutionTimes_ToolTip
    {
      get { return "SqlHistoryForm_colExecutionTimes_ToolTip"; }
    }

    public static string SqlHistoryForm_colStatus_Caption
    {
      get { return "SqlHistoryForm_colStatus_Caption"; }
    }

    public static string SqlHistoryForm_colStatus_ToolTip
    {
      get { return "SqlHistoryForm_colStatus_ToolTip"; }
    }

    public static string SqlHistoryForm_colText_Caption
    {
      get { return "SqlHistoryForm_colText_Caption"; }
    }

    public static string SqlHistoryForm_colText_ToolTip
    {
      get { return "SqlHistoryForm_colText_ToolTip"; }
    }

    public static string SqlHistoryForm_colTimestamp_Caption
    {
      get { return "SqlHistoryForm_colTimestamp_Caption"; }
    }

    public static string SqlHistoryForm_colTimestamp_ToolTip
    {
      get { return "SqlHistoryForm_colTimestamp_ToolTip"; }
    }

    public static string StatementInfo_AffectSucceeded
    {
      get { return "StatementInfo_AffectSucceeded"; }
    }

    public static string StatementInfo_DatabaseCreated
    {
      get { return "StatementInfo_DatabaseCreated"; }
    }

    public static string StatementInfo_DatabaseDropped
    {
      get { return "StatementInfo_DatabaseDropped"; }
    }

    public static string StatementInfo_DeleteSucceeded
    {
      get { return "StatementInfo_DeleteSucceeded"; }
    }

    public static string StatementInfo_DmlSucceded
    {
      get { return "StatementInfo_DmlSucceded"; }
    }

    public static string StatementInfo_ExecuteFailed
    {
      get { return "StatementInfo_ExecuteFailed"; }
    }

    public static string StatementInfo_ExecuteTime
    {
      get { return "StatementInfo_ExecuteTime"; }
    }

    public static string StatementInfo_FunctionAltered
    {
      get { return "StatementInfo_FunctionAltered"; }
    }

    public static string StatementInfo_FunctionCreated
    {
      get { return "StatementInfo_FunctionCreated"; }
    }

    public static string StatementInfo_FunctionDropped
    {
      get { return "StatementInfo_FunctionDropped"; }
    }

    public static string StatementInfo_GrantSucceeded
    {
      get { return "StatementInfo_GrantSucceeded"; }
    }

    public static string StatementInfo_IndexCreated
    {
      get { return "StatementInfo_IndexCreated"; }
    }

    public static string StatementInfo_InsertSucceeded
    {
      get { return "StatementInfo_InsertSucceeded"; }
    }

    public static string StatementInfo_ObjectAltered
    {
      get { return "StatementInfo_ObjectAltered"; }
    }

    public static string StatementInfo_ObjectCreated
    {
      get { return "StatementInfo_ObjectCreated"; }
    }

    public static string StatementInfo_PackageBodyCreated
    {
      get { return "StatementInfo_PackageBodyCreated"; }
    }

    public static string StatementInfo_PackageBodyDropped
    {
      get { return "StatementInfo_PackageBodyDropped"; }
    }

    public static string StatementInfo_PackageCreated
    {
      get { return "StatementInfo_PackageCreated"; }
    }

    public static string StatementInfo_PackageDropped
    {
      get { return "StatementInfo_PackageDropped"; }
    }

    public static string StatementInfo_ProcedureAltered
    {
      get { return "StatementInfo_ProcedureAltered"; }
    }

    public static string StatementInfo_ProcedureCreated
    {
      get { return "StatementInfo_ProcedureCreated"; }
    }

    public static string StatementInfo_ProcedureDropped
    {
      get { return "StatementInfo_ProcedureDropped"; }
    }

    public static string StatementInfo_QueryOpened
    {
      get { return "StatementInfo_QueryOpened"; }
    }

    public static string StatementInfo_QueryTime
    {
      get { return "StatementInfo_QueryTime"; }
    }

    public static string StatementInfo_RecordsSelected
    {
      get { return "StatementInfo_RecordsSelected"; }
    }

    public static string StatementInfo_RevokeSucceeded
    {
      get { return "StatementInfo_RevokeSucceeded"; }
    }

    public static string StatementInfo_Row
    {
      get { return "StatementInfo_Row"; }
    }

    public static string StatementInfo_Rows
    {
      get { return "StatementInfo_Rows"; }
    }

    public static string StatementInfo_StatementSucceded
    {
      get { return "StatementInfo_StatementSucceded"; }
    }

    public static string StatementInfo_TableAltered
    {
      get { return "StatementInfo_TableAltered"; }
    }

    public static string StatementInfo_TableCreated
    {
      get { return "StatementInfo_TableCreated"; }
    }

    public static string StatementInfo_TableDropped
    {
      get { return "StatementInfo_TableDropped"; }
    }

    public static string StatementInfo_TriggerCreated
    {
      get { return "StatementInfo_TriggerCreated"; }
    }

    public static string StatementInfo_TriggerDropped
    {
      get { return "StatementInfo_TriggerDropped"; }
    }

    public static string StatementInfo_TypeBodyCreated
    {
      get { return "StatementInfo_TypeBodyCreated"; }
    }

    public static string StatementInfo_TypeBodyDropped
    {
      get { return "StatementInfo_TypeBodyDropped"; }
    }

    public static string StatementInfo_TypeCreated
    {
      get { return "StatementInfo_TypeCreated"; }
    }

    public static string StatementInfo_TypeDropped
    {
      get { return "StatementInfo_TypeDropped"; }
    }

    public static string StatementInfo_UnknownTime
    {
      get { return "StatementInfo_UnknownTime"; }
    }

    public static string StatementInfo_UpdateSucceeded
    {
      get { return "StatementInfo_UpdateSucceeded"; }
    }

    public static string StatementInfo_UserBreak
    {
      get { return "StatementInfo_UserBreak"; }
    }

    public static string StatementInfo_ViewAltered
    {
      get { return "StatementInfo_ViewAltered"; }
    }

    public static string StatementInfo_ViewCreated
    {
      get { return "StatementInfo_ViewCreated"; }
    }

    public static string StatementInfo_ViewDropped
    {
      get { return "StatementInfo_ViewDropped"; }
    }

    public static string Stop
    {
      get { return "Stop"; }
    }

    public static string TasksMenuText
    {
      get { return "TasksMenuText"; }
    }

    public static string ToolsCmdText
    {
      get { return "ToolsCmdText"; }
    }

    public static string TypeProjectFileName
    {
      get { return "TypeProjectFileName"; }
    }

    public static string UnableToReadSqlFile
    {
      get { return "UnableToReadSqlFile"; }
    }

    public static string UserAbort
    {
      get { return "UserAbort"; }
    }

    public static string UserModification
    {
      get { return "UserModification"; }
    }

    public static string ViewOutputParameters
    {
      get { return "ViewOutputParameters"; }
    }

    public static string AskAbortExecution
    {
      get { return "AskAbortExecution"; }
    }

    public static string CloseButtonText
    {
      get { return "CloseButtonText"; }
    }

    public static string AlreadyExists
    {
      get { return "AlreadyExists"; }
    }

    public static string CreateScriptsFolderOrSnapshotCmdText
    {
      get { return "CreateScriptsFolderOrSnapshotCmdText"; }
    }

    public static string CreateScriptsFolderOrSnapshotCmdToolTip
    {
      get { return "CreateScriptsFolderOrSnapshotCmdToolTip"; }
    }

    public static string CreateSnapshotCmdText
    {
      get { return "CreateSnapshotCmdText"; }
    }

    public static string DataConnectionEditor_ConnectionNull
    {
      get { return "DataConnectionEditor_ConnectionNull"; }
    }

    public static string NewSchemaSnapshotCmdText
    {
      get { return "NewSchemaSnapshotCmdText"; }
    }

    public static string NewSchemaSnapshotCmdToolTip
    {
      get { return "NewSchemaSnapshotCmdToolTip"; }
    }

    public static string OkText
    {
      get { return "OkText"; }
    }

    public static string SourceTargetControl_ChangeDestinationsHint
    {
      get { return "SourceTargetControl_ChangeDestinationsHint"; }
    }

    public static string SourceTargetControl_CopySourceToTargetHint
    {
      get { return "SourceTargetControl_CopySourceToTargetHint"; }
    }

    public static string SourceTargetControl_CopyTargetToSourceHint
    {
      get { return "SourceTargetControl_CopyTargetToSourceHint"; }
    }

    public static string SqlExecutor_SFCannotExecute
    {
      get { return "SqlExecutor_SFCannotExecute"; }
    }
  }
}
