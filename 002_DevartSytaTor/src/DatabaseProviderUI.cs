/*
 * Registers the database object commands in the command group the caller passes, through
 * ServiceManager.Commands. All but four go under the "Database" category; the four compile
 * commands go under "Document". Whether some commands are registered is decided when the method
 * runs: the object editing and creation commands and GenerateScriptAsExecute need an IFeature
 * named "ObjectEditors" in the container, and SendToMasterDetail needs the master-detail module to
 * be registered.
 */
namespace Devart.SytaTor
{
  using Devart.Shell;

  internal static class DatabaseProviderUI
  {
    /// <summary>
    /// Every registration uses the same commandGroup argument. The feature and module checks read
    /// container state at the moment of the call, so if this runs before the "ObjectEditors"
    /// feature or the master-detail module is registered, their commands are left out of the group.
    /// </summary>
    public static void SetupUI(string commandGroup)
    {
      var commandService = ServiceManager.Commands;
      commandService.AddCommand("ToolsMenu", commandGroup, "Database", SR.ToolsCmdText, SR.ToolsCmdText, -1);
      commandService.AddCommand("TableTruncate", commandGroup, "Database", DbStringsRes.DbTable_Truncate, DbStringsRes.DbTable_Truncate, -1);

      // Duplicate, trigger, object edit and new user commands are registered only when the
      // "ObjectEditors" feature is present; without it none of these command names exists in this
      // group.
      if (ServiceManager.Container.IsRegistered<IFeature>("ObjectEditors"))
      {
        // Behaviour flags are combined with a bitwise OR, so this command carries both
        // UseIconForToolbar and DefaultUcov.
        commandService.AddCommand("DuplicateObject", commandGroup, "Database", DbStringsRes.Duplicate, DbStringsRes.Duplicate, -1, CommandBehaviour.UseIconForToolbar | CommandBehaviour.DefaultUcov);

        commandService.AddCommand("NewTrigger", commandGroup, "Database", DbStringsRes.NewTrigger, DbStringsRes.NewTrigger, 1029, CommandBehaviour.UseIconForToolbar);
        // Uses the same text, tooltip and numeric argument as NewTrigger; it differs only in its
        // name and the extra DefaultUcov flag.
        commandService.AddCommand("NewTriggerDialogMode", commandGroup, "Database", DbStringsRes.NewTrigger, DbStringsRes.NewTrigger, 1029, CommandBehaviour.UseIconForToolbar | CommandBehaviour.DefaultUcov);

        commandService.AddCommand("EditTable", commandGroup, "Database", DbStringsRes.DbTable_Edit, DbStringsRes.DbTable_Edit, -1);
        commandService.AddCommand("EditView", commandGroup, "Database", DbStringsRes.DbView_Edit, DbStringsRes.DbView_Edit, -1);
        commandService.AddCommand("EditProcedure", commandGroup, "Database", DbStringsRes.DbProcedure_Edit, DbStringsRes.DbProcedure_Edit, -1, CommandBehaviour.UseIconForToolbar);
        commandService.AddCommand("EditTrigger", commandGroup, "Database", DbStringsRes.DbTrigger_Edit, DbStringsRes.DbTrigger_Edit, -1);
        commandService.AddCommand("SubObjectEdit", commandGroup, "Database", DbStringsRes.DbObject_Edit, DbStringsRes.DbObject_Edit, -1, CommandBehaviour.UseIconForToolbar);
        commandService.AddCommand("EditSynonym", commandGroup, "Database", DbStringsRes.DbSynonym_Edit, DbStringsRes.DbSynonym_Edit, -1);
        commandService.AddCommand("EditSequence", commandGroup, "Database", DbStringsRes.DbSequence_Edit, DbStringsRes.DbSequence_Edit, -1);
        commandService.AddCommand("EditType", commandGroup, "Database", DbStringsRes.DbType_Edit, DbStringsRes.DbType_Edit, -1);

        commandService.AddCommand("NewUser", commandGroup, "Database", DbStringsRes.NewUser, DbStringsRes.NewUser, 1409, CommandBehaviour.DefaultUcov);
      }

      // From here on, commands are registered whatever the feature state, except the guarded
      // GenerateScriptAsExecute and SendToMasterDetail.
      commandService.AddCommand("TableRetrieveData", commandGroup, "Database", DbStringsRes.DbTable_RetrieveData, DbStringsRes.DbTable_RetrieveData, -1);
      commandService.AddCommand("ProcedureExecute", commandGroup, "Database", DbStringsRes.ProcedureExecute, DbStringsRes.ProcedureExecute, 1103);

      // The script generation commands pass string.Empty as the tooltip, where most commands above
      // repeat their text.
      commandService.AddCommand("GenerateScriptAs", commandGroup, "Database", DbStringsRes.GenerateScriptAsCmdText, string.Empty, -1);
      commandService.AddCommand("GenerateScriptAsSelect", commandGroup, "Database", DbStringsRes.GenerateScriptAsSelectCmdText, string.Empty, -1);
      commandService.AddCommand("GenerateScriptAsInsert", commandGroup, "Database", DbStringsRes.GenerateScriptAsInsertCmdText, string.Empty, -1);
      commandService.AddCommand("GenerateScriptAsUpdate", commandGroup, "Database", DbStringsRes.GenerateScriptAsUpdateCmdText, string.Empty, -1, CommandBehaviour.UseIconForToolbar);
      commandService.AddCommand("GenerateScriptAsDelete", commandGroup, "Database", DbStringsRes.GenerateScriptAsDeleteCmdText, string.Empty, -1);

      commandService.AddCommand("GenerateScriptAsInsertUpdateStoredProcedure", commandGroup, "Database", DbStringsRes.GenerateScriptAsInsertUpdateStoredProcedureCmdText, string.Empty, -1);

      commandService.AddCommand("GenerateScriptAsCreate", commandGroup, "Database", DbStringsRes.GenerateScriptAsCreateCmdText, string.Empty, -1, CommandBehaviour.UseIconForToolbar);
      commandService.AddCommand("GenerateScriptAsAlter", commandGroup, "Database", DbStringsRes.GenerateScriptAsAlterCmdText, string.Empty, -1, CommandBehaviour.UseIconForToolbar);
      commandService.AddCommand("GenerateScriptAsDropAndCreate", commandGroup, "Database", DbStringsRes.GenerateScriptAsDropAndCreateCmdText, string.Empty, -1);
      commandService.AddCommand("GenerateScriptAsDrop", commandGroup, "Database", DbStringsRes.GenerateScriptAsDropCmdText, string.Empty, -1, CommandBehaviour.UseIconForToolbar);

      // The feature check is repeated instead of moving this command into the first block, so
      // GenerateScriptAsExecute is still added after the other GenerateScriptAs commands in
      // registration order.
      if (ServiceManager.Container.IsRegistered<IFeature>("ObjectEditors"))
      {
        commandService.AddCommand("GenerateScriptAsExecute", commandGroup, "Database", DbStringsRes.GenerateScriptAsExecuteCmdText, string.Empty, -1);
      }

      // NewSql takes its text and tooltip from SR rather than DbStringsRes, and its tooltip
      // differs from its text.
      commandService.AddCommand("NewSql", commandGroup, "Database", SR.NewSqlEditorNewCmdText, SR.NewSqlEditorCmdToolTip, 800);
      commandService.AddCommand("SendToMenu", commandGroup, "Database", DbStringsRes.SendToCmdText, string.Empty, -1);

      commandService.AddCommand("NewQuery", commandGroup, "Database", DbStringsRes.DbTable_NewQuery, string.Empty, 1900, CommandBehaviour.DefaultUcov);
      commandService.AddCommand("NewReport", commandGroup, "Database", DbStringsRes.DbTable_DataReportCmdText, string.Empty, 3131);
      commandService.AddCommand("NewPivotGrid", commandGroup, "Database", DbStringsRes.DbTable_NewPivotTable, string.Empty, 3708, CommandBehaviour.DefaultUcov);
      commandService.AddCommand("SendToDatabaseDiagram", commandGroup, "Database", DbStringsRes.SendToDatabaseDiagramCmdText, string.Empty, 3525, CommandBehaviour.DefaultUcov);

      // SendToMasterDetail is added only when the module identified by
      // CommonModules.MasterDetailsGuid is registered; its strings come from MasterDetailSR.
      if (ServiceManager.Modules.IsModuleRegistered(CommonModules.MasterDetailsGuid))
      {
         commandService.AddCommand("SendToMasterDetail", commandGroup, "Database", MasterDetailSR.NewMasterDetailCmdText, MasterDetailSR.NewMasterDetailCmdTooltip, 812);
      }

      // The four compile commands are registered under the "Document" category with
      // CommandBehaviour.Check; each plain command has a matching Debug variant with its own text
      // and tooltip.
      commandService.AddCommand("CompileDependants", commandGroup, "Document", DbStringsRes.DbObject_CompileDependantsCmdText, DbStringsRes.DbObject_CompileDependantsCmdToolTip, -1, CommandBehaviour.Check);
      commandService.AddCommand("CompileDependantsDebug", commandGroup, "Document", DbStringsRes.DbObject_CompileDependantsDebugCmdText, DbStringsRes.DbObject_CompileDependantsDebugCmdToolTip, -1, CommandBehaviour.Check);
      commandService.AddCommand("CompileReferences", commandGroup, "Document", DbStringsRes.DbObject_CompileReferencesCmdText, DbStringsRes.DbObject_CompileReferencesCmdToolTip, -1, CommandBehaviour.Check);
      commandService.AddCommand("CompileReferencesDebug", commandGroup, "Document", DbStringsRes.DbObject_CompileReferencesDebugCmdText, DbStringsRes.DbObject_CompileReferencesDebugCmdToolTip, -1, CommandBehaviour.Check);
    }
  }
}
