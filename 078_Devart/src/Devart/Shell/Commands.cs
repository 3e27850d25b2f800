/*
 * String identifiers for shell commands, kept as constants so callers name a command in code
 * rather than with a literal. Section comments group them into project, text editor, standard,
 * debug and a second project set. The string value is the identifier itself and often differs from
 * the constant name, so anything that stores or matches commands by string depends on the value,
 * not the name. Two constants can share one value, as the two add-folder entries do.
 */
namespace Devart.Shell {
	/// <summary>
	/// Static holder only; the members are compile-time strings, so no instance or initialization
	/// order is involved.
	/// </summary>
	internal static class Commands {
		// ----------------- RARELY USED COMMANDS ------------
		// Project
		public const string ProjectUnload = "ProjectUnload";
		public const string ProjectReload = "ProjectReload";
		public const string ProjectSetAsStartup = "ProjectSetAsStartup";
		// -------------- THE END ----------------------

		// TextEditor
		public const string GotoLine = "GotoLine";
		public const string MakeUpper = "MakeUpper";
		public const string MakeLower = "MakeLower";
		public const string ViewSpaces = "ViewSpaces";
		public const string WordWrap = "WordWrap";
		/// <summary>
		/// The names are abbreviated, but the values spell out DecreaseIndent and IncreaseIndent in
		/// full.
		/// </summary>
		public const string DecIndent = "DecreaseIndent";
		public const string IncIndent = "IncreaseIndent";
		public const string ToggleBookmark = "ToggleBookmark";
		public const string PrevBookmark = "PrevBookmark";
		public const string NextBookmark = "NextBookmark";
		public const string ClearBookmarks = "ClearBookmarks";
		public const string MenuEditOutlining = "MenuEditOutlining";
		public const string MenuEditBookmarks = "MenuEditBookmarks";
		public const string ToggleExpansion = "ToggleExpansion";
		public const string ToggleAllOutlining = "ToggleAllOutlining";
		public const string StopOutlining = "StopOutlining";
		public const string StartOutlining = "StartOutlining";
		public const string ImmediateReparse = "ImmediateReparse";
		public const string MoveToNavigationBar = "MoveToNavigationBar";
		/// <summary>
		/// The value is the same string as the Options.ShowLineNumbers key, though the two classes
		/// are separate constant sets.
		/// </summary>
		public const string ShowLineNumbers = "ShowLineNumbers";

		// Standard
		public const string NewFile = "NewFile";
		public const string Open = "Open";
		public const string Close = "Close";
		public const string Save = "Save";
		public const string SaveAs = "SaveAs";
		public const string SaveAll = "SaveAll";
		public const string PageSetup = "PageSetup";
		public const string Print = "Print";
		public const string Exit = "Exit";
		public const string Cut = "Cut";
		public const string Copy = "Copy";
		public const string Paste = "Paste";
		public const string Delete = "Delete";
		public const string Undo = "Undo";
		public const string Redo = "Redo";
		public const string UndoListPopup = "UndoListPopup";
		public const string RedoListPopup = "RedoListPopup";
		public const string SelectAll = "SelectAll";
		public const string ClearAll = "ClearAll";
		public const string GoToError = "GoToError";
		public const string Find = "Find";
		public const string FindNext = "FindNext";
		public const string FindNextSelected = "FindNextSelected";
		public const string IncSearch = "IncSearch";
		/// <summary>
		/// The value reverses the word order of the constant name: IncSearchReverse.
		/// </summary>
		public const string ReverseIncSearch = "IncSearchReverse";
		public const string IncSearchFromBegin = "IncSearchFromBegin";
		public const string FindPrevious = "FindPrevious";
		public const string FindPreviousSelected = "FindPreviousSelected";
		public const string Replace = "Replace";
		public const string FindInFiles = "FindInFiles";
		public const string ReplaceInFiles = "ReplaceInFiles";
		public const string ShowStartPage = "ShowStartPage";
		public const string ShowOutput = "ShowOutput";
		public const string ShowErrorList = "ShowErrorList";
		public const string ShowProperties = "ShowProperties";
		public const string ShowFindResults = "ShowFindResults";
		public const string ShowDocOutline = "ShowDocOutline";
		public const string SyncDocOutline = "SyncDocOutline";
		public const string CopyFullPath = "CopyFullPath";
		public const string OpenContaningFolder = "OpenContaningFolder";
		public const string CustomizeUI = "CustomizeUI";
		public const string ResetToolbars = "ResetToolbars";
		/// <summary>
		/// The value is just Options, without the Tools prefix of the constant name.
		/// </summary>
		public const string ToolsOptions = "Options";
		public const string SettingsWizard = "SettingsWizard";
		public const string SkinMenu = "SkinMenu";
		public const string SkinSilver = "SkinSilver";
		public const string SkinBlue = "SkinBlue";
		public const string SkinBlack = "SkinBlack";
		public const string SkinWindowsSeven = "SkinWindowsSeven";
		public const string SkinOldStyle = "SkinOldStyle";
		/// <summary>
		/// Same value as ProjectAddFolder further down, so both constants name one identifier.
		/// </summary>
		public const string AddFolder = "AddFolder";
		public const string Rename = "Rename";
		public const string Refresh = "Refresh";
		public const string StopRefresh = "StopRefresh";
		public const string F1Help = "F1Help";
		public const string Feedback = "Feedback";
		public const string SuggestFeature = "SuggestFeature";
		public const string About = "About";
		public const string CheckUpdates = "CheckUpdates";
		public const string HierarchyNavigationBackward = "HierarchyNavigationBackward";
		public const string HierarchyNavigationForward = "HierarchyNavigationForward";
		/// <summary>
		/// RecentFilesMenu and RecentFile are distinct values that differ only by the suffix, so
		/// using one where the other is meant still compiles; RecentProjectsMenu and RecentProject
		/// below follow the same pattern.
		/// </summary>
		public const string RecentFilesMenu = "RecentFilesMenu";
		public const string RecentFile = "RecentFile";
		public const string RecentWindow = "RecentWindow";
		public const string NextDocument = "NextDocument";
		public const string NextDocView = "NextDocView";
		public const string PrevDocument = "PrevDocument";
		public const string PrevDocView = "PrevDocView";
		public const string HideWindow = "HideWindow";
		/// <summary>
		/// The window-layout constants drop the Window prefix in their values; for example,
		/// WindowDockable is Dockable and WindowNewHorizontalGroup is NewHorizontalGroup.
		/// </summary>
		public const string WindowDockable = "Dockable";
		public const string WindowTabbed = "Tabbed";
		public const string WindowAutoHide = "AutoHide";
		public const string WindowAutoHideAll = "AutoHideAll";
		public const string WindowProminent = "Prominent";
		public const string WindowRebalance = "Rebalance";
		public const string WindowNewHorizontalGroup = "NewHorizontalGroup";
		public const string WindowNewVerticalGroup = "NewVerticalGroup";
		public const string WindowNextGroup = "NextGroup";
		public const string WindowPreviousGroup = "PreviousGroup";
		public const string CloseAllWindows = "CloseAllWindows";
		public const string CloseAllButThis = "CloseAllButThis";
		public const string ResetWindowsLayout = "ResetWindowsLayout";
		public const string WindowWindows = "Windows";
		public const string NoCommands = "NoCommands";

