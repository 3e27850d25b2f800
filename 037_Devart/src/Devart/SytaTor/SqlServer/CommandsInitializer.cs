/*
 * Registers the SQL Server commands with the shell's command service, in blocks gated by what the
 * host offers. Security commands are added only when a SecurityManager command already exists in
 * the Security group, so this must run after that command is registered. Object editor, script
 * generation, attach/detach and execution plan commands each depend on a named feature. Index,
 * statistics, trigger, constraint and database-state commands are added only when the
 * QueryBuilderApplication feature is absent, and TasksMenu is added in every case. Most commands
 * go to the caller's group with "Database" as the third argument, while table editor and SQL
 * document commands go to the fixed "Document" group.
 */
namespace Devart.SytaTor.SqlServer
{
	using Devart.Shell;

	internal class CommandsInitializer
	{
		/// <summary>
		/// The group passed in is used for object-tree commands. Each AddCommand call passes the
		/// command name, a group, a third string ("Database", "TableEditor" or "Sql"), display
		/// text, tooltip, a numeric value and CommandBehaviour flags.
		/// </summary>
		public static void Initialize(string commandGroup)
		{
			// Fetched once and reused by every registration below.
			ICommandService commands = ServiceManager.Commands;


			// This gate probes for an existing command rather than a feature flag, so its outcome
			// depends on whether the Security group was populated before this call.
			if (null != commands.FindCommand("Security", "SecurityManager"))
			{
				// The three New commands each carry their own numeric value, while the Edit
				// commands below all pass -1.
				commands.AddCommand("NewAppRole", commandGroup, "Database", MsSqlSR.NewAppRoleCmdText, MsSqlSR.NewAppRoleCmdToolTip, 0x589, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("NewLogin", commandGroup, "Database", MsSqlSR.NewLoginCmdText, MsSqlSR.NewLoginCmdToolTip, 0x587, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("NewSchema", commandGroup, "Database", MsSqlSR.NewSchemaCmdText, MsSqlSR.NewSchemaCmdToolTip, 0x410, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				
				// The Edit commands use the same flags as the New ones above:
				// ShortcutLocalAndGlobal combined with NoPromptUnlessProperties.
				commands.AddCommand("EditUser", commandGroup, "Database", MsSqlSR.EditUserCmdText, MsSqlSR.EditUserCmdToolTip, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("EditLogin", commandGroup, "Database", MsSqlSR.EditLoginCmdText, MsSqlSR.EditLoginCmdToolTip, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("EditRole", commandGroup, "Database", MsSqlSR.EditRoleCmdText, MsSqlSR.EditRoleCmdToolTip, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("EditAppRole", commandGroup, "Database", MsSqlSR.EditAppRoleCmdText, MsSqlSR.EditAppRoleCmdText, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("EditSchema", commandGroup, "Database", MsSqlSR.EditSchemaCmdText, MsSqlSR.EditSchemaCmdToolTip, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
			}

			// Besides the object editors, this block also registers the table editor's index,
			// statistics and hash primary key commands under the fixed "Document" group and
			// "TableEditor".
			if (ServiceManager.Features.IsAvailable("DbObjectEditors"))
			{
				// NewDatabase gets ShortcutLocalAndGlobal, whereas EditDatabase is limited to
				// ShortcutLocal.
				commands.AddCommand("NewDatabase", commandGroup, "Database", MsSqlSR.NewDatabase, MsSqlSR.NewDatabaseToolTip, 0x514, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("EditDatabase", commandGroup, "Database", MsSqlSR.EditDatabase, MsSqlSR.EditDatabase, -1, CommandBehaviour.ShortcutLocal);


				// The New-object menu entry itself uses ShortcutLocal. The object-creation items
				// after it are flagged for both PopupMenu and StandardMenu.
				commands.AddCommand("DatabaseNewMenu", commandGroup, "Database", Devart.SytaTor.DbStringsRes.NewObjectMenu, Devart.SytaTor.DbStringsRes.NewObjectMenu, -1, CommandBehaviour.ShortcutLocal);
				commands.AddCommand("NewTable", commandGroup, "Database", Devart.SytaTor.DbStringsRes.NewTable, Devart.SytaTor.DbStringsRes.NewTable, 0x3F1, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				commands.AddCommand("NewView", commandGroup, "Database", Devart.SytaTor.DbStringsRes.NewView, Devart.SytaTor.DbStringsRes.NewView, 0x3FB, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				commands.AddCommand("NewSynonym", commandGroup, "Database", Devart.SytaTor.DbStringsRes.NewSynonym, Devart.SytaTor.DbStringsRes.NewSynonym, 0x409, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				commands.AddCommand("NewProcedure", commandGroup, "Database", Devart.SytaTor.DbStringsRes.NewProcedure, Devart.SytaTor.DbStringsRes.NewProcedure, 0x400, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				commands.AddCommand("NewTableValuedFunction", commandGroup, "Database", MsSqlSR.NewTableValuedFunction, MsSqlSR.NewTableValuedFunction, 0xf46, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				commands.AddCommand("NewScalarFunction", commandGroup, "Database", MsSqlSR.NewScalarFunction, MsSqlSR.NewScalarFunction, 0xf45, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				// Shares the scalar function icon.
				commands.AddCommand("NewAggregateFunction", commandGroup, "Database", MsSqlSR.NewAggregateFunction, MsSqlSR.NewAggregateFunction, 0xf45, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				// Written in decimal, unlike its hexadecimal neighbours; the notation does not
				// change the value.
				commands.AddCommand("NewSequence", commandGroup, "Database", Devart.SytaTor.DbStringsRes.NewSequence, Devart.SytaTor.DbStringsRes.NewSequence, 1032, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				commands.AddCommand("NewDdlTrigger", commandGroup, "Database", MsSqlSR.NewDdlTrigger, MsSqlSR.NewDdlTrigger, 0x411, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				commands.AddCommand("NewDmlTrigger", commandGroup, "Database", MsSqlSR.NewDmlTrigger, MsSqlSR.NewDmlTrigger, 0x405, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				// ititialize commands in Index designer
				commands.AddCommand("NewIndexMenu", "Document", "TableEditor", MsSqlSR.NewIndexMenuCmdText, MsSqlSR.NewIndexMenuCmdToolTip, -1, CommandBehaviour.ShortcutLocal);
				// Each index type has a plain command here and a DialogMode twin further down with
				// the same text, tooltip, number and flags; only the name differs.
				commands.AddCommand("NewClusteredIndex", "Document", "TableEditor", MsSqlSR.NewClusteredIndexCmdText, MsSqlSR.NewClusteredIndexCmdToolTip, 0x3fa, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewNonClusteredIndex", "Document", "TableEditor", MsSqlSR.NewNonClusteredIndexCmdText, MsSqlSR.NewNonClusteredIndexCmdToolTip, 0x984, CommandBehaviour.ShortcutLocalAndGlobal);
				// Hash indexes reuse the non-clustered value 0x984. Primary and secondary XML
				// indexes share one value, and so do both columnstore kinds.
				commands.AddCommand("NewHashIndex", "Document", "TableEditor", MsSqlSR.NewHashIndexCmdText, MsSqlSR.NewHashIndexCmdToolTip, 0x984, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewPrimaryXmlIndex", "Document", "TableEditor", MsSqlSR.NewPrimaryXmlIndexCmdText, MsSqlSR.NewPrimaryXmlIndexCmdToolTip, 0x982, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewSecondaryXmlIndex", "Document", "TableEditor", MsSqlSR.NewSecondaryXmlIndexCmdText, MsSqlSR.NewSecondaryXmlIndexCmdToolTip, 0x982, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewSpatialIndex", "Document", "TableEditor", MsSqlSR.NewSpatialIndexCmdText, MsSqlSR.NewSpatialIndexCmdToolTip, 0x981, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewClusteredColumnstoreIndex", "Document", "TableEditor", MsSqlSR.NewClusteredColumnstoreIndexCmdText, MsSqlSR.NewClusteredColumnstoreIndexCmdToolTip, 0x97f, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewNonClusteredColumnstoreIndex", "Document", "TableEditor", MsSqlSR.NewNonClusteredColumnstoreIndexCmdText, MsSqlSR.NewNonClusteredColumnstoreIndexCmdToolTip, 0x97f, CommandBehaviour.ShortcutLocalAndGlobal);

				// Mirrors the list above entry for entry, differing only by the DialogMode suffix
				// on each name.
				commands.AddCommand("NewClusteredIndexDialogMode", "Document", "TableEditor", MsSqlSR.NewClusteredIndexCmdText, MsSqlSR.NewClusteredIndexCmdToolTip, 0x3fa, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewNonClusteredIndexDialogMode", "Document", "TableEditor", MsSqlSR.NewNonClusteredIndexCmdText, MsSqlSR.NewNonClusteredIndexCmdToolTip, 0x984, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewHashIndexDialogMode", "Document", "TableEditor", MsSqlSR.NewHashIndexCmdText, MsSqlSR.NewHashIndexCmdToolTip, 0x984, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewPrimaryXmlIndexDialogMode", "Document", "TableEditor", MsSqlSR.NewPrimaryXmlIndexCmdText, MsSqlSR.NewPrimaryXmlIndexCmdToolTip, 0x982, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewSecondaryXmlIndexDialogMode", "Document", "TableEditor", MsSqlSR.NewSecondaryXmlIndexCmdText, MsSqlSR.NewSecondaryXmlIndexCmdToolTip, 0x982, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewSpatialIndexDialogMode", "Document", "TableEditor", MsSqlSR.NewSpatialIndexCmdText, MsSqlSR.NewSpatialIndexCmdToolTip, 0x981, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewClusteredColumnstoreIndexDialogMode", "Document", "TableEditor", MsSqlSR.NewClusteredColumnstoreIndexCmdText, MsSqlSR.NewClusteredColumnstoreIndexCmdToolTip, 0x97f, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("NewNonClusteredColumnstoreIndexDialogMode", "Document", "TableEditor", MsSqlSR.NewNonClusteredColumnstoreIndexCmdText, MsSqlSR.NewNonClusteredColumnstoreIndexCmdToolTip, 0x97f, CommandBehaviour.ShortcutLocalAndGlobal);

				// ititialize commands in Statistics designer
				commands.AddCommand("EditStatistics", "Document", "TableEditor", MsSqlSR.SqlStatistics_Edit, null, -1, CommandBehaviour.PopupMenu);
				// EditStatistics above has no tooltip and is flagged only as PopupMenu, while
				// NewStatistic and DeleteStatistics use ShortcutLocal.
				commands.AddCommand("NewStatistic", "Document", "TableEditor", MsSqlSR.NewStatisticsCmdText, MsSqlSR.NewStatisticsCmdToolTip, 0x974, CommandBehaviour.ShortcutLocal);
				commands.AddCommand("DeleteStatistics", "Document", "TableEditor", MsSqlSR.DeleteStatisticsCmdText, null, 8, CommandBehaviour.ShortcutLocal);
				// Sits inside this block, so it too is registered only when the DbObjectEditors
				// feature is available.
				commands.AddCommand("NewHashPrimaryKey", "Document", "TableEditor", MsSqlSR.NewHashPrimaryKeyCmdText, MsSqlSR.NewHashPrimaryKeyCmdToolTip, 0x3F6, CommandBehaviour.ShortcutLocalAndGlobal);
			}

			// Script generation commands take their text from MsSqlSR and CommonServicesSR and
			// pass empty tooltips.
			if (ServiceManager.Features.IsAvailable("ScriptGeneratorDdlCommands"))
			{
				commands.AddCommand("GenerateScriptAsRefresh", commandGroup, "Database", MsSqlSR.GenerateScriptAsSp_refreshViewhCmdText, string.Empty, -1, CommandBehaviour.StandardMenu);
				// The clipboard and new-file variants are flagged PopupMenu only, while the main
				// entry above uses StandardMenu.
				commands.AddCommand("GenerateScriptAsRefreshToClipboard", commandGroup, "Database", SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, string.Empty, -1, CommandBehaviour.PopupMenu);
				commands.AddCommand("GenerateScriptAsSp_refreshViewhToNewSqlFile", commandGroup, "Database", SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, string.Empty, -1, CommandBehaviour.PopupMenu);
			}

			// Avoid conflict with design surface
			if (!ServiceManager.Features.IsAvailable("QueryBuilderApplication"))
			{
				// Rebuild, reorganize and disable are each registered twice: once in the caller's
				// group for "Database", and again in "Document" for "TableEditor". The table
				// editor copies leave out NoPromptUnlessProperties.
				commands.AddCommand("RebuildIndex", commandGroup, "Database", MsSqlSR.RebuildIndexCmdText, null, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("ReorganizeIndex", commandGroup, "Database", MsSqlSR.ReorganizeIndexCmdText, null, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("DisableIndex", commandGroup, "Database", MsSqlSR.DisableIndexCmdText, null, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("RebuildIndex", "Document", "TableEditor", MsSqlSR.RebuildIndexCmdText, null, -1, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("ReorganizeIndex", "Document", "TableEditor", MsSqlSR.ReorganizeIndexCmdText, null, -1, CommandBehaviour.ShortcutLocalAndGlobal);
				commands.AddCommand("DisableIndex", "Document", "TableEditor", MsSqlSR.DisableIndexCmdText, null, -1, CommandBehaviour.ShortcutLocalAndGlobal);
				// The all-indexes variants go only to the caller's group and keep
				// NoPromptUnlessProperties.
				commands.AddCommand("RebuildAllIndexes", commandGroup, "Database", MsSqlSR.RebuildAllIndexesCmdText, null, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("ReorganizeAllIndexes", commandGroup, "Database", MsSqlSR.ReorganizeAllIndexesCmdText, null, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("DisableAllIndexes", commandGroup, "Database", MsSqlSR.DisableAllIndexesCmdText, null, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				// Unlike its neighbours, UpdateStatistics pairs the caller's group with
				// "TableEditor" and uses ShortcutLocal only.
				commands.AddCommand("UpdateStatistics", commandGroup, "TableEditor", MsSqlSR.UpdateStatisticsCmdText, MsSqlSR.UpdateStatisticsCmdToolTip, -1, CommandBehaviour.ShortcutLocal);
				commands.AddCommand("UpdateAllStatistics", commandGroup, "Database", MsSqlSR.UpdateAllStatisticsCmdText, null, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);

				// Trigger and constraint commands share the generic EnableNoEllipsis and
				// DisableNoEllipsis texts, so both object kinds show the same wording.
				commands.AddCommand("EnableTrigger", commandGroup, "Database", Devart.SytaTor.DbStringsRes.EnableNoEllipsis, Devart.SytaTor.DbStringsRes.EnableNoEllipsis, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("EnableAllTriggers", commandGroup, "Database", Devart.SytaTor.DbStringsRes.EnableAllTriggers, Devart.SytaTor.DbStringsRes.EnableAllTriggers, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("DisableTrigger", commandGroup, "Database", Devart.SytaTor.DbStringsRes.DisableNoEllipsis, Devart.SytaTor.DbStringsRes.DisableNoEllipsis, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("DisableAllTriggers", commandGroup, "Database", Devart.SytaTor.DbStringsRes.DisableAllTriggers, Devart.SytaTor.DbStringsRes.DisableAllTriggers, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("EnableConstraint", commandGroup, "Database", Devart.SytaTor.DbStringsRes.EnableNoEllipsis, Devart.SytaTor.DbStringsRes.EnableNoEllipsis, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
				commands.AddCommand("DisableConstraint", commandGroup, "Database", Devart.SytaTor.DbStringsRes.DisableNoEllipsis, Devart.SytaTor.DbStringsRes.DisableNoEllipsis, -1, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);

				// Offline and online are ShortcutLocal only. EncryptDatabase is the only command
				// in this block whose numeric value is not -1.
				commands.AddCommand("TakeOffline", commandGroup, "Database", MsSqlSR.TakeDbOfflineCmdText, MsSqlSR.TakeDbOfflineCmdToolTip, -1, CommandBehaviour.ShortcutLocal);
				commands.AddCommand("BringOnline", commandGroup, "Database", MsSqlSR.BringDbOnlineCmdText, MsSqlSR.BringDbOnlineCmdToolTip, -1, CommandBehaviour.ShortcutLocal);
				commands.AddCommand("EncryptDatabase", commandGroup, "Database", MsSqlSR.ManageDatabaseEncryptionCmdText, MsSqlSR.ManageDatabaseEncryptionCmdToolTip, 0x2714, CommandBehaviour.ShortcutLocalAndGlobal | CommandBehaviour.NoPromptUnlessProperties);
			}

			// Attach and detach depend on their own feature and are flagged for both PopupMenu and
			// StandardMenu.
			if (ServiceManager.Features.IsAvailable("SqlServerAttachDetach"))
			{
				commands.AddCommand("AttachDatabase", commandGroup, "Database", MsSqlSR.AttachDatabaseCmdText, MsSqlSR.AttachDatabaseCmdToolTip, 0x2710, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
				commands.AddCommand("DetachDatabase", commandGroup, "Database", MsSqlSR.DetachDatabaseCmdText, MsSqlSR.DetachDatabaseCmdToolTip, 0x2711, CommandBehaviour.PopupMenu | CommandBehaviour.StandardMenu);
			}

			// Registered outside every condition, so the Tasks menu exists even when all the
			// feature-gated blocks are skipped.
			commands.AddCommand("TasksMenu", commandGroup, "Database", MsSqlSR.TasksMenuText, MsSqlSR.TasksMenuText, -1, CommandBehaviour.StandardMenu);

			//Query Profiler Execution Plan
			if (ServiceManager.Features.IsAvailable("QueryProfilerModule"))
			{
				// Registered in the "Document" group with "Sql" as the third argument, not in the
				// caller's group.
				commands.AddCommand("ExecPlan", "Document", "Sql", MsSqlSR.ExecPlanCmdText, MsSqlSR.ExecPlanCmdToolTip, 0x458, CommandBehaviour.ShortcutLocalAndGlobal);
			}
		}
	}
}
