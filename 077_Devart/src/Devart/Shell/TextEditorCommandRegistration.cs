/*
 * Registers the text editor's commands with the shell command service, then builds the toolbar,
 * shortcut menus and Edit submenus that show them. Register takes the command, command bar and UI
 * context services from ServiceManager and works in three stages. First every command is added
 * under the "TextEditor" group. Then the bars are created. Then buttons are placed on those bars,
 * each named by command name and group string. Buttons also reuse Cut, Copy, Paste and IncSearch
 * from the "Standard" group, which this method does not add. The calls are ordered so each bar is
 * created before any control names it as its bar.
 */
using System;

namespace Devart.Shell
{
  /// <summary> Registers text editor commands and command bars </summary>
  internal static class TextEditorCommandRegistration
  {
    internal static void Register()
    {
      // Each service is read once into a local and none is checked for null, so ServiceManager
      // must already supply all three when Register runs.
      ICommandService commands = ServiceManager.Commands;
      ICommandBarService commandBars = ServiceManager.CommandBars;
      IUIContextsService uiContexts = ServiceManager.UIContexts;
      // text editor
      commands.AddCommand( "GotoLine", "TextEditor", "Edit",
                    TextEditorSR.EditGotoCmdText, TextEditorSR.EditGotoCmdTooltip, -1, CommandBehaviour.AsyncCommand );
      // GotoLine passes -1 as the sixth argument, while the indent and bookmark commands pass
      // numbers. Every command later placed on the Text toolbar is one that passes such a number.
      // The AddBarControl calls below name commands by these exact name and group strings, so a
      // rename here must be repeated there.
      commands.AddCommand( "DecreaseIndent", "TextEditor", "Edit",
                    TextEditorSR.EditDecreaseIndentCmdText, TextEditorSR.EditDecreaseIndentCmdToolTip,
                    208, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "IncreaseIndent", "TextEditor", "Edit",
                    TextEditorSR.EditIncreaseIndentCmdText, TextEditorSR.EditIncreaseIndentCmdToolTip,
                    209, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "ToggleBookmark", "TextEditor", "Edit",
                    TextEditorSR.EditToggleBookmarkCmdText, TextEditorSR.EditToggleBookmarkCmdToolTip,
                    200, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "PrevBookmark", "TextEditor", "Edit",
                    TextEditorSR.EditPrevBookmarkCmdText, TextEditorSR.EditPrevBookmarkCmdToolTip,
                    201, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "NextBookmark", "TextEditor", "Edit",
                    TextEditorSR.EditNextBookmarkCmdText, TextEditorSR.EditNextBookmarkCmdToolTip,
                    202, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "ClearBookmarks", "TextEditor", "Edit",
                    TextEditorSR.EditClearBookmarksCmdText, TextEditorSR.EditClearBookmarksCmdToolTip,
                    203, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "MakeUpper", "TextEditor", "Edit",
                    TextEditorSR.EditMakeUpperCmdText, TextEditorSR.EditMakeUpperCmdTooltip, -1, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "MakeLower", "TextEditor", "Edit",
                    TextEditorSR.EditMakeLowerCmdText, TextEditorSR.EditMakeLowerCmdTooltip, -1, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "ViewSpaces", "TextEditor", "Edit",
                    TextEditorSR.EditViewSpacesCmdText, TextEditorSR.EditViewSpacesCmdTooltip,
                    213, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "WordWrap", "TextEditor", "Edit",
                    TextEditorSR.EditWordWrapCmdText, TextEditorSR.EditWordWrapCmdTooltip, 212, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "ShowLineNumbers", "TextEditor", "Edit",
                    TextEditorSR.ShowLineNumbersCmdText, TextEditorSR.ShowLineNumbersCmdTooltip,
                    218, CommandBehaviour.AsyncCommand );
      // These two commands use CommandBehaviour.Command instead of AsyncCommand and reuse the bar
      // display name as both text and tooltip. They are named again by the SubEditOutliningMenu
      // and SubEditBookmarksMenu bars created near the end, which is what ties those submenus to
      // them.
      commands.AddCommand( "MenuEditOutlining", "TextEditor", "Edit",
                    TextEditorSR.EditOutliningBar_DisplayName, TextEditorSR.EditOutliningBar_DisplayName, -1, CommandBehaviour.Command );
      commands.AddCommand( "MenuEditBookmarks", "TextEditor", "Edit",
                    TextEditorSR.EditBookmarksBar_DisplayName, TextEditorSR.EditBookmarksBar_DisplayName, -1, CommandBehaviour.Command );
      commands.AddCommand( "ToggleExpansion", "TextEditor", "Edit",
                    TextEditorSR.EditToggleExpansionCmdText, TextEditorSR.EditToggleExpansionCmdTooltip, -1, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "ToggleAllOutlining", "TextEditor", "Edit",
                    TextEditorSR.EditToggleAllOutliningCmdText, TextEditorSR.EditToggleAllOutliningCmdTooltip, -1, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "StopOutlining", "TextEditor", "Edit",
                    TextEditorSR.EditStopOutliningCmdText, TextEditorSR.EditStopOutliningCmdTooltip, -1, CommandBehaviour.AsyncCommand );
      commands.AddCommand( "StartOutlining", "TextEditor", "Edit",
                    TextEditorSR.EditStartOutliningCmdText, TextEditorSR.EditStartOutliningCmdTooltip, -1, CommandBehaviour.AsyncCommand );
      // MoveToNavigationBar and LineCut get null text and tooltip, and no bar control in this
      // method names them, so they appear on none of the bars set up here.
      commands.AddCommand( "MoveToNavigationBar", "TextEditor", "Edit", null, null, -1, CommandBehaviour.Command );
      commands.AddCommand( "LineCut", "TextEditor", "Edit", null, null, -1, CommandBehaviour.Command );
      // The three font size commands carry text and tooltips but, like the menu commands, use
      // CommandBehaviour.Command, and none of them is placed on a bar here.
      commands.AddCommand( "IncrementFontSize", "TextEditor", "Edit",
                    TextEditorSR.EditIncrementFontSizeCmdText, TextEditorSR.EditIncrementFontSizeCmdTooltip, -1, CommandBehaviour.Command );
      commands.AddCommand( "DecrementFontSize", "TextEditor", "Edit",
                    TextEditorSR.EditDecrementFontSizeCmdText, TextEditorSR.EditDecrementFontSizeCmdTooltip, -1, CommandBehaviour.Command );
      commands.AddCommand( "SetDefaultFontSize", "TextEditor", "Edit",
                    TextEditorSR.EditSetDefaultFontSizeCmdText, TextEditorSR.EditSetDefaulFontSizeCmdTooltip, -1, CommandBehaviour.Command );
      // command bars
      uiContexts.BindCommandBar( "Text", "Text" );
      // This toolbar is bound just above to the "Text" UI context under the same name. It takes
      // its display name from GlossaryRes rather than TextEditorSR, and its parent and command
      // arguments are null.
      commandBars.AddCommandBar( CommandBarType.StandardBar, "Text", GlossaryRes.Text, null, 30, false, null, null, Guid.Empty );
      // The text editor shortcut menu has no display name and no parent bar, and passes -1 where
      // the Edit submenus pass numbers.
      commandBars.AddCommandBar( CommandBarType.ShortcutMenu, "PopupTextEditor", null, null, -1, false, null, null, Guid.Empty );
      // The three Edit submenus all hang under "CREditMenu" with the flag set to true, and their
      // numbers rise 3010, 3020, 3030 in the order listed. The bookmarks and outlining display
      // names are the same strings used as text for MenuEditBookmarks and MenuEditOutlining.
      commandBars.AddCommandBar( CommandBarType.Menu, "EditAdvancedMenu", TextEditorSR.EditAdvancedBar_DisplayName, "CREditMenu", 3010, true, null, null, Guid.Empty );
      commandBars.AddCommandBar( CommandBarType.Menu, "EditBookmarksMenu", TextEditorSR.EditBookmarksBar_DisplayName,
                        "CREditMenu", 3020, true, null, null, Guid.Empty );
      commandBars.AddCommandBar( CommandBarType.Menu, "EditOutliningMenu", TextEditorSR.EditOutliningBar_DisplayName, "CREditMenu", 3030, true, null, null, Guid.Empty );
      // add controls
      commandBars.AddBarControl( CommandBarControlType.Button, "DecreaseIndent", "TextEditor", "Text", 1010, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "IncreaseIndent", "TextEditor", "Text", 1020, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "Text", 2010, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "PrevBookmark", "TextEditor", "Text", 2020, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "NextBookmark", "TextEditor", "Text", 2030, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "ClearBookmarks", "TextEditor", "Text", 2040, null, 0 );
      // popup
      commandBars.AddBarControl( CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "PopupTextEditor", 510, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "Cut", "Standard", "PopupTextEditor", 1010, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "Copy", "Standard", "PopupTextEditor", 1020, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "Paste", "Standard", "PopupTextEditor", 1030, null, 0 );
      // Unlike the lines around it, GotoLine goes onto "CREditMenu", the same bar that parents the
      // three Edit submenus, and not onto the popup.
      commandBars.AddBarControl( CommandBarControlType.Button, "GotoLine", "TextEditor", "CREditMenu", 2020, null, 0 );
      // edit advanced menu
      commandBars.AddBarControl( CommandBarControlType.Button, "MakeUpper", "TextEditor", "EditAdvancedMenu", 510, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "MakeLower", "TextEditor", "EditAdvancedMenu", 520, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "ViewSpaces", "TextEditor", "EditAdvancedMenu", 530, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "WordWrap", "TextEditor", "EditAdvancedMenu", 540, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "ShowLineNumbers", "TextEditor", "EditAdvancedMenu", 550, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "IncSearch", "Standard", "EditAdvancedMenu", 560, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "IncreaseIndent", "TextEditor", "EditAdvancedMenu", 570, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "DecreaseIndent", "TextEditor", "EditAdvancedMenu", 580, null, 0 );
      // edit bookmarks menu
      commandBars.AddBarControl( CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "EditBookmarksMenu", 510, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "PrevBookmark", "TextEditor", "EditBookmarksMenu", 520, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "NextBookmark", "TextEditor", "EditBookmarksMenu", 530, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "ClearBookmarks", "TextEditor", "EditBookmarksMenu", 540, null, 0 );
      // edit outlining menu
      commandBars.AddBarControl( CommandBarControlType.Button, "ToggleExpansion", "TextEditor", "EditOutliningMenu", 510, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "ToggleAllOutlining", "TextEditor", "EditOutliningMenu", 520, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "StopOutlining", "TextEditor", "EditOutliningMenu", 530, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "StartOutlining", "TextEditor", "EditOutliningMenu", 540, null, 0 );
      // Code Editor
      commandBars.AddCommandBar( CommandBarType.ShortcutMenu, "PopupCodeEditor", null, null, -1, false, null, null, Constants.CodeEditorMenuId );
      commandBars.AddBarControl( CommandBarControlType.Button, "Cut", "Standard", "PopupCodeEditor", 110, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "Copy", "Standard", "PopupCodeEditor", 120, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "Paste", "Standard", "PopupCodeEditor", 130, null, 0 );
      // syntaxEdtitor
      commandBars.AddCommandBar( CommandBarType.ShortcutMenu, "PopupSyntaxEditor", null, null, -1, false, null, null, Constants.SyntaxEditorMenuId );
      // The syntax editor popup takes the clipboard buttons at 1010 to 1030, then WordWrap and
      // ShowLineNumbers from the TextEditor group.
      commandBars.AddBarControl( CommandBarControlType.Button, "Cut", "Standard", "PopupSyntaxEditor", 1010, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "Copy", "Standard", "PopupSyntaxEditor", 1020, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "Paste", "Standard", "PopupSyntaxEditor", 1030, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "WordWrap", "TextEditor", "PopupSyntaxEditor", 1110, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "ShowLineNumbers", "TextEditor", "PopupSyntaxEditor", 1110, null, 0 );
      // These submenus name PopupSyntaxEditor as their parent bar, and, unlike every other bar
      // here, they pass a command name and group. That pair points at the Command-behaviour
      // MenuEditOutlining and MenuEditBookmarks commands registered at the top.
      commandBars.AddCommandBar( CommandBarType.Menu, "SubEditOutliningMenu",
                        TextEditorSR.EditOutliningBar_DisplayName, "PopupSyntaxEditor", 2010, true, "MenuEditOutlining", "TextEditor", Guid.Empty );
      commandBars.AddCommandBar( CommandBarType.Menu, "SubEditBookmarksMenu",
                        TextEditorSR.EditBookmarksBar_DisplayName, "PopupSyntaxEditor", 2110, true, "MenuEditBookmarks", "TextEditor", Guid.Empty );
      // The nested submenus are filled with the same commands and numbers as EditBookmarksMenu and
      // EditOutliningMenu.
      commandBars.AddBarControl( CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "SubEditBookmarksMenu", 510, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "PrevBookmark", "TextEditor", "SubEditBookmarksMenu", 520, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "NextBookmark", "TextEditor", "SubEditBookmarksMenu", 530, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "ClearBookmarks", "TextEditor", "SubEditBookmarksMenu", 540, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "ToggleExpansion", "TextEditor", "SubEditOutliningMenu", 510, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "ToggleAllOutlining", "TextEditor", "SubEditOutliningMenu", 520, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "StopOutlining", "TextEditor", "SubEditOutliningMenu", 530, null, 0 );
      commandBars.AddBarControl( CommandBarControlType.Button, "StartOutlining", "TextEditor", "SubEditOutliningMenu", 540, null, 0 );
    }
  }
}