		// Debug
		public const string Debug = "Debug";
		/// <summary>
		/// The debug commands mostly drop the Debug prefix in their values: DebugRun is Run and
		/// DebugStepInto is StepInto. Debug, just above, equals CommandCategories.Debug.
		/// </summary>
		public const string DebugRun = "Run";
		public const string DebugStop = "Stop";
		public const string DebugBreak = "Break";
		public const string RunToCursor = "RunToCursor";
		public const string DebugStepInto = "StepInto";
		public const string DebugStepOver = "StepOver";
		public const string DebugStepOut = "StepOut";
		public const string DebugRestart = "Restart";
		public const string ShowCallStack = "ShowCallStack";
		public const string ShowWatches = "ShowWatches";
		public const string ShowBreakpoints = "ShowBreakpoints";
		public const string AddWatch = "AddWatch";
		public const string InsertBreakpoint = "InsertBreakpoint";
		public const string ToggleBreakpoint = "ToggleBreakpoint";
		public const string DeleteBreakpoints = "DeleteBreakpoints";

		// Project
		public const string ShowProjectManager = "ShowProjectManager";
		public const string ShowObjectView = "ShowObjectView";
		public const string OpenProject = "OpenProject";
		public const string CloseProject = "CloseProject";
		public const string MenuMoveToProject = "MenuMoveToProject";
		public const string MoveToProjectItem = "MoveToProjectItem";
		public const string ProjectItemOpen = "ProjectItemOpen";
		/// <summary>
		/// The value AddFolder equals the standard AddFolder constant above; the next entries also
		/// drop the Project prefix, as in ProjectExclude being Exclude.
		/// </summary>
		public const string ProjectAddFolder = "AddFolder";
		public const string ProjectAddNewFile = "AddNewFile";
		public const string ProjectAddExFile = "AddExFile";
		public const string ProjectExclude = "Exclude";
		public const string ProjectCfgCombo = "ProjectCfgCombo";
		/// <summary>
		/// The value ConfigurationManager expands the abbreviated Cfg in the constant name.
		/// </summary>
		public const string ProjectCfgManager = "ConfigurationManager";
		public const string ProjectBuildOrder = "BuildOrder";
		/// <summary>
		/// Word order flips between name and value here (ProjectBuild is BuildProject), while
		/// ProjectCancelBuild and ProjectDeploy simply drop the Project prefix.
		/// </summary>
		public const string ProjectBuild = "BuildProject";
		public const string ProjectCancelBuild = "CancelBuild";
		public const string ProjectDeploy = "Deploy";
		public const string ProjectCancelDeploy = "CancelDeploy";
		public const string ProjectProperties = "ProjectProperties";
		public const string RecentProjectsMenu = "RecentProjectsMenu";
		public const string RecentProject = "RecentProject";
		public const string SortAlphabetically = "SortAlphabetically";
		public const string SortByObjectType = "SortByObjectType";
		public const string GroupByObjectType = "GroupByObjectType";
		public const string ViewFileInProjectExplorer = "ViewFileInProjectExplorer";
	}
}
