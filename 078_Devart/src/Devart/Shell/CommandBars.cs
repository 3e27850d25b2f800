/*
 * Holds identifiers for command bars: three Guid values for the code, syntax and XML editor
 * context menus, and string names for menus, submenus, popup menus and toolbars. The class has
 * only static fields and no behavior, so it keeps no state and needs no call order.
 */
using System;
using Microsoft.VisualStudio.Shell;

namespace Devart.Shell
{
	/// <summary>
	/// Contains names for commandbars 
	/// </summary>
	internal static class CommandBars
	{
		/// <summary>
		/// Guid parsing ignores braces and letter case, so this equals GuidList.TextEditorPopup;
		/// changing one without the other makes them different values.
		/// </summary>
		public static readonly Guid PopupCodeEditorID = new Guid("{84F96DFF-6A15-4A59-89E5-4C5A184479FE}");

		public static readonly Guid PopupSyntaxEditorID = new Guid("{D99C37A0-46DA-4897-B4F0-36C0C02AB2B0}");

		public static readonly Guid PopupXmlEditorID = new Guid("{28FA5BC3-03B5-4A74-91D8-F5F6218EC19B}");
		/// <summary>
		/// Values need not match the constant names: ToolbarText is "Text", ToolbarDebug is
		/// "Debug", and most main menu names carry a "CR" prefix. Code must compare against these
		/// values, not the identifiers.
		/// </summary>
		public const string ToolbarText = "Text";
		public const string PopupTextEditor = "PopupTextEditor";
		public const string PopupCodeEditor = "PopupCodeEditor";
		public const string PopupSyntaxEditor = "PopupSyntaxEditor";
		public const string MenuEditAdvanced = "EditAdvancedMenu";
		public const string MenuEditBookmarks = "EditBookmarksMenu";
		public const string SubMenuEditBookmarks = "SubEditBookmarksMenu";
		public const string MenuEditOutlining = "EditOutliningMenu";
		public const string SubMenuEditOutlining = "SubEditOutliningMenu";
		public const string MenuEditCodeCompletion = "EditCodeCompletionMenu";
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
		public const string MenuDebug = "CRDebugMenu";
		public const string MenuDebugWindows = "CRDebugWindowsMenu";
		public const string ToolbarDebug = "Debug";

		// Projects

		public const string MenuFileRecentProjects = "MenuFileRecentProjects";
		/// <summary>
		/// These project entries, like MenuFileRecentProjects above, use the constant's own name as
		/// the value, unlike the CR-prefixed menus.
		/// </summary>
		public const string MenuProject = "MenuProject";
		public const string MenuMoveToProject = "MenuMoveToProject";
		public const string ToolbarProject = "ToolbarProject";
	}
}
