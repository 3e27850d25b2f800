/*
 * Registers the shell's database-related commands for one toolbar, using the command service taken
 * from ServiceManager. A small set of commands is always added. The rest sit in blocks, and each
 * block runs only when ServiceManager.Features reports its named feature (or both features, for
 * the compile block) as available. All commands go into the "Database" category except the four
 * compile commands, which use "Document". Three separate blocks need the "GenerateScriptAs" parent
 * command, so the later two look it up first and add it only if an earlier block has not.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace CommandRegistration
{
  /// <summary>
  /// Holds only the registration routine and keeps no fields, so every registered command lives in
  /// the command service.
  /// </summary>
  internal static class DatabaseCommandRegistrar
  {
    /// <summary>
    /// Passes the same toolbar string to every AddCommand and FindCommand call, so the commands
    /// from one call form one set keyed by it. For example, with only ScriptGenerator available,
    /// the script block yields GenerateScriptAs once, plus the Modify, Select, Insert, Update,
    /// Delete and InsertUpdateStoredProcedure entries, alongside the unconditional commands.
    /// </summary>
    public static void RegisterCommands(string toolbar)
    {
      // Fetched once and reused for every registration below.
      ICommandService cs = ServiceManager.Commands;

      // The unconditional commands come first and exist whatever features are available.
      cs.AddCommand("ToolsMenu", toolbar, "Database", SR.ToolsCmdText, SR.ToolsCmdText, -1, CommandBehaviour.Common);

      cs.AddCommand("TableTruncate", toolbar, "Database", DbStringsRes.DbTable_Truncate, DbStringsRes.DbTable_Truncate, -1, CommandBehaviour.Common);

      // Object editor commands. This feature is checked again further down for the Execute script
      // commands, which depend on the GenerateScriptAs parent logic.
      if (ServiceManager.Features.IsAvailable("DbObjectEditors"))
      {
        cs.AddCommand("DuplicateObject", toolbar, "Database", DbStringsRes.Duplicate, DbStringsRes.Duplicate, -1, CommandBehaviour.Image | CommandBehaviour.Text);

        // NewTrigger and NewTriggerDialogMode share their text and the numeric argument 1029, and
        // differ only in their behaviour flags: ClickOnly with Image here, Image with Text on the
        // next line.
        cs.AddCommand("NewTrigger", toolbar, "Database", DbStringsRes.NewTrigger, DbStringsRes.NewTrigger, 1029, CommandBehaviour.ClickOnly | CommandBehaviour.Image);
        cs.AddCommand("NewTriggerDialogMode", toolbar, "Database", DbStringsRes.NewTrigger, DbStringsRes.NewTrigger, 1029, CommandBehaviour.Image | CommandBehaviour.Text);

        cs.AddCommand("EditTable", toolbar, "Database", DbStringsRes.DbTable_Edit, DbStringsRes.DbTable_Edit, -1, CommandBehaviour.Common);
        cs.AddCommand("EditView", toolbar, "Database", DbStringsRes.DbView_Edit, DbStringsRes.DbView_Edit, -1, CommandBehaviour.Common);

        cs.AddCommand("EditProcedure", toolbar, "Database", DbStringsRes.DbProcedure_Edit, DbStringsRes.DbProcedure_Edit, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);
        cs.AddCommand("EditTrigger", toolbar, "Database", DbStringsRes.DbTrigger_Edit, DbStringsRes.DbTrigger_Edit, -1, CommandBehaviour.Common);
        cs.AddCommand("SubObjectEdit", toolbar, "Database", DbStringsRes.DbObject_Edit, DbStringsRes.DbObject_Edit, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);

        cs.AddCommand("EditSynonym", toolbar, "Database", DbStringsRes.DbSynonym_Edit, DbStringsRes.DbSynonym_Edit, -1, CommandBehaviour.Common);
        cs.AddCommand("EditSequence", toolbar, "Database", DbStringsRes.DbSequence_Edit, DbStringsRes.DbSequence_Edit, -1, CommandBehaviour.Common);
        cs.AddCommand("EditType", toolbar, "Database", DbStringsRes.DbType_Edit, DbStringsRes.DbType_Edit, -1, CommandBehaviour.Common);
        // NewUser and NewRole use the Text and ContainerItem flags. NewRole takes separate text
        // and tooltip resources from SR, while the other commands in this block repeat one
        // DbStringsRes string in both positions.
        cs.AddCommand("NewUser", toolbar, "Database", DbStringsRes.NewUser, DbStringsRes.NewUser, 1409, CommandBehaviour.Text | CommandBehaviour.ContainerItem);
        cs.AddCommand("NewRole", toolbar, "Database", SR.NewRoleCmdText, SR.NewRoleCmdToolTip, 1410, CommandBehaviour.Text | CommandBehaviour.ContainerItem);
      }

      // Refactoring commands. The New entry passes an empty string where Rename passes its ToolTip
      // resource.
      if (ServiceManager.Features.IsAvailable("DbObjectRefactoring"))
      {
        cs.AddCommand("ObjectRefactoringNew", toolbar, "Database", SR.NewRefactorCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("ObjectRefactoringRename", toolbar, "Database", SR.RefactorDbObjectCmdText, SR.RefactorDbObjectCmdToolTip, -1, CommandBehaviour.Common);
      }

      // Data retrieval and procedure execution are registered regardless of features.
      cs.AddCommand("TableRetrieveData", toolbar, "Database", DbStringsRes.DbTable_RetrieveData, DbStringsRes.DbTable_RetrieveData, -1, CommandBehaviour.Common);
      cs.AddCommand("ProcedureExecute", toolbar, "Database", DbStringsRes.ProcedureExecute, DbStringsRes.ProcedureExecute, 1103, CommandBehaviour.Common);

      // Script generation: each statement kind has a parent entry followed by ToClipboard and
      // ToFile entries, which reuse the shared CommonServicesSR texts. In this block most of those
      // ToClipboard and ToFile entries use the ClickOnly and Image flags.
      if (ServiceManager.Features.IsAvailable("ScriptGenerator"))
      {
        cs.AddCommand("GenerateScriptAsModify", toolbar, "Database", DbStringsRes.Modify, string.Empty, -1, CommandBehaviour.Common);

        // Added without a lookup inside this block, so when ScriptGenerator is available the later
        // FindCommand checks find it and skip their own add.
        cs.AddCommand("GenerateScriptAs", toolbar, "Database", DbStringsRes.GenerateScriptAsCmdText, string.Empty, -1, CommandBehaviour.Common);

        cs.AddCommand("GenerateScriptAsSelect", toolbar, "Database", DbStringsRes.GenerateScriptAsSelectCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsSelectToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);
        cs.AddCommand("GenerateScriptAsSelectToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);

        cs.AddCommand("GenerateScriptAsInsert", toolbar, "Database", DbStringsRes.GenerateScriptAsInsertCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsInsertToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);
        cs.AddCommand("GenerateScriptAsInsertToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);

        cs.AddCommand("GenerateScriptAsUpdate", toolbar, "Database", DbStringsRes.GenerateScriptAsUpdateCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);
        cs.AddCommand("GenerateScriptAsUpdateToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);
        cs.AddCommand("GenerateScriptAsUpdateToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);

        cs.AddCommand("GenerateScriptAsDelete", toolbar, "Database", DbStringsRes.GenerateScriptAsDeleteCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsDeleteToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);
        cs.AddCommand("GenerateScriptAsDeleteToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);

        cs.AddCommand("GenerateScriptAsInsertUpdateStoredProcedure", toolbar, "Database", DbStringsRes.GenerateScriptAsInsertUpdateStoredProcedureCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsInsertUpdateStoredProcedureToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);
        cs.AddCommand("GenerateScriptAsInsertUpdateStoredProcedureToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.ClickOnly | CommandBehaviour.Image);
      }

      // DDL script commands. They can be available without ScriptGenerator, so the parent is
      // looked up before it is added.
      if (ServiceManager.Features.IsAvailable("ScriptGeneratorDdlCommands"))
      {
        // The null test adds the parent only when FindCommand reports none for this toolbar. For
        // example, with ScriptGenerator off and ScriptGeneratorDdlCommands on, this branch adds
        // it.
        if (cs.FindCommand("GenerateScriptAs", toolbar) == null)
          cs.AddCommand("GenerateScriptAs", toolbar, "Database", DbStringsRes.GenerateScriptAsCmdText, string.Empty, -1, CommandBehaviour.Common);

        // Unlike the ScriptGenerator block, these ToClipboard and ToFile entries use
        // CommandBehaviour.Common.
        cs.AddCommand("GenerateScriptAsCreate", toolbar, "Database", DbStringsRes.GenerateScriptAsCreateCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsCreateToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsCreateToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.Common);

        cs.AddCommand("GenerateScriptAsCreateOrAlter", toolbar, "Database", DbStringsRes.GenerateScriptAsCreateOrAlterCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsCreateOrAlterToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsCreateOrAlterToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.Common);

        cs.AddCommand("GenerateScriptAsAlter", toolbar, "Database", DbStringsRes.GenerateScriptAsAlterCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsAlterToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsAlterToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.Common);

        cs.AddCommand("GenerateScriptAsDropAndCreate", toolbar, "Database", DbStringsRes.GenerateScriptAsDropAndCreateCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsDropAndCreateToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsDropAndCreateToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.Common);

        cs.AddCommand("GenerateScriptAsDrop", toolbar, "Database", DbStringsRes.GenerateScriptAsDropCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsDropToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsDropToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.Common);
      }

      // This second DbObjectEditors block comes after both script blocks, so its parent check sees
      // whatever they registered. With all three features on, GenerateScriptAs is added once, in
      // the ScriptGenerator block.
      if (ServiceManager.Features.IsAvailable("DbObjectEditors"))
      {
        // Same guard as above. Without it, enabling DbObjectEditors alone would register the
        // Execute entries but no GenerateScriptAs command.
        if (cs.FindCommand("GenerateScriptAs", toolbar) == null)
          cs.AddCommand("GenerateScriptAs", toolbar, "Database", DbStringsRes.GenerateScriptAsCmdText, string.Empty, -1, CommandBehaviour.Common);

        cs.AddCommand("GenerateScriptAsExecute", toolbar, "Database", DbStringsRes.GenerateScriptAsExecuteCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsExecuteToClipboard", toolbar, "Database", CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.Common);
        cs.AddCommand("GenerateScriptAsExecuteToFile", toolbar, "Database", CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.Common);
      }


      // Registered independently of any feature.
      cs.AddCommand("NewSql", toolbar, "Database", SR.NewSqlEditorNewCmdText, SR.NewSqlEditorCmdToolTip, 800, CommandBehaviour.Common);

      cs.AddCommand("SendToMenu", toolbar, "Database", DbStringsRes.SendToCmdText, string.Empty, -1, CommandBehaviour.Common);


      // Each remaining single-command block is gated on its own feature, and the blocks are
      // independent, so any combination of these commands may appear.
      if (ServiceManager.Features.IsAvailable("QueryBuilder"))
      {
        cs.AddCommand("NewQuery", toolbar, "Database", DbStringsRes.DbTable_NewQuery, string.Empty, 1900, CommandBehaviour.Text | CommandBehaviour.ContainerItem);
      }

      if (ServiceManager.Features.IsAvailable("DataReport"))
      {
        cs.AddCommand("NewReport", toolbar, "Database", DbStringsRes.DbTable_DataReportCmdText, string.Empty, 3131, CommandBehaviour.Common);
      }

      if (ServiceManager.Features.IsAvailable("DataReportCharts"))
      {
        cs.AddCommand("GenerateCharts", toolbar, "Database", DbStringsRes.DbTable_ChartDesigner, string.Empty, 1109, CommandBehaviour.Text | CommandBehaviour.ContainerItem);
      }

      if (ServiceManager.Features.IsAvailable("PivotGrid"))
      {
        cs.AddCommand("NewPivotGrid", toolbar, "Database", DbStringsRes.DbTable_NewPivotTable, string.Empty, 3708, CommandBehaviour.Text | CommandBehaviour.ContainerItem);
      }

      if (ServiceManager.Features.IsAvailable("Diagram"))
      {
        cs.AddCommand("SendToDatabaseDiagram", toolbar, "Database", DbStringsRes.SendToDatabaseDiagramCmdText, string.Empty, 3525, CommandBehaviour.Text | CommandBehaviour.ContainerItem);
      }

      if (ServiceManager.Features.IsAvailable("MasterDetail"))
      {
        cs.AddCommand("SendToMasterDetail", toolbar, "Database", MasterDetailSR.NewMasterDetailCmdText, MasterDetailSR.NewMasterDetailCmdTooltip, 812, CommandBehaviour.Common);
      }

      // Both Dependencies and Debugger must be available. If either is missing, none of the four
      // compile commands is registered.
      if (ServiceManager.Features.IsAvailable("Dependencies") && ServiceManager.Features.IsAvailable("Debugger"))
      {
        // These four go into the "Document" category rather than "Database" and use the
        // DropDownItem flag alone.
        cs.AddCommand("CompileDependants", toolbar, "Document", DbStringsRes.DbObject_CompileDependantsCmdText, DbStringsRes.DbObject_CompileDependantsCmdToolTip, -1, CommandBehaviour.DropDownItem);
        cs.AddCommand("CompileDependantsDebug", toolbar, "Document", DbStringsRes.DbObject_CompileDependantsDebugCmdText, DbStringsRes.DbObject_CompileDependantsDebugCmdToolTip, -1, CommandBehaviour.DropDownItem);

        cs.AddCommand("CompileReferences", toolbar, "Document", DbStringsRes.DbObject_CompileReferencesCmdText, DbStringsRes.DbObject_CompileReferencesCmdToolTip, -1, CommandBehaviour.DropDownItem);
        cs.AddCommand("CompileReferencesDebug", toolbar, "Document", DbStringsRes.DbObject_CompileReferencesDebugCmdText, DbStringsRes.DbObject_CompileReferencesDebugCmdToolTip, -1, CommandBehaviour.DropDownItem);
      }
    }
  }
}
