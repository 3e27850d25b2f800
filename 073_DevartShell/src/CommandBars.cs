/*
 * Names of the shell's menus, submenus, context popups and the standard toolbar, kept as string
 * constants so code refers to each bar by one shared identifier.
 */
namespace Devart.Shell {
  internal static partial class CommandBars {
    /// <summary>
    /// Menu entries carry a "CR" prefix in their values, which differ from the member names, while
    /// the popup and toolbar values below repeat their member names exactly.
    /// </summary>
    public const string MenuMain = "CRMainMenu";
    public const string MenuFile = "CRFileMenu";
    public const string MenuFileNew = "CRFileNew";
    public const string MenuFileRecentFiles = "CRRecentFilesMenu";
    public const string MenuEdit = "CREditMenu";
    public const string MenuEditFindReplace = "CRFindReplaceMenu";
    public const string MenuHelp = "CRHelpMenu";
    public const string MenuTools = "CRToolsMenu";
    public const string MenuView = "CRViewMenu";
    public const string MenuViewOtherWindows = "CRViewOtherWindowsMenu";
    public const string MenuViewToolbars = "CRViewToolbarsMenu";
    public const string MenuWindow = "CRWindowMenu";
    public const string MenuSkins = "CRSkinsMenu";

    public const string PopupDocumentWindow = "PopupDocumentWindow";
    public const string PopupPlainTextEditor = "PopupPlainTextEditor";
    public const string PopupRecentFiles = "PopupRecentFiles";
    public const string PopupRedoList = "PopupRedoList";
    public const string PopupToolWindow = "PopupToolWindow";
    public const string PopupUndoList = "PopupUndoList";

    public const string ToolbarStandard = "ToolbarStandard";
  }
}
