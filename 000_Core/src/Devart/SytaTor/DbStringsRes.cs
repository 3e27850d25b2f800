namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the studio that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static partial class DbStringsRes
  {
    public static string AbortWizard
    {
      get { return "AbortWizard"; }
    }

    /// <summary>The name a function's return value takes among its parameters.</summary>
    public static string ReturnParamName
    {
      get { return "ReturnParamName"; }
    }

    public static string Bytes
    {
      get { return "Bytes"; }
    }

    public static string ConnectableToolWindowControl_cbConnectionList_Caption
    {
      get { return "ConnectableToolWindowControl_cbConnectionList_Caption"; }
    }

    public static string ConnectableToolWindowControl_cbConnectionList_Hint
    {
      get { return "ConnectableToolWindowControl_cbConnectionList_Hint"; }
    }

    public static string ConnectionNewItem
    {
      get { return "ConnectionNewItem"; }
    }

    public static string DataConnectionSupport_CommitOnClose
    {
      get { return "DataConnectionSupport_CommitOnClose"; }
    }

    public static string DbObjectDocument_SavingObjectDone
    {
      get { return "DbObjectDocument_SavingObjectDone"; }
    }

    public static string DbObject_CompileDependantsCmdText
    {
      get { return "DbObject_CompileDependantsCmdText"; }
    }

    public static string DbObject_CompileDependantsCmdToolTip
    {
      get { return "DbObject_CompileDependantsCmdToolTip"; }
    }

    public static string DbObject_CompileDependantsDebugCmdText
    {
      get { return "DbObject_CompileDependantsDebugCmdText"; }
    }

    public static string DbObject_CompileDependantsDebugCmdToolTip
    {
      get { return "DbObject_CompileDependantsDebugCmdToolTip"; }
    }

    public static string DbObject_CompileReferencesCmdText
    {
      get { return "DbObject_CompileReferencesCmdText"; }
    }

    public static string DbObject_CompileReferencesCmdToolTip
    {
      get { return "DbObject_CompileReferencesCmdToolTip"; }
    }

    public static string DbObject_CompileReferencesDebugCmdText
    {
      get { return "DbObject_CompileReferencesDebugCmdText"; }
    }

    public static string DbObject_CompileReferencesDebugCmdToolTip
    {
      get { return "DbObject_CompileReferencesDebugCmdToolTip"; }
    }

    public static string DbObject_Edit
    {
      get { return "DbObject_Edit"; }
    }

    public static string DbProcedure_Edit
    {
      get { return "DbProcedure_Edit"; }
    }

    public static string DbSequence_Edit
    {
      get { return "DbSequence_Edit"; }
    }

    public static string DbSynonym_Edit
    {
      get { return "DbSynonym_Edit"; }
    }

    public static string DbTable_ChartDesigner
    {
      get { return "DbTable_ChartDesigner"; }
    }

    public static string DbTable_DataReportCmdText
    {
      get { return "DbTable_DataReportCmdText"; }
    }

    public static string DbTable_Edit
    {
      get { return "DbTable_Edit"; }
    }

    public static string DbTable_NewPivotTable
    {
      get { return "DbTable_NewPivotTable"; }
    }

    public static string DbTable_NewQuery
    {
      get { return "DbTable_NewQuery"; }
    }

    public static string DbTable_OpenDataInEditor
    {
      get { return "DbTable_OpenDataInEditor"; }
    }

    public static string DbTable_RetrieveData
    {
      get { return "DbTable_RetrieveData"; }
    }

    public static string DbTable_SelectTopRows
    {
      get { return "DbTable_SelectTopRows"; }
    }

    public static string DbTable_Truncate
    {
      get { return "DbTable_Truncate"; }
    }

    public static string DbTrigger_Edit
    {
      get { return "DbTrigger_Edit"; }
    }

    public static string DbType_Edit
    {
      get { return "DbType_Edit"; }
    }

    public static string DbView_Edit
    {
      get { return "DbView_Edit"; }
    }

    public static string DdlOptionsCategory_Data
    {
      get { return "DdlOptionsCategory_Data"; }
    }

    public static string DdlOptionsCategory_General
    {
      get { return "DdlOptionsCategory_General"; }
    }

    public static string DdlOptionsCategory_Global
    {
      get { return "DdlOptionsCategory_Global"; }
    }

    public static string DdlOptionsCategory_Partitions
    {
      get { return "DdlOptionsCategory_Partitions"; }
    }

    public static string DdlOptionsCategory_Tables
    {
      get { return "DdlOptionsCategory_Tables"; }
    }

    public static string DdlOptionsCategory_Users
    {
      get { return "DdlOptionsCategory_Users"; }
    }

    public static string Duplicate
    {
      get { return "Duplicate"; }
    }

    public static string FinishPage_Description
    {
      get { return "FinishPage_Description"; }
    }

    public static string FinishPage_MessageErrorsOccured
    {
      get { return "FinishPage_MessageErrorsOccured"; }
    }

    public static string FinishPage_MessageWarningsOccured
    {
      get { return "FinishPage_MessageWarningsOccured"; }
    }

    public static string GenerateScriptAsAlterCmdText
    {
      get { return "GenerateScriptAsAlterCmdText"; }
    }

    public static string GenerateScriptAsCmdText
    {
      get { return "GenerateScriptAsCmdText"; }
    }

    public static string GenerateScriptAsCompileCmdText
    {
      get { return "GenerateScriptAsCompileCmdText"; }
    }

    public static string GenerateScriptAsCreateCmdText
    {
      get { return "GenerateScriptAsCreateCmdText"; }
    }

    public static string GenerateScriptAsCreateOrAlterCmdText
    {
      get { return "GenerateScriptAsCreateOrAlterCmdText"; }
    }

    public static string GenerateScriptAsCrudCmdText
    {
      get { return "GenerateScriptAsCrudCmdText"; }
    }

    public static string GenerateScriptAsDeleteCmdText
    {
      get { return "GenerateScriptAsDeleteCmdText"; }
    }

    public static string GenerateScriptAsDropAndCreateCmdText
    {
      get { return "GenerateScriptAsDropAndCreateCmdText"; }
    }

    public static string GenerateScriptAsDropCmdText
    {
      get { return "GenerateScriptAsDropCmdText"; }
    }

    public static string GenerateScriptAsExecuteCmdText
    {
      get { return "GenerateScriptAsExecuteCmdText"; }
    }

    public static string GenerateScriptAsInsertCmdText
    {
      get { return "GenerateScriptAsInsertCmdText"; }
    }

    public static string GenerateScriptAsInsertUpdateStoredProcedureCmdText
    {
      get { return "GenerateScriptAsInsertUpdateStoredProcedureCmdText"; }
    }

    public static string GenerateScriptAsRegisterCmdText
    {
      get { return "GenerateScriptAsRegisterCmdText"; }
    }

    public static string GenerateScriptAsSelectCmdText
    {
      get { return "GenerateScriptAsSelectCmdText"; }
    }

    public static string GenerateScriptAsUpdateCmdText
    {
      get { return "GenerateScriptAsUpdateCmdText"; }
    }

    public static string Log_ConnectionString
    {
      get { return "Log_ConnectionString"; }
    }

    public static string LongObject
    {
      get { return "LongObject"; }
    }

    public static string ManageConnectionsItem
    {
      get { return "ManageConnectionsItem"; }
    }

    public static string Modify
    {
      get { return "Modify"; }
    }

    public static string NewSequence
    {
      get { return "NewSequence"; }
    }

    public static string NewTrigger
    {
      get { return "NewTrigger"; }
    }

    public static string NewUser
    {
      get { return "NewUser"; }
    }

    public static string NoObjectsToExport
    {
      get { return "NoObjectsToExport"; }
    }

    public static string Object
    {
      get { return "Object"; }
    }

    public static string OpeningConnection
    {
      get { return "OpeningConnection"; }
    }

    public static string ProcedureExecute
    {
      get { return "ProcedureExecute"; }
    }

    public static string ProcedureExecuting
    {
      get { return "ProcedureExecuting"; }
    }

    public static string RefreshDatabasesItem
    {
      get { return "RefreshDatabasesItem"; }
    }

    public static string SchemaImportFileFilter
    {
      get { return "SchemaImportFileFilter"; }
    }

    public static string SecurityManager
    {
      get { return "SecurityManager"; }
    }

    public static string SendToCmdText
    {
      get { return "SendToCmdText"; }
    }

    public static string SendToDatabaseDiagramCmdText
    {
      get { return "SendToDatabaseDiagramCmdText"; }
    }

    public static string ServerVersion
    {
      get { return "ServerVersion"; }
    }

    /// <summary>A file dialog's filter: the key with its pattern (as GlossaryRes' filters and the SQL document factory's filter entry in the registry), since a dialog refuses one without it.</summary>
    public static string SqlFileFilter
    {
      get { return "SqlFileFilter|*.sql"; }
    }

    public static string WaitConnectionOpen
    {
      get { return "WaitConnectionOpen"; }
    }

    public static string BatchFileFilter
    {
      get { return "BatchFileFilter|*.bat"; }
    }

    public static string XmlFileFilter
    {
      get { return "XmlFileFilter|*.xml"; }
    }

    public static string DisableAllTriggers
    {
      get { return "DisableAllTriggers"; }
    }

    public static string DisableNoEllipsis
    {
      get { return "DisableNoEllipsis"; }
    }

    public static string EnableAllTriggers
    {
      get { return "EnableAllTriggers"; }
    }

    public static string EnableNoEllipsis
    {
      get { return "EnableNoEllipsis"; }
    }

    public static string NewObjectMenu
    {
      get { return "NewObjectMenu"; }
    }

    public static string NewProcedure
    {
      get { return "NewProcedure"; }
    }

    public static string NewSynonym
    {
      get { return "NewSynonym"; }
    }

    public static string NewTable
    {
      get { return "NewTable"; }
    }

    public static string NewView
    {
      get { return "NewView"; }
    }
  }
}
