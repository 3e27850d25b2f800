/*
 * Registers the SQL editor's commands, UI contexts and command bars with the shell in one pass. It
 * uses the command, command bar and UI context services from ServiceManager. Commands are added by
 * name under the "Document" group with a context such as "Sql", "Document" or "Profiler", and the
 * bars then place those names as controls at numeric positions. The IDE type reported by the shell
 * changes the CRSqlMenu parent and width, and decides whether the "Text" bar is tied to the SQL
 * contexts. A shell option decides whether the database selector combo box is placed.
 */
using System;
using Devart.SytaTor;
using Devart.Shell;


/// <summary>
/// Holds only the static registration routine and keeps no state between calls.
/// </summary>
internal sealed class CommandBarSetup
{
	/// <summary>
	/// Private, so no instance can be created.
	/// </summary>
	private CommandBarSetup()
		: base()
	{
	}
	/// <summary>
	/// The SQL, CRSqlMenu, Parameters and PopupQueryProfiler bars are each created with
	/// AddCommandBar before this method places any control on them.
	/// </summary>
	internal static void RegisterCommandsAndBars()
	{
		// The IDE type is read once into two flags. VS2005 skips the Text bar visibility rules
		// below, and Borland Studio changes the CRSqlMenu parent and width.
		bool isVs2005 = (ServiceManager.Shell.IdeType == IdeType.VisualStudio2005);
		bool isBorlandStudio = (ServiceManager.Shell.IdeType == IdeType.BorlandStudio);
		ICommandService commands = ServiceManager.Commands;
		ICommandBarService commandBars = ServiceManager.CommandBars;
		#region Commands
		#region Document context menus
		#region Sql context menu
		#region Commands of Sql context menus
		// Each command is keyed by its name and the "Document" group, which later AddBarControl
		// calls repeat to place it. The third argument names the UI context, and the behaviour
		// flags are passed through as given.
		commands.AddCommand("CreateReport", "Document", "Sql", CommonServicesSR.CreateDataReportCmdText,
			CommonServicesSR.CreateDataReportCmdToolTip,
			1024, CommandBehaviour.ExtendedControl);
		// The database selector is the only command here with an empty context and the Combo flag.
		// It becomes a combo box only if the DbSelectorEnabled option allows it further down.
		commands.AddCommand("DatabaseSelector", "Document", string.Empty, CommonServicesSR.DatabaseSelectorCmdText,
			CommonServicesSR.DatabaseSelectorCmdToolTip,
			-1, CommandBehaviour.AutoCheck | CommandBehaviour.Combo);
		commands.AddCommand("Execute", "Document", "Sql", CommonServicesSR.ExecuteCmdText,
			CommonServicesSR.ExecuteCmdToolTip,
			1306, CommandBehaviour.ExtendedControl);
		commands.AddCommand("StopExecution", "Document", "Sql", CommonServicesSR.StopExecutionCmdText,
			CommonServicesSR.StopExecutionCmdToolTip,
			1307, CommandBehaviour.ExtendedControl);
		commands.AddCommand("Parameters", "Document", "Sql", CommonServicesSR.ParametersCmdText,
			CommonServicesSR.ParametersCmdToolTip,
			1332, CommandBehaviour.ExtendedControl);
		commands.AddCommand("RedirectDataToOutput", "Document", "Sql", CommonServicesSR.TextViewCmdText,
			CommonServicesSR.TextViewCmdToolTip,
			1008, CommandBehaviour.ExtendedControl);
		commands.AddCommand("Previous", "Document", "Sql", CommonServicesSR.PrevCmdText,
			CommonServicesSR.PrevCmdToolTip,
			1313, CommandBehaviour.ExtendedControl);
		commands.AddCommand("Next", "Document", "Sql", CommonServicesSR.NextCmdText,
			CommonServicesSR.NextCmdToolTip,
			1312, CommandBehaviour.ExtendedControl);
		commands.AddCommand("History", "Document", "Sql", CommonServicesSR.HistoryCmdText,
			CommonServicesSR.HistoryCmdToolTip,
			1303, CommandBehaviour.ExtendedControl);
		commands.AddCommand("ExecuteSelection", "Document", "Sql", CommonServicesSR.ExecuteSelectionCmdText,
			CommonServicesSR.ExecuteSelectionCmdToolTip,
			-1, CommandBehaviour.ExtendedControl | CommandBehaviour.ClientCommand);
		// ScriptChanges and its two variants, UpdateDatabase and RefreshDbObject use "Document"
		// rather than "Sql" as context, and only ScriptChanges carries DocumentCommand. None of
		// them is placed on a bar in this method.
		commands.AddCommand("ScriptChanges", "Document", "Document", CommonServicesSR.ScriptChangesCmdText,
			CommonServicesSR.ScriptChangesCmdTooltip,
			1348, CommandBehaviour.ExtendedControl | CommandBehaviour.DocumentCommand);
		commands.AddCommand("ScriptChangesToClipboard", "Document", "Document", CommonServicesSR.ScriptChangesToClipboardCmdText,
			CommonServicesSR.ScriptChangesToClipboardCmdTooltip,
			1349, CommandBehaviour.ExtendedControl);
		commands.AddCommand("ScriptChangesToQuery", "Document", "Document", CommonServicesSR.ScriptChangesToQueryCmdText,
			CommonServicesSR.ScriptChangesToQueryCmdTooltip,
			1350, CommandBehaviour.ExtendedControl);
		commands.AddCommand("UpdateDatabase", "Document", "Document", CommonServicesSR.UpdateDatabaseCmdText,
			CommonServicesSR.UpdateDatabaseCmdTooltip,
			1347, CommandBehaviour.ExtendedControl);
		commands.AddCommand("RefreshDbObject", "Document", "Document", CommonServicesSR.RefreshDbObjectCmdText,
			CommonServicesSR.RefreshDbObjectCmdTooltip,
			53, CommandBehaviour.ExtendedControl);
		commands.AddCommand("ExecuteCurrent", "Document", "Sql", CommonServicesSR.ExecuteCurrentCmdText,
			CommonServicesSR.ExecuteCurrentCmdToolTip,
			1336, CommandBehaviour.ExtendedControl | CommandBehaviour.ClientCommand);
		// Options and ExecutionOptions pass an empty tooltip and no ExtendedControl flag. Both go
		// on PopupCodeEditor, and Options is also placed on the profiler history bar.
		commands.AddCommand("Options", "Document", "Sql", CommonServicesSR.OptionsCmdText,
			string.Empty,
			20, CommandBehaviour.ClientCommand);
		commands.AddCommand("ExecutionOptions", "Document", "Sql", CommonServicesSR.ExecutionOptionsCmdText,
			string.Empty,
			20, CommandBehaviour.ClientCommand);
		#endregion Commands of Sql context menus
		// The Sql context is registered before the SetCommandBarAutoVisibility calls that name it.
		IUIContextsService contexts = ServiceManager.GetService<IUIContextsService>();
		contexts.RegisterUIContext("Sql", TableContexts.k);
		// Binds each bar to a context so the shell can show it automatically: the SQL context menu
		// is bound to both Sql and Code, while CRSqlMenu is bound only to Sql.
		contexts.SetCommandBarAutoVisibility("SQL", "Sql");
		contexts.SetCommandBarAutoVisibility("SQL", "Code");
		contexts.SetCommandBarAutoVisibility("CRSqlMenu", "Sql");
		// Under VS2005 the Text bar is not bound to any of these three contexts.
		if (!isVs2005)
		{
			contexts.SetCommandBarAutoVisibility("Text", "Sql");
			contexts.SetCommandBarAutoVisibility("Text", "Code");
			contexts.SetCommandBarAutoVisibility("Text", "CodeObject");
		}
		#endregion Sql context menu
		#endregion Document context menus
		#region Main Menu
		// By default CRSqlMenu is parented to CRMainMenu with width 560. Under Borland Studio it
		// gets a null parent and width 70.
		string mainPopupMenu = "CRMainMenu";
		int crMenuWidth = 560;
		if (isBorlandStudio)
		{
			mainPopupMenu = null;
			crMenuWidth = 70;
		}
		int EditorContextMenuWidth = 148;
		#endregion Main Menu
		#region Command bars
		// Creates the SQL editor context menu with a null parent. The trailing null, null and
		// Guid.Empty arguments are the same for every bar created here.
		commandBars.AddCommandBar(CommandBarType.ContextMenu, "SQL", GlossaryRes.Sql, null, EditorContextMenuWidth, false,
			null, null, Guid.Empty);
		commandBars.AddCommandBar(CommandBarType.MenuBar, "CRSqlMenu", CommonServicesSR.SqlMenu, mainPopupMenu, crMenuWidth, false,
			null, null, Guid.Empty);

		// BeginGroup is set only on Execute, and the rest pass null flags. Execute (510),
		// ExecuteCurrent (520) and StopExecution (540) sit together, Parameters and output
		// redirect sit at 720 and 730, and Previous, Next and History sit at 1010 to 1030.
		commandBars.AddBarControl(CommandBarControlType.Button, "Execute", "Document",
			"SQL", 510, CommandBarItemFlags.BeginGroup);
		commandBars.AddBarControl(CommandBarControlType.Button, "ExecuteCurrent", "Document",
			"SQL", 520, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "StopExecution", "Document",
			"SQL", 540, null);
		// FormatCurrentStatement belongs to the "Language" group, not "Document", so it is not
		// among the commands added in this method.
		commandBars.AddBarControl(CommandBarControlType.Button, "FormatCurrentStatement", "Language",
			"SQL", 710, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Parameters", "Document",
			"SQL", 720, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "RedirectDataToOutput", "Document",
			"SQL", 730, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Previous", "Document",
			"SQL", 1010, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Next", "Document",
			"SQL", 1020, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "History", "Document",
			"SQL", 1030, null);
		// IsOptionSupported is checked first and && short-circuits, so GetValue is read only for a
		// supported option. The (bool) cast expects the stored value to be a bool.
		IOptionGroup shellOptions = ServiceManager.Options.GetOptionGroup("Shell");
		if (shellOptions.IsOptionSupported("DbSelectorEnabled")
			&& (bool)shellOptions.GetValue("DbSelectorEnabled"))
		{
			// Position 0 is below every other position used on the SQL bar. The width argument is
			// 150.
			commandBars.AddBarComboBox(CommandBarControlType.ComboBox, "DatabaseSelector", "Document",
				"SQL", 0, 150, true);
		}
		// PopupCodeEditor receives controls here but is not created by this method.
		commandBars.AddBarControl(CommandBarControlType.Button, "ExecutionOptions", "Document",
			"PopupCodeEditor", 3600, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Options", "Document",
			"PopupCodeEditor", 3650, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ProfileMode", "Document",
			"SQL", 1510, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ExecPlan", "Document",
			"SQL", 1505, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "CreateReport", "Document",
			"SQL", 1520, null);
		//Cr* menus
		commandBars.AddBarControl(CommandBarControlType.Button, "Execute", "Document",
			"CRSqlMenu", 510, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ExecuteSelection", "Document",
			"CRSqlMenu", 520, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ExecuteCurrent", "Document",
			"CRSqlMenu", 530, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "StopExecution", "Document",
			"CRSqlMenu", 540, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Parameters", "Document",
			"CRSqlMenu", 610, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "RedirectDataToOutput", "Document",
			"CRSqlMenu", 620, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Previous", "Document",
			"CRSqlMenu", 1010, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Next", "Document",
			"CRSqlMenu", 1020, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "History", "Document",
			"CRSqlMenu", 1030, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ProfileMode", "Document",
			"CRSqlMenu", 1510, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ExecPlan", "Document",
			"CRSqlMenu", 1510, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "CreateReport", "Document",
			"CRSqlMenu", 1520, null);

		// Execute and StopExecution also go on the Query and CRQueryMenu bars at the same
		// positions, 210 and 215, with BeginGroup only on Query.
		commandBars.AddBarControl(CommandBarControlType.Button, "Execute", "Document",
			"Query", 210, CommandBarItemFlags.BeginGroup);
		commandBars.AddBarControl(CommandBarControlType.Button, "Execute", "Document",
			"CRQueryMenu", 210, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "StopExecution", "Document",
			"Query", 215, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "StopExecution", "Document",
			"CRQueryMenu", 215, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ExecuteSelection", "Document",
			"PopupCodeEditor", 1010, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ExecuteCurrent", "Document",
			"PopupCodeEditor", 1011, null);

		// Design and InsertSql are registered and then placed in PopupCodeEditor at 1510 and 1520,
		// after ExecuteSelection and ExecuteCurrent at 1010 and 1011.
		commands.AddCommand("Design", "Document", "Sql", CommonServicesSR.DesignSqlCmdText,
			CommonServicesSR.DesignSqlCmdToolTip, -1, CommandBehaviour.ExtendedControl | CommandBehaviour.ClientCommand);
		commands.AddCommand("InsertSql", "Document", "Sql", CommonServicesSR.InsertSqlCmdText,
			CommonServicesSR.InsertSqlCmdToolTip, -1, CommandBehaviour.ExtendedControl | CommandBehaviour.ClientCommand);
		commandBars.AddBarControl(CommandBarControlType.Button, "Design", "Document",
			"PopupCodeEditor", 1510, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "InsertSql", "Document",
			"PopupCodeEditor", 1520, null);

		// Four commands that edit the parameter list. They are placed below on the Parameters tool
		// window toolbar.
		commands.AddCommand("AddParameter", "Document", "Sql", CommonServicesSR.AddParameterCmdText,
			 CommonServicesSR.AddParameterCmdToolTip, 1346, CommandBehaviour.ExtendedControl);
		commands.AddCommand("DeleteParameter", "Document", "Sql", CommonServicesSR.RemoveParameterCmdText,
			 CommonServicesSR.RemoveParameterCmdToolTip, 9, CommandBehaviour.ExtendedControl);
		commands.AddCommand("MoveUpParameter", "Document", "Sql", CommonServicesSR.MoveUpParameterCmdText,
			CommonServicesSR.MoveUpParameterCmdToolTip, 67, CommandBehaviour.ExtendedControl);
		commands.AddCommand("MoveDownParameter", "Document", "Sql", CommonServicesSR.MoveDownParameterCmdText,
			 CommonServicesSR.MoveDownParameterCmdToolTip, 66, CommandBehaviour.ExtendedControl);

		// A tool window toolbar named Parameters, with a null caption and width 0. It shares its
		// name with the Parameters command but is a separate bar.
		commandBars.AddCommandBar(CommandBarType.ToolWindowToolbar, "Parameters", null, null, 0, false,
			null, null, Guid.Empty);
		commandBars.AddBarControl(CommandBarControlType.Button, "AddParameter", "Document",
			"Parameters", 510, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "DeleteParameter", "Document",
			"Parameters", 520, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "MoveUpParameter", "Document",
			"Parameters", 1010, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "MoveDownParameter", "Document",
			"Parameters", 1020, null);

		commands.AddCommand("ExecPlan", "Document", "Sql", CommonServicesSR.ExecPlanCmdText,
			CommonServicesSR.ExecPlanCmdToolTip, 1345, CommandBehaviour.ExtendedControl);

		#region Profiler
		#region Sql menu

		commands.AddCommand("ProfileMode", "Document", "Sql", CommonServicesSR.SqlProfilingModeCmdText,
			CommonServicesSR.SqlProfilingModeCmdToolTip, 2801, CommandBehaviour.ExtendedControl);

		#endregion Sql menu

		#region History Profiler
#region Commands

		// The Profiler context is registered before the three profiler history commands that name
		// it.
		contexts.RegisterUIContext("Profiler", TableContexts.l);

		commands.AddCommand("ProfilerGetNewResults", "Document", "Profiler", CommonServicesSR.ProfilerHistoryGetNewResultsCmdText,
			CommonServicesSR.ProfilerHistoryGetNewResultsCmdToolTip, 2804, CommandBehaviour.ClientCommand);
		commands.AddCommand("ProfilerEditNodeLabel", "Document", "Profiler", CommonServicesSR.ProfilerHistoryEditLabelCmdText,
			CommonServicesSR.ProfilerHistoryEditLabelCmdToolTip, -1, CommandBehaviour.ClientCommand);
		commands.AddCommand("ProfilerRemoveAllHistoryResults", "Document", "Profiler", CommonServicesSR.ProfilerHistoryRemoveAllCmdText,
			CommonServicesSR.ProfilerHistoryRemoveAllCmdToolTip, 63, CommandBehaviour.ClientCommand);

		#endregion Commands

#region ContextMenu

		// Toolbar for the profiler history window. Besides its own commands, it reuses SelectAll,
		// Copy, Delete and Print from the "Standard" group and the Options command from
		// "Document".
		commandBars.AddCommandBar(CommandBarType.ToolWindowToolbar, "PopupQueryProfiler", CommonServicesSR.ProfilerHistoryMenu, null,
			0, false, null, null, Guid.Empty);
		commandBars.AddBarControl(CommandBarControlType.Button, "ProfilerGetNewResults", "Document",
			"PopupQueryProfiler", 510, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ProfilerCompareHistroryResults", "Document",
			"PopupQueryProfiler", 520, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ProfilerEditNodeLabel", "Document",
			"PopupQueryProfiler", 530, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "SelectAll", "Standard",
			"PopupQueryProfiler", 610, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Copy", "Standard",
			"PopupQueryProfiler", 620, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Delete", "Standard",
			"PopupQueryProfiler", 710, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ProfilerRemoveAllHistoryResults", "Document",
			"PopupQueryProfiler", 720, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Print", "Standard",
			"PopupQueryProfiler", 810, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Options", "Document",
			"PopupQueryProfiler", 820, null);

#endregion ContextMenu
		#endregion History Profiler

		#endregion Profiler
		#endregion Command bars
		#endregion Commands
	}
}
