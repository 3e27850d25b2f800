/*
 * Registers a fixed list of database-related commands with a command integration host, all under
 * one owner id, in a single pass. Most entries go into the "Database" category; only the four
 * compile commands at the end go into "Document". A base set is always registered. Every other
 * group is added only when ServiceManager.Features reports its feature as available, and those
 * checks are made each time this method runs. Three separate feature groups may each need the
 * shared "GenerateScriptAs" parent, and the later two check Contains before adding it, so the
 * order of the blocks matters.
 */
namespace Devart.SytaTor.Templates
{
	using Devart.SytaTor;
	using Devart.Shell.Integration.Interfaces;

	/// <summary>
	/// Holds no state of its own: everything it produces lives in the ICommandsIntegration instance
	/// passed to RegisterCommands.
	/// </summary>
	internal static class CommandsRegistration {
		/// <summary>
		/// Every Add call passes seven arguments in this order: the command id, ownerId, a
		/// category, a display text, a tooltip, a numeric value and CommandBehaviour flags. The
		/// numeric value is -1 for many entries and is repeated across commands of the same kind:
		/// for example 1115 for every ToClipboard target, 801 for every ToNewSqlFile target and 1
		/// for every ToNewFile target. The same ownerId is also passed to the Contains checks
		/// below, so those checks only find entries added under this owner.
		/// </summary>
		public static void RegisterCommands(ICommandsIntegration commands, string ownerId) {
			// TasksMenu and TableTruncate are registered whatever features are on. Both use the
			// same resource for text and tooltip.
			commands.Add("TasksMenu", ownerId, "Database", SR.TasksMenuText, SR.TasksMenuText, -1, Devart.Shell.CommandBehaviour.None);
			commands.Add("TableTruncate", ownerId, "Database", DbStringsRes.DbTable_Truncate, DbStringsRes.DbTable_Truncate, -1, Devart.Shell.CommandBehaviour.None);
			// Object-editor commands are added only when DbObjectEditors is available.
			// DuplicateObject carries all three flags: DynamicVisibility, DefaultInvisible and
			// DefaultDisabled.
			if (Devart.Shell.ServiceManager.Features.IsAvailable("DbObjectEditors")) {
				commands.Add("DuplicateObject", ownerId, "Database", DbStringsRes.Duplicate, DbStringsRes.Duplicate, -1, Devart.Shell.CommandBehaviour.DynamicVisibility | Devart.Shell.CommandBehaviour.DefaultInvisible | Devart.Shell.CommandBehaviour.DefaultDisabled);
				// NewTrigger and NewTriggerDialogMode share the same text, tooltip and value 1029.
				// They differ only in flags: the dialog-mode entry adds DynamicVisibility and
				// DefaultInvisible to DefaultDisabled.
				commands.Add("NewTrigger", ownerId, "Database", DbStringsRes.NewTrigger, DbStringsRes.NewTrigger, 1029, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("NewTriggerDialogMode", ownerId, "Database", DbStringsRes.NewTrigger, DbStringsRes.NewTrigger, 1029, Devart.Shell.CommandBehaviour.DynamicVisibility | Devart.Shell.CommandBehaviour.DefaultInvisible | Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("NewSequence", ownerId, "Database", DbStringsRes.NewSequence, DbStringsRes.NewSequence, 1032, Devart.Shell.CommandBehaviour.DefaultDisabled);
				// The edit commands for tables, views, procedures, triggers, sub-objects,
				// synonyms, sequences and types all reuse DbObject_Edit for both text and tooltip,
				// so only their ids tell them apart. Of these, only EditProcedure and
				// SubObjectEdit are registered with DefaultDisabled.
				commands.Add("EditTable", ownerId, "Database", DbStringsRes.DbObject_Edit, DbStringsRes.DbObject_Edit, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("EditView", ownerId, "Database", DbStringsRes.DbObject_Edit, DbStringsRes.DbObject_Edit, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("EditProcedure", ownerId, "Database", DbStringsRes.DbObject_Edit, DbStringsRes.DbObject_Edit, -1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("EditTrigger", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbObject_Edit, Devart.SytaTor.DbStringsRes.DbObject_Edit, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("SubObjectEdit", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbObject_Edit, Devart.SytaTor.DbStringsRes.DbObject_Edit, -1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("EditSynonym", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbObject_Edit, Devart.SytaTor.DbStringsRes.DbObject_Edit, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("EditSequence", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbObject_Edit, Devart.SytaTor.DbStringsRes.DbObject_Edit, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("EditType", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbObject_Edit, Devart.SytaTor.DbStringsRes.DbObject_Edit, -1, Devart.Shell.CommandBehaviour.None);
				// NewUser uses one resource for both text and tooltip, while NewRole takes
				// separate text and tooltip strings from SR. Both carry DynamicVisibility and
				// DefaultInvisible but not DefaultDisabled.
				commands.Add("NewUser", ownerId, "Database", Devart.SytaTor.DbStringsRes.NewUser, Devart.SytaTor.DbStringsRes.NewUser, 1409, Devart.Shell.CommandBehaviour.DynamicVisibility | Devart.Shell.CommandBehaviour.DefaultInvisible);
				commands.Add("NewRole", ownerId, "Database", Devart.SytaTor.SR.NewRoleCmdText, Devart.SytaTor.SR.NewRoleCmdToolTip, 1410, Devart.Shell.CommandBehaviour.DynamicVisibility | Devart.Shell.CommandBehaviour.DefaultInvisible);
			}
			// These three sit outside any feature gate and are registered after the editor block.
			// Of the three, only TableRetrieveData is registered with DefaultDisabled.
			commands.Add("TableRetrieveData", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbTable_SelectTopRows, Devart.SytaTor.DbStringsRes.DbTable_SelectTopRows, -1, Devart.Shell.CommandBehaviour.DefaultDisabled);
			commands.Add("TableOpenDataInEditor", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbTable_OpenDataInEditor, Devart.SytaTor.DbStringsRes.DbTable_OpenDataInEditor, -1, Devart.Shell.CommandBehaviour.None);
			commands.Add("ProcedureExecute", ownerId, "Database", Devart.SytaTor.DbStringsRes.ProcedureExecute, Devart.SytaTor.DbStringsRes.ProcedureExecute, 1103, Devart.Shell.CommandBehaviour.None);
			// Data-editor scripting adds four commands for each script kind: a parent entry plus
			// ToClipboard, ToNewSqlFile and ToNewFile targets. This is the first block that can
			// register "GenerateScriptAs", so it adds it without a Contains check. Both later
			// blocks do check, so moving this block below them would need the same guard here.
			if (Devart.Shell.ServiceManager.Features.IsAvailable("DataEditorGenerateScriptAs")) {
				// All script-as entries pass string.Empty as the tooltip. The only exception is
				// the ToNewFile targets, which get CopyToNewFileToolTip from DataEditorSR.
				commands.Add("GenerateScriptAs", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				// In this data-editor group, every ToClipboard, ToNewSqlFile and ToNewFile target
				// is registered with DefaultDisabled, whatever flags its parent has.
				commands.Add("GenerateScriptAsSelect", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsSelectCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsSelectToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsSelectToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsSelectToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsInsert", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsInsertCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsInsertToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsInsertToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsInsertToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				// The Update and Compile parents are registered with DefaultDisabled. The Select,
				// Insert, Delete and InsertUpdateStoredProcedure parents use None.
				commands.Add("GenerateScriptAsUpdate", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsUpdateCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsUpdateToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsUpdateToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsUpdateToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsCompile", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsCompileCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsCompileToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsCompileToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsCompileToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsDelete", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsDeleteCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsDeleteToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsDeleteToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsDeleteToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsInsertUpdateStoredProcedure", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsInsertUpdateStoredProcedureCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsInsertUpdateStoredProcedureToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsInsertUpdateStoredProcedureToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsInsertUpdateStoredProcedureToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				// This gate is nested, so the CRUD commands need both DataEditorGenerateScriptAs
				// and Crud to be available; Crud alone adds nothing. The parent id is written
				// "GenerateScriptAsCRUD" and its targets "GenerateScriptAsCrud..."; ids are plain
				// strings, so lookups must match each exactly as written.
				if (Devart.Shell.ServiceManager.Features.IsAvailable("Crud")) {
					commands.Add("GenerateScriptAsCRUD", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsCrudCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
					commands.Add("GenerateScriptAsCrudToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.DefaultDisabled);
					commands.Add("GenerateScriptAsCrudToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.DefaultDisabled);
					commands.Add("GenerateScriptAsCrudToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				}
			}
			// DDL scripting can be on while DataEditorGenerateScriptAs is off, so the parent may
			// not exist yet and is added here. Example: with only ScriptGeneratorDdlCommands and
			// DbObjectEditors available, this block adds GenerateScriptAs. The DbObjectEditors
			// block below then finds it through Contains and skips it, so it is registered once.
			if (Devart.Shell.ServiceManager.Features.IsAvailable("ScriptGeneratorDdlCommands")) {
				if (!commands.Contains("GenerateScriptAs", ownerId)) {
					commands.Add("GenerateScriptAs", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				}
				// Unlike the data-editor group, the ToClipboard and ToNewSqlFile targets here use
				// None. Only the ToNewFile targets are registered with DefaultDisabled.
				commands.Add("GenerateScriptAsCreate", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsCreateCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsCreateToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsCreateToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsCreateToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				// The id is spelled "GenerateScriptAsRegistr" while its text comes from
				// GenerateScriptAsRegisterCmdText. Any code that refers to this command has to
				// match the id spelling, not the resource name.
				commands.Add("GenerateScriptAsRegistr", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsRegisterCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsRegistrToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsRegistrToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsRegistrToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsCreateOrAlter", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsCreateOrAlterCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsCreateOrAlterToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsCreateOrAlterToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsCreateOrAlterToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				commands.Add("GenerateScriptAsAlter", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsAlterCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsAlterToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsAlterToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsAlterToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				// GenerateScriptAsModify is the only script kind in this block registered on its
				// own, with no ToClipboard, ToNewSqlFile or ToNewFile targets. Its text comes from
				// DbStringsRes.Modify rather than a GenerateScriptAs…CmdText resource.
				commands.Add("GenerateScriptAsModify", ownerId, "Database", DbStringsRes.Modify, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsDropAndCreate", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsDropAndCreateCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsDropAndCreateToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsDropAndCreateToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsDropAndCreateToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				// XmlSchemaDelete reuses the text of the data-editor Delete parent. The two can
				// therefore show the same label while remaining separate commands with separate
				// ids.
				commands.Add("GenerateScriptAsXmlSchemaDelete", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsDeleteCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsXmlSchemaDeleteToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsXmlSchemaDeleteToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsXmlSchemaDeleteToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
				// The Drop group closes the DDL block with the same four-entry pattern: the
				// parent, ToClipboard and ToNewSqlFile use None, and ToNewFile uses
				// DefaultDisabled.
				commands.Add("GenerateScriptAsDrop", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsDropCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsDropToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsDropToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsDropToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
			}
			// DbObjectEditors is checked a second time here, after the DDL block, so the Execute
			// commands are registered after every DDL command. It repeats the Contains guard
			// because either earlier block may already have added the parent.
			if (Devart.Shell.ServiceManager.Features.IsAvailable("DbObjectEditors")) {
				if (!commands.Contains("GenerateScriptAs", ownerId)) {
					commands.Add("GenerateScriptAs", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				}
				// Execute follows the DDL flag pattern rather than the data-editor one: the parent
				// and two of its targets use None, and only ToNewFile is DefaultDisabled.
				commands.Add("GenerateScriptAsExecute", ownerId, "Database", Devart.SytaTor.DbStringsRes.GenerateScriptAsExecuteCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsExecuteToClipboard", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, 1115, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsExecuteToNewSqlFile", ownerId, "Database", Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, 801, Devart.Shell.CommandBehaviour.None);
				commands.Add("GenerateScriptAsExecuteToNewFile", ownerId, "Database", Devart.SytaTor.DataEditorSR.CopyToNewFileText, Devart.SytaTor.DataEditorSR.CopyToNewFileToolTip, 1, Devart.Shell.CommandBehaviour.DefaultDisabled);
			}
			// NewSql and SendToMenu are registered whatever features are on. SendToMenu is passed
			// an empty tooltip, while NewSql has its own tooltip resource.
			commands.Add("NewSql", ownerId, "Database", Devart.SytaTor.SR.NewSqlEditorNewCmdText, Devart.SytaTor.SR.NewSqlEditorCmdToolTip, 800, Devart.Shell.CommandBehaviour.None);
			commands.Add("SendToMenu", ownerId, "Database", Devart.SytaTor.DbStringsRes.SendToCmdText, string.Empty, -1, Devart.Shell.CommandBehaviour.None);
			// From here on, each gate adds a single command on its own feature name, and none
			// depends on another. Any subset of these commands can therefore end up registered.
			if (Devart.Shell.ServiceManager.Features.IsAvailable("QueryBuilder")) {
				commands.Add("NewQuery", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbTable_NewQuery, string.Empty, 1900, Devart.Shell.CommandBehaviour.DynamicVisibility | Devart.Shell.CommandBehaviour.DefaultInvisible);
			}
			if (Devart.Shell.ServiceManager.Features.IsAvailable("DataReport")) {
				// NewReport is gated on DataReport and uses None. The chart command below depends
				// on the separate DataReportCharts feature, so either one can be registered
				// without the other.
				commands.Add("NewReport", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbTable_DataReportCmdText, string.Empty, 3131, Devart.Shell.CommandBehaviour.None);
			}
			if (Devart.Shell.ServiceManager.Features.IsAvailable("DataReportCharts")) {
				// GenerateCharts and NewPivotGrid are registered with DynamicVisibility and
				// DefaultInvisible.
				commands.Add("GenerateCharts", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbTable_ChartDesigner, string.Empty, 1109, Devart.Shell.CommandBehaviour.DynamicVisibility | Devart.Shell.CommandBehaviour.DefaultInvisible);
			}
			if (Devart.Shell.ServiceManager.Features.IsAvailable("PivotGrid")) {
				commands.Add("NewPivotGrid", ownerId, "Database", Devart.SytaTor.DbStringsRes.DbTable_NewPivotTable, string.Empty, 3708, Devart.Shell.CommandBehaviour.DynamicVisibility | Devart.Shell.CommandBehaviour.DefaultInvisible);
			}
			if (Devart.Shell.ServiceManager.Features.IsAvailable("Diagram")) {
				// SendToDatabaseDiagram and SendToMasterDetail each depend on their own feature,
				// while SendToMenu above is registered unconditionally. The menu entry can
				// therefore exist even when neither of these is added.
				commands.Add("SendToDatabaseDiagram", ownerId, "Database", Devart.SytaTor.DbStringsRes.SendToDatabaseDiagramCmdText, string.Empty, 3525, Devart.Shell.CommandBehaviour.DynamicVisibility | Devart.Shell.CommandBehaviour.DefaultInvisible);
			}
			if (Devart.Shell.ServiceManager.Features.IsAvailable("MasterDetail")) {
				// SendToMasterDetail takes its text and tooltip from MasterDetailSR rather than
				// DbStringsRes.
				commands.Add("SendToMasterDetail", ownerId, "Database", Devart.SytaTor.MasterDetailSR.NewMasterDetailCmdText, Devart.SytaTor.MasterDetailSR.NewMasterDetailCmdTooltip, 812, Devart.Shell.CommandBehaviour.None);
			}
			// Both Dependencies and Debugger must be available; either one alone adds none of
			// these four. They are the only entries in the "Document" category, carry just
			// DynamicVisibility, and each has its own text and tooltip pair.
			if ((Devart.Shell.ServiceManager.Features.IsAvailable("Dependencies") && Devart.Shell.ServiceManager.Features.IsAvailable("Debugger"))) {
				commands.Add("CompileDependants", ownerId, "Document", Devart.SytaTor.DbStringsRes.DbObject_CompileDependantsCmdText, Devart.SytaTor.DbStringsRes.DbObject_CompileDependantsCmdToolTip, -1, Devart.Shell.CommandBehaviour.DynamicVisibility);
				commands.Add("CompileDependantsDebug", ownerId, "Document", Devart.SytaTor.DbStringsRes.DbObject_CompileDependantsDebugCmdText, Devart.SytaTor.DbStringsRes.DbObject_CompileDependantsDebugCmdToolTip, -1, Devart.Shell.CommandBehaviour.DynamicVisibility);
				commands.Add("CompileReferences", ownerId, "Document", Devart.SytaTor.DbStringsRes.DbObject_CompileReferencesCmdText, Devart.SytaTor.DbStringsRes.DbObject_CompileReferencesCmdToolTip, -1, Devart.Shell.CommandBehaviour.DynamicVisibility);
				commands.Add("CompileReferencesDebug", ownerId, "Document", Devart.SytaTor.DbStringsRes.DbObject_CompileReferencesDebugCmdText, Devart.SytaTor.DbStringsRes.DbObject_CompileReferencesDebugCmdToolTip, -1, Devart.Shell.CommandBehaviour.DynamicVisibility);
			}
		}
	}
}
