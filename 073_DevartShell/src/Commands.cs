/*
 * Identifier strings for shell commands, grouped by area: help, file, editing, find and replace,
 * view, tools, help menu items, hierarchy navigation, recent files and window layout. Each member
 * is a compile-time constant, so code that registers a command and code that invokes it share the
 * same string. Many values equal their member names, but some do not, and lookups compare the
 * value, not the name.
 */
using System.Diagnostics.CodeAnalysis;

namespace Devart.Shell {
  [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "These names will be used in the documentation and should be aligned with Visual Studio command names.")]
  internal static partial class Commands {
    /// <summary>
    /// Help viewer commands cover opening contents, index and search, showing their results,
    /// stepping between topics and syncing the contents to the current topic. The dynamic help
    /// member's value is "DynamicHelp", which is spelled differently from the member name.
    /// </summary>
    public const string HelpShowContents = "ShowContents";
    public const string HelpShowIndex = "ShowIndex";
    public const string HelpShowSearch = "ShowSearch";
    public const string HelpShowIndexResults = "ShowIndexResults";
    public const string HelpShowSearchResults = "ShowSearchResults";
    public const string HelpPrevTopic = "PrevTopic";
    public const string HelpNextTopic = "NextTopic";
    public const string HelpSyncContents = "SyncContents";
    public const string HelpDymanicHelp = "DynamicHelp";

    /// <summary>
    /// File commands, from creating and opening documents through saving, page and print setup,
    /// printing and exit.
    /// </summary>
    public const string NewFile = "NewFile";
    public const string Open = "Open";
    public const string Close = "Close";
    public const string Save = "Save";
    public const string SaveAs = "SaveAs";
    public const string SaveAll = "SaveAll";
    public const string PageSetup = "PageSetup";
    public const string Print = "Print";
    public const string PrintSetup = "PrintSetup";
    public const string Exit = "Exit";

    /// <summary>
    /// UndoListPopup and RedoListPopup are identifiers separate from Undo and Redo, alongside the
    /// undo and redo list popups named among the command bars.
    /// </summary>
    public const string Cut = "Cut";
    public const string Copy = "Copy";
    public const string CopyCell = "CopyCell";
    public const string Paste = "Paste";
    public const string Delete = "Delete";
    public const string Undo = "Undo";
    public const string Redo = "Redo";
    public const string UndoListPopup = "UndoListPopup";
    public const string RedoListPopup = "RedoListPopup";
    public const string SelectAll = "SelectAll";
    public const string ClearAll = "ClearAll";
    public const string GoToError = "GoToError";

    /// <summary>
    /// Find and replace commands; ReverseIncSearch has the value "IncSearchReverse", so the word
    /// order in the value differs from the member name.
    /// </summary>
    public const string Find = "Find";
    public const string FindNext = "FindNext";
    public const string FindNextSelected = "FindNextSelected";
    public const string IncSearch = "IncSearch";
    public const string ReverseIncSearch = "IncSearchReverse";
    public const string IncSearchFromBegin = "IncSearchFromBegin";
    public const string FindPrevious = "FindPrevious";
    public const string FindPreviousSelected = "FindPreviousSelected";
    public const string Replace = "Replace";
    public const string FindInFiles = "FindInFiles";
    public const string ReplaceInFiles = "ReplaceInFiles";

    /// <summary>
    /// View commands for tool windows, the document outline and document paths.
    /// </summary>
    public const string ShowStartPage = "ShowStartPage";
    public const string ShowOutput = "ShowOutput";
    public const string ShowErrorList = "ShowErrorList";
    public const string ShowProperties = "ShowProperties";
    public const string ShowFindResults = "ShowFindResults";
    public const string ShowDocOutline = "ShowDocOutline";
    public const string SyncDocOutline = "SyncDocOutline";
    public const string ShowHideAdditionalViews = "ShowHideAdditionalViews";
    public const string CopyFullPath = "CopyFullPath";
    public const string OpenContaningFolder = "OpenContaningFolder";
    public const string OpenVisualStudioGalleryLink = "OpenVisualStudioGalleyLink";

    public const string CustomizeUI = "CustomizeUI";
    public const string ResetToolbars = "ResetToolbars";

    /// <summary>
    /// ToolsOptions has the plain value "Options"; the "Tools" part of the name is not in the
    /// string.
    /// </summary>
    public const string ToolsOptions = "Options";
    public const string SettingsWizard = "SettingsWizard";

    public const string SkinMenu = "SkinMenu";

    public const string NewFolder = "NewFolder";
    public const string Rename = "Rename";
    public const string Refresh = "Refresh";
    public const string StopRefresh = "StopRefresh";

    public const string F1Help = "F1Help";
    public const string Feedback = "Feedback";
    public const string SuggestFeature = "SuggestFeature";
    public const string VisitVsGallery = "VisitVsGallery";
    public const string About = "About";
    public const string CheckUpdates = "CheckUpdates";
    public const string ToggleTraceMode = "ToggleTraceMode";
    public const string SendTraceLog = "SendTraceLog";

    /// <summary>
    /// Backward and forward navigation within a hierarchy.
    /// </summary>
    public const string HierarchyNavigationBackward = "HierarchyNavigationBackward";
    public const string HierarchyNavigationForward = "HierarchyNavigationForward";

    public const string Separator = "Separator";
    public const string RecentFilesMenu = "RecentFilesMenu";
    public const string RecentFile = "RecentFile";

    public const string NextDocView = "NextDocView";
    public const string PrevDocView = "PrevDocView";

    /// <summary>
    /// Window layout commands. Several values drop the "Window" prefix of their member names; for
    /// example, WindowDockable is "Dockable" and WindowWindows is "Windows".
    /// </summary>
    public const string HideWindow = "HideWindow";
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
    public const string PinDocument = "PinDocument";
    public const string ResetWindowsLayout = "ResetWindowsLayout";
    public const string WindowWindows = "Windows";
    public const string NoCommands = "NoCommands";
  }
}
