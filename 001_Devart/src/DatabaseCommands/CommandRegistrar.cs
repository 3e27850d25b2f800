/*
 * Registers database commands with the shared command service under the caller's toolbar name, all
 * in the "Database" category. A base set is always added. Duplicate, trigger, edit and new-user
 * commands are added only when an IFeature named "ObjectEditors" is registered in the service
 * container. The master-detail send-to command is added only when that module is registered. Each
 * call passes an identifier, a display text, a tooltip, a number and, in some calls, a combination
 * of CommandBehaviour flags.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;

namespace DatabaseCommands
{
	internal static class CommandRegistrar
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RegisterDatabaseCommands(string toolbarName)
		{					
            // Every command goes through this single service, and each call passes toolbarName and
            // the "Database" category unchanged.
            ICommandService commandService = ServiceManager.Commands;

			#region Commands that always should present for any feature
			// register tools menu
			commandService.AddCommand("ToolsMenu", toolbarName, 
				"Database", SR.ToolsCmdText, SR.ToolsCmdText, 
				-1, CommandBehaviour.None
				);

			// tables
			commandService.AddCommand("TableTruncate", toolbarName, "Database",
				DbStringsRes.DbTable_Truncate, DbStringsRes.DbTable_Truncate,
                -1
				);

			#endregion

			// The check runs once, at call time, so if ObjectEditors is registered later, these
			// commands are added only when this method runs again.
			if (ServiceManager.Container.IsRegistered<IFeature>("ObjectEditors"))
			{
				// any nodes
				commandService.AddCommand("DuplicateObject", toolbarName, "Database",
					DbStringsRes.Duplicate, DbStringsRes.Duplicate,
                    -1, CommandBehaviour.DropDown | CommandBehaviour.AlwaysEnabled | CommandBehaviour.RaiseCommandOnActionItemClick
					);

				commandService.AddCommand("NewTrigger", toolbarName, "Database",
					DbStringsRes.NewTrigger, DbStringsRes.NewTrigger,
					1029, CommandBehaviour.DropDown);

				// Has the same text and number as NewTrigger and differs only in its identifier
				// and in two added flags: it is always enabled and raises the command when an
				// action item is clicked.
				commandService.AddCommand("NewTriggerDialogMode", toolbarName, "Database",
					DbStringsRes.NewTrigger, DbStringsRes.NewTrigger,
					1029, CommandBehaviour.DropDown | CommandBehaviour.AlwaysEnabled | CommandBehaviour.RaiseCommandOnActionItemClick);

				// tables
				commandService.AddCommand("EditTable", toolbarName, "Database",
					DbStringsRes.DbTable_Edit, DbStringsRes.DbTable_Edit,
                    -1
					);

				// vieww
				commandService.AddCommand("EditView", toolbarName, "Database",
					DbStringsRes.DbView_Edit, DbStringsRes.DbView_Edit,
                    -1
					);

				// procedures
				commandService.AddCommand("EditProcedure", toolbarName, "Database",
					DbStringsRes.DbProcedure_Edit, DbStringsRes.DbProcedure_Edit,
					-1, CommandBehaviour.DropDown
					);

				// triggers
				commandService.AddCommand("EditTrigger", toolbarName, "Database",
					DbStringsRes.DbTrigger_Edit, DbStringsRes.DbTrigger_Edit,
                    -1
					);

				// Unlike the type-specific edit commands around it, this one uses the generic
				// object-edit text and the drop-down behaviour.
				commandService.AddCommand("SubObjectEdit", toolbarName, "Database",
					DbStringsRes.DbObject_Edit, DbStringsRes.DbObject_Edit,
					-1, CommandBehaviour.DropDown
					);

				commandService.AddCommand("EditSynonym", toolbarName, "Database",
					DbStringsRes.DbSynonym_Edit, DbStringsRes.DbSynonym_Edit,
                    -1
					);
				commandService.AddCommand("EditSequence", toolbarName, "Database",
					DbStringsRes.DbSequence_Edit, DbStringsRes.DbSequence_Edit,
                    -1
					);
				commandService.AddCommand("EditType", toolbarName, "Database",
					DbStringsRes.DbType_Edit, DbStringsRes.DbType_Edit,
                    -1
					);

				// create users commands
				commandService.AddCommand("NewUser", toolbarName, "Database",
					DbStringsRes.NewUser, DbStringsRes.NewUser,
					1409, CommandBehaviour.AlwaysEnabled | CommandBehaviour.RaiseCommandOnActionItemClick
					);
			}

			// This call is outside the ObjectEditors check, so this command and the ones after it
			// are registered whether or not the feature exists.
			commandService.AddCommand("TableRetrieveData", toolbarName, "Database",
				DbStringsRes.DbTable_RetrieveData, DbStringsRes.DbTable_RetrieveData,
                -1
				);

            commandService.AddCommand("ProcedureExecute", toolbarName, "Database",
                DbStringsRes.ProcedureExecute, DbStringsRes.ProcedureExecute,
                1103, CommandBehaviour.None
                );

			// Passes distinct strings for text and tooltip, where most other commands here pass
			// the same string twice.
			commandService.AddCommand("NewSql", toolbarName, "Database",
				SR.NewSqlEditorNewCmdText, SR.NewSqlEditorCmdToolTip, 
				800, CommandBehaviour.None
				);

			// Send To tools
			commandService.AddCommand(
				"SendToMenu", toolbarName, "Database", 
				DbStringsRes.SendToCmdText, string.Empty,
                -1, CommandBehaviour.None);
			// Checked at call time, like the feature check above, and without the module only
			// SendToMasterDetail is skipped, while SendToMenu is still registered.
			if (ServiceManager.Modules.IsModuleRegistered(CommonModules.MasterDetailsGuid))
			{
				commandService.AddCommand("SendToMasterDetail", toolbarName, "Database",
					MasterDetailSR.NewMasterDetailCmdText, MasterDetailSR.NewMasterDetailCmdTooltip,
					812, CommandBehaviour.None
					);
			}
		}
    }
}
