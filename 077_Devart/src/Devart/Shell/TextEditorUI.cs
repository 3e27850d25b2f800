/*
 * Registers the text editor's commands with the command service and then builds the menus that
 * show them: a "Text" shortcut menu, popup bars for the text, code and syntax editors, three
 * submenus under the bar named "CREditMenu", and two nested submenus inside the syntax editor
 * popup. Commands are identified by a name plus a category. That lets one registered command be
 * placed on several bars, and lets commands of the "Standard" category (Cut, Copy, Paste,
 * IncSearch) be placed here by name alone. Each bar created in this method is created before the
 * first control that names it as its parent.
 */
using System;
using Devart;

namespace Devart.Shell
{
	/// <summary>
	/// Holds no state; all work goes through the services reached via ServiceManager.
	/// </summary>
	internal static class TextEditorUI
	{
		/// <summary>
		/// Works in a fixed sequence: commands first, then bars and their buttons, so every control
		/// names a command registered above or one from the "Standard" category. Nothing here
		/// guards against a second call, which would issue every AddCommand, AddCommandBar and
		/// AddBarControl again.
		/// </summary>
		internal static void SetupUI()
		{
			// The three service references are read once into locals and used for the rest of the
			// method.
			ICommandService commands = ServiceManager.Commands;
			ICommandBarService commandBars = ServiceManager.CommandBars;
			IUIContextsService uicontexts = ServiceManager.UIContexts;
			// Every command here uses the "TextEditor" category and the "Edit" group, and later
			// AddBarControl calls must pass the same name and category pair to reach it. The
			// integer after the tooltip is -1 for some commands and a distinct value between 200
			// and 218 for others; it is passed through unchanged.
			commands.AddCommand("GotoLine", "TextEditor", "Edit", TextEditorSR.EditGotoCmdText, TextEditorSR.EditGotoCmdTooltip, -1, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("DecreaseIndent", "TextEditor", "Edit", TextEditorSR.EditDecreaseIndentCmdText, TextEditorSR.EditDecreaseIndentCmdToolTip, 208, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("IncreaseIndent", "TextEditor", "Edit", TextEditorSR.EditIncreaseIndentCmdText, TextEditorSR.EditIncreaseIndentCmdToolTip, 209, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("ToggleBookmark", "TextEditor", "Edit", TextEditorSR.EditToggleBookmarkCmdText, TextEditorSR.EditToggleBookmarkCmdToolTip, 200, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("PrevBookmark", "TextEditor", "Edit", TextEditorSR.EditPrevBookmarkCmdText, TextEditorSR.EditPrevBookmarkCmdToolTip, 201, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("NextBookmark", "TextEditor", "Edit", TextEditorSR.EditNextBookmarkCmdText, TextEditorSR.EditNextBookmarkCmdToolTip, 202, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("ClearBookmarks", "TextEditor", "Edit", TextEditorSR.EditClearBookmarksCmdText, TextEditorSR.EditClearBookmarksCmdToolTip, 203, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("MakeUpper", "TextEditor", "Edit", TextEditorSR.EditMakeUpperCmdText, TextEditorSR.EditMakeUpperCmdTooltip, -1, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("MakeLower", "TextEditor", "Edit", TextEditorSR.EditMakeLowerCmdText, TextEditorSR.EditMakeLowerCmdTooltip, -1, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("ViewSpaces", "TextEditor", "Edit", TextEditorSR.EditViewSpacesCmdText, TextEditorSR.EditViewSpacesCmdTooltip, 213, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("WordWrap", "TextEditor", "Edit", TextEditorSR.EditWordWrapCmdText, TextEditorSR.EditWordWrapCmdTooltip, 212, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("ShowLineNumbers", "TextEditor", "Edit", TextEditorSR.ShowLineNumbersCmdText, TextEditorSR.ShowLineNumbersCmdTooltip, 218, CommandBehaviour.UpdateCommandState);
			// The two Menu* commands use AccessOnly and pass the display name as both text and
			// tooltip. They are never placed as buttons; instead the SubEditOutliningMenu and
			// SubEditBookmarksMenu bars below name them, so renaming either command means changing
			// those arguments too.
			commands.AddCommand("MenuEditOutlining", "TextEditor", "Edit", TextEditorSR.EditOutliningBar_DisplayName, TextEditorSR.EditOutliningBar_DisplayName, -1, CommandBehaviour.AccessOnly);
			commands.AddCommand("MenuEditBookmarks", "TextEditor", "Edit", TextEditorSR.EditBookmarksBar_DisplayName, TextEditorSR.EditBookmarksBar_DisplayName, -1, CommandBehaviour.AccessOnly);
			commands.AddCommand("ToggleExpansion", "TextEditor", "Edit", TextEditorSR.EditToggleExpansionCmdText, TextEditorSR.EditToggleExpansionCmdTooltip, -1, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("ToggleAllOutlining", "TextEditor", "Edit", TextEditorSR.EditToggleAllOutliningCmdText, TextEditorSR.EditToggleAllOutliningCmdTooltip, -1, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("StopOutlining", "TextEditor", "Edit", TextEditorSR.EditStopOutliningCmdText, TextEditorSR.EditStopOutliningCmdTooltip, -1, CommandBehaviour.UpdateCommandState);
			commands.AddCommand("StartOutlining", "TextEditor", "Edit", TextEditorSR.EditStartOutliningCmdText, TextEditorSR.EditStartOutliningCmdTooltip, -1, CommandBehaviour.UpdateCommandState);
			// These two commands have no text or tooltip and are not placed on any bar in this
			// method.
			commands.AddCommand("MoveToNavigationBar", "TextEditor", "Edit", null, null, -1, CommandBehaviour.AccessOnly);
			commands.AddCommand("LineCut", "TextEditor", "Edit", null, null, -1, CommandBehaviour.AccessOnly);
			// The font size commands also use AccessOnly but, unlike the two above, carry text and
			// tooltips; none of them is put on a bar here.
			commands.AddCommand("IncrementFontSize", "TextEditor", "Edit", TextEditorSR.EditIncrementFontSizeCmdText, TextEditorSR.EditIncrementFontSizeCmdTooltip, -1, CommandBehaviour.AccessOnly);
			commands.AddCommand("DecrementFontSize", "TextEditor", "Edit", TextEditorSR.EditDecrementFontSizeCmdText, TextEditorSR.EditDecrementFontSizeCmdTooltip, -1, CommandBehaviour.AccessOnly);
			commands.AddCommand("SetDefaultFontSize", "TextEditor", "Edit", TextEditorSR.EditSetDefaultFontSizeCmdText, TextEditorSR.EditSetDefaulFontSizeCmdTooltip, -1, CommandBehaviour.AccessOnly);
			// Binds the "Text" UI context to the "Text" command bar, which is created on the next
			// line.
			uicontexts.BindCommandBar("Text", "Text");
			// Only this bar takes its caption from GlossaryRes. The bars created with Guid.Empty
			// carry no menu id, unlike the code and syntax editor popups further down.
			commandBars.AddCommandBar(CommandBarType.ShortcutMenu, "Text", GlossaryRes.Text, null, 30, false, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.PopupBar, "PopupTextEditor", null, null, -1, false, null, null, Guid.Empty);
			// These three submenus all sit under "CREditMenu". They are passed the rising values
			// 3010, 3020 and 3030 in the same sequence as Advanced, Bookmarks and Outlining.
			commandBars.AddCommandBar(CommandBarType.MenuBar, "EditAdvancedMenu", TextEditorSR.EditAdvancedBar_DisplayName, "CREditMenu", 3010, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.MenuBar, "EditBookmarksMenu", TextEditorSR.EditBookmarksBar_DisplayName, "CREditMenu", 3020, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.MenuBar, "EditOutliningMenu", TextEditorSR.EditOutliningBar_DisplayName, "CREditMenu", 3030, true, null, null, Guid.Empty);
			// Buttons for the "Text" shortcut menu. The indent commands take 1010 and 1020 and the
			// bookmark commands take 2010 to 2040, so a gap in the numbering keeps the two groups
			// apart.
			commandBars.AddBarControl(CommandBarControlType.Button, "DecreaseIndent", "TextEditor", "Text", 1010, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "IncreaseIndent", "TextEditor", "Text", 1020, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "Text", 2010, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "PrevBookmark", "TextEditor", "Text", 2020, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "NextBookmark", "TextEditor", "Text", 2030, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "ClearBookmarks", "TextEditor", "Text", 2040, null, CommandBarItemFlags.None);
			// The plain text popup gets ToggleBookmark at 510, ahead of Cut, Copy and Paste at
			// 1010 to 1030; those three are looked up under the "Standard" category.
			commandBars.AddBarControl(CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "PopupTextEditor", 510, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "Cut", "Standard", "PopupTextEditor", 1010, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "Copy", "Standard", "PopupTextEditor", 1020, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "Paste", "Standard", "PopupTextEditor", 1030, null, CommandBarItemFlags.None);
			// GotoLine is the only text editor command placed directly on "CREditMenu" rather than
			// on one of its submenus.
			commandBars.AddBarControl(CommandBarControlType.Button, "GotoLine", "TextEditor", "CREditMenu", 2020, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "MakeUpper", "TextEditor", "EditAdvancedMenu", 510, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "MakeLower", "TextEditor", "EditAdvancedMenu", 520, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "ViewSpaces", "TextEditor", "EditAdvancedMenu", 530, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "WordWrap", "TextEditor", "EditAdvancedMenu", 540, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "ShowLineNumbers", "TextEditor", "EditAdvancedMenu", 550, null, CommandBarItemFlags.None);
			// IncSearch comes from the "Standard" category but sits among the text editor items of
			// the Advanced submenu, between 550 and 570.
			commandBars.AddBarControl(CommandBarControlType.Button, "IncSearch", "Standard", "EditAdvancedMenu", 560, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "IncreaseIndent", "TextEditor", "EditAdvancedMenu", 570, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "DecreaseIndent", "TextEditor", "EditAdvancedMenu", 580, null, CommandBarItemFlags.None);
			// The four bookmark commands, registered once above, are placed here again and again
			// in SubEditBookmarksMenu, each time at 510 to 540.
			commandBars.AddBarControl(CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "EditBookmarksMenu", 510, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "PrevBookmark", "TextEditor", "EditBookmarksMenu", 520, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "NextBookmark", "TextEditor", "EditBookmarksMenu", 530, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "ClearBookmarks", "TextEditor", "EditBookmarksMenu", 540, null, CommandBarItemFlags.None);
			// The outlining commands follow the same 510 to 540 pattern in the Outlining submenu
			// and again in SubEditOutliningMenu.
			commandBars.AddBarControl(CommandBarControlType.Button, "ToggleExpansion", "TextEditor", "EditOutliningMenu", 510, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "ToggleAllOutlining", "TextEditor", "EditOutliningMenu", 520, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "StopOutlining", "TextEditor", "EditOutliningMenu", 530, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "StartOutlining", "TextEditor", "EditOutliningMenu", 540, null, CommandBarItemFlags.None);
			// Unlike the earlier bars, the code editor popup is created with
			// Constants.CodeEditorMenuId instead of Guid.Empty. Its Cut, Copy and Paste use 110 to
			// 130 rather than 1010 to 1030.
			commandBars.AddCommandBar(CommandBarType.PopupBar, "PopupCodeEditor", null, null, -1, false, null, null, Constants.CodeEditorMenuId);
			commandBars.AddBarControl(CommandBarControlType.Button, "Cut", "Standard", "PopupCodeEditor", 110, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "Copy", "Standard", "PopupCodeEditor", 120, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "Paste", "Standard", "PopupCodeEditor", 130, null, CommandBarItemFlags.None);
			// The syntax editor popup gets its own id from Constants.SyntaxEditorMenuId. Besides
			// the clipboard items, it holds the WordWrap and ShowLineNumbers toggles and two
			// nested submenus.
			commandBars.AddCommandBar(CommandBarType.PopupBar, "PopupSyntaxEditor", null, null, -1, false, null, null, Constants.SyntaxEditorMenuId);
			commandBars.AddBarControl(CommandBarControlType.Button, "Cut", "Standard", "PopupSyntaxEditor", 1010, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "Copy", "Standard", "PopupSyntaxEditor", 1020, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "Paste", "Standard", "PopupSyntaxEditor", 1030, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "WordWrap", "TextEditor", "PopupSyntaxEditor", 1110, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "ShowLineNumbers", "TextEditor", "PopupSyntaxEditor", 1110, null, CommandBarItemFlags.None);
			// The extra name and category arguments point these nested submenus at the AccessOnly
			// commands MenuEditOutlining and MenuEditBookmarks. Both pass default(Guid), which
			// equals Guid.Empty.
			commandBars.AddCommandBar(CommandBarType.MenuBar, "SubEditOutliningMenu", TextEditorSR.EditOutliningBar_DisplayName, "PopupSyntaxEditor", 2010, true, "MenuEditOutlining", "TextEditor", default(Guid));
			commandBars.AddCommandBar(CommandBarType.MenuBar, "SubEditBookmarksMenu", TextEditorSR.EditBookmarksBar_DisplayName, "PopupSyntaxEditor", 2110, true, "MenuEditBookmarks", "TextEditor", default(Guid));
			// These buttons target the two nested submenus, which are created on the lines just
			// above them.
			commandBars.AddBarControl(CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "SubEditBookmarksMenu", 510, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "PrevBookmark", "TextEditor", "SubEditBookmarksMenu", 520, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "NextBookmark", "TextEditor", "SubEditBookmarksMenu", 530, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "ClearBookmarks", "TextEditor", "SubEditBookmarksMenu", 540, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "ToggleExpansion", "TextEditor", "SubEditOutliningMenu", 510, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "ToggleAllOutlining", "TextEditor", "SubEditOutliningMenu", 520, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "StopOutlining", "TextEditor", "SubEditOutliningMenu", 530, null, CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button, "StartOutlining", "TextEditor", "SubEditOutliningMenu", 540, null, CommandBarItemFlags.None);
		}
	}
}
