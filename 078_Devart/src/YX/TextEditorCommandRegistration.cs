/*
 * Registers the text editor's commands with the shell's command service and then lays out where
 * they appear: a main-menu bar named Text, a Text UI context tied to that bar, popups for text,
 * code and syntax editors, and submenus for advanced editing, bookmarks and outlining. Commands
 * are added first, then bars, then buttons that place a command, named by string and group, into a
 * bar named by string. One command can sit in several bars. The names used in the later calls
 * therefore have to match the ones given to AddCommand and AddCommandBar.
 */
namespace YX {
    using Devart.Shell;
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Holds no state; RegisterCommands does all of its work through the three services it reads at
    /// its start.
    /// </summary>
    internal static class TextEditorCommandRegistration {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterCommands()
        {
            // The services are read once into locals, so every call below goes to the same three
            // instances.
            ICommandService commands = ServiceManager.Commands;
            ICommandBarService commandBars = ServiceManager.CommandBars;
            IUIContextsService uIContexts = ServiceManager.UIContexts;
            // Each call passes a name, the strings TextEditor and Edit, text and tooltip from
            // TextEditorSR, an integer, and a behaviour. The integer is -1 for GotoLine,
            // MakeUpper, MakeLower and the outlining commands and lies between 200 and 219 for the
            // others. Every editing command here uses CheckTextFormattableInside.
            commands.AddCommand("GotoLine", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditGotoCmdText, Devart.Shell.TextEditorSR.EditGotoCmdTooltip, -1, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("DecreaseIndent", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditDecreaseIndentCmdText, Devart.Shell.TextEditorSR.EditDecreaseIndentCmdToolTip, 208, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("IncreaseIndent", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditIncreaseIndentCmdText, Devart.Shell.TextEditorSR.EditIncreaseIndentCmdToolTip, 209, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("ToggleBookmark", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditToggleBookmarkCmdText, Devart.Shell.TextEditorSR.EditToggleBookmarkCmdToolTip, 200, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("PrevBookmark", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditPrevBookmarkCmdText, Devart.Shell.TextEditorSR.EditPrevBookmarkCmdToolTip, 201, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("NextBookmark", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditNextBookmarkCmdText, Devart.Shell.TextEditorSR.EditNextBookmarkCmdToolTip, 202, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("ClearBookmarks", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditClearBookmarksCmdText, Devart.Shell.TextEditorSR.EditClearBookmarksCmdToolTip, 203, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("MakeUpper", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditMakeUpperCmdText, Devart.Shell.TextEditorSR.EditMakeUpperCmdTooltip, -1, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("MakeLower", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditMakeLowerCmdText, Devart.Shell.TextEditorSR.EditMakeLowerCmdTooltip, -1, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("ViewSpaces", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditViewSpacesCmdText, Devart.Shell.TextEditorSR.EditViewSpacesCmdTooltip, 213, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("WordWrap", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditWordWrapCmdText, Devart.Shell.TextEditorSR.EditWordWrapCmdTooltip, 212, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("ShowLineNumbers", "TextEditor", "Edit", Devart.Shell.TextEditorSR.ShowLineNumbersCmdText, Devart.Shell.TextEditorSR.ShowLineNumbersCmdTooltip, 219, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("FormatDocument", "TextEditor", "Edit", Devart.Shell.TextEditorSR.FormatDocumentCmdText, Devart.Shell.TextEditorSR.FormatDocumentCmdToolTip, 214, CommandBehaviour.CheckTextFormattableInside);
            // The two Menu commands reuse one display name for text and tooltip and use
            // CommandBehaviour.None. Together with the TextEditor group, they are named again as
            // the last strings of the outlining and syntax-editor bookmark submenus below.
            commands.AddCommand("MenuEditOutlining", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditOutliningBar_DisplayName, Devart.Shell.TextEditorSR.EditOutliningBar_DisplayName, -1, CommandBehaviour.None);
            commands.AddCommand("MenuEditBookmarks", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditBookmarksBar_DisplayName, Devart.Shell.TextEditorSR.EditBookmarksBar_DisplayName, -1, CommandBehaviour.None);
            commands.AddCommand("ToggleExpansion", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditToggleExpansionCmdText, Devart.Shell.TextEditorSR.EditToggleExpansionCmdTooltip, -1, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("ToggleAllOutlining", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditToggleAllOutliningCmdText, Devart.Shell.TextEditorSR.EditToggleAllOutliningCmdTooltip, -1, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("StopOutlining", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditStopOutliningCmdText, Devart.Shell.TextEditorSR.EditStopOutliningCmdTooltip, -1, CommandBehaviour.CheckTextFormattableInside);
            commands.AddCommand("StartOutlining", "TextEditor", "Edit", Devart.Shell.TextEditorSR.EditStartOutliningCmdText, Devart.Shell.TextEditorSR.EditStartOutliningCmdTooltip, -1, CommandBehaviour.CheckTextFormattableInside);
            // MoveToNavigationBar has no text or tooltip, and ImmediateReparse also passes null in
            // place of Edit, so these two are given by name only.
            commands.AddCommand("MoveToNavigationBar", "TextEditor", "Edit", null, null, -1, CommandBehaviour.None);
            commands.AddCommand("ImmediateReparse", "TextEditor", null, null, null, -1, CommandBehaviour.None);
            // The Text context is registered with Guid.Empty and then tied to the bar named Text;
            // SetCommandBarAutoVisibility is called here before that bar is added on the next
            // line.
            uIContexts.RegisterUIContext("Text", Guid.Empty);
            uIContexts.SetCommandBarAutoVisibility("Text", "Text");
            // The buttons placed in Text below take 1010 and 1020 for indenting and 2010 to 2040
            // for bookmarks, which keeps the two groups in separate thousands.
            commandBars.AddCommandBar(CommandBarType.MainMenu, "Text", Devart.Shell.GlossaryRes.Text, null, 30, autoMerge: false, null, null, Guid.Empty);
            // PopupTextEditor receives ToggleBookmark at 510 and Cut, Copy and Paste at 1010 to
            // 1030.
            commandBars.AddCommandBar(CommandBarType.Popup, "PopupTextEditor", null, null, -1, autoMerge: false, null, null, Guid.Empty);
            // The three submenus name CREditMenu as their parent, a bar this method puts GotoLine
            // into but never adds. Their values 3010, 3020 and 3030 are all larger than GotoLine's
            // 2020 in that bar.
            commandBars.AddCommandBar(CommandBarType.SubMenu, "EditAdvancedMenu", Devart.Shell.TextEditorSR.EditAdvancedBar_DisplayName, "CREditMenu", 3010, autoMerge: true, null, null, Guid.Empty);
            // EditBookmarksMenu passes null where EditOutliningMenu names MenuEditOutlining, so of
            // these three submenus only the outlining one is linked to a command.
            commandBars.AddCommandBar(CommandBarType.SubMenu, "EditBookmarksMenu", Devart.Shell.TextEditorSR.EditBookmarksBar_DisplayName, "CREditMenu", 3020, autoMerge: true, null, null, Guid.Empty);
            commandBars.AddCommandBar(CommandBarType.SubMenu, "EditOutliningMenu", Devart.Shell.TextEditorSR.EditOutliningBar_DisplayName, "CREditMenu", 3030, autoMerge: true, "MenuEditOutlining", "TextEditor", Guid.Empty);
            // Each button names a command by string and group and the bar it goes into; all the
            // TextEditor commands placed in this method are added at its top.
            commandBars.AddBarControl(CommandBarControlType.Button, "DecreaseIndent", "TextEditor", "Text", 1010, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "IncreaseIndent", "TextEditor", "Text", 1020, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "Text", 2010, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "PrevBookmark", "TextEditor", "Text", 2020, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "NextBookmark", "TextEditor", "Text", 2030, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "ClearBookmarks", "TextEditor", "Text", 2040, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "PopupTextEditor", 510, null);
            // Cut, Copy, Paste, IncSearch and SyncDocOutline belong to the Standard group, which
            // this method does not add any commands to.
            commandBars.AddBarControl(CommandBarControlType.Button, "Cut", "Standard", "PopupTextEditor", 1010, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "Copy", "Standard", "PopupTextEditor", 1020, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "Paste", "Standard", "PopupTextEditor", 1030, null);
            // GotoLine is placed straight into CREditMenu rather than into one of its submenus.
            commandBars.AddBarControl(CommandBarControlType.Button, "GotoLine", "TextEditor", "CREditMenu", 2020, null);
            // Within EditAdvancedMenu the values run from 510 to 580 in steps of 10, while
            // FormatDocument gets 501, lower than all of them.
            commandBars.AddBarControl(CommandBarControlType.Button, "MakeUpper", "TextEditor", "EditAdvancedMenu", 510, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "MakeLower", "TextEditor", "EditAdvancedMenu", 520, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "ViewSpaces", "TextEditor", "EditAdvancedMenu", 530, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "WordWrap", "TextEditor", "EditAdvancedMenu", 540, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "ShowLineNumbers", "TextEditor", "EditAdvancedMenu", 550, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "IncSearch", "Standard", "EditAdvancedMenu", 560, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "IncreaseIndent", "TextEditor", "EditAdvancedMenu", 570, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "DecreaseIndent", "TextEditor", "EditAdvancedMenu", 580, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "FormatDocument", "TextEditor", "EditAdvancedMenu", 501, null);
            // The four bookmark commands take 510 to 540 here, the same values they get in
            // SubEditBookmarksMenu further down.
            commandBars.AddBarControl(CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "EditBookmarksMenu", 510, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "PrevBookmark", "TextEditor", "EditBookmarksMenu", 520, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "NextBookmark", "TextEditor", "EditBookmarksMenu", 530, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "ClearBookmarks", "TextEditor", "EditBookmarksMenu", 540, null);
            // The outlining commands take 510 to 540, matching their values in
            // SubEditOutliningMenu.
            commandBars.AddBarControl(CommandBarControlType.Button, "ToggleExpansion", "TextEditor", "EditOutliningMenu", 510, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "ToggleAllOutlining", "TextEditor", "EditOutliningMenu", 520, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "StopOutlining", "TextEditor", "EditOutliningMenu", 530, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "StartOutlining", "TextEditor", "EditOutliningMenu", 540, null);
            // The code and syntax editor popups pass values from sT as their last argument, where
            // every other bar added here passes Guid.Empty.
            commandBars.AddCommandBar(CommandBarType.Popup, "PopupCodeEditor", null, null, -1, autoMerge: false, null, null, sT.omE);
            // PopupCodeEditor numbers its clipboard buttons from 3010 rather than 1010 and adds
            // SyncDocOutline at 3510.
            commandBars.AddBarControl(CommandBarControlType.Button, "Cut", "Standard", "PopupCodeEditor", 3010, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "Copy", "Standard", "PopupCodeEditor", 3020, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "Paste", "Standard", "PopupCodeEditor", 3030, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "SyncDocOutline", "Standard", "PopupCodeEditor", 3510, null);
            // PopupSyntaxEditor gets Cut, Copy and Paste at 1010 to 1030 and its two submenus at
            // 2010 and 2110, so the submenus carry higher values than the clipboard items.
            commandBars.AddCommandBar(CommandBarType.Popup, "PopupSyntaxEditor", null, null, -1, autoMerge: false, null, null, sT.zmM);
            commandBars.AddBarControl(CommandBarControlType.Button, "Cut", "Standard", "PopupSyntaxEditor", 1010, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "Copy", "Standard", "PopupSyntaxEditor", 1020, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "Paste", "Standard", "PopupSyntaxEditor", 1030, null);
            // Both submenus are added before the buttons that fill them; the same order holds for
            // every bar in this method except CREditMenu, which is never added.
            commandBars.AddCommandBar(CommandBarType.SubMenu, "SubEditOutliningMenu", Devart.Shell.TextEditorSR.EditOutliningBar_DisplayName, "PopupSyntaxEditor", 2010, autoMerge: true, "MenuEditOutlining", "TextEditor", Guid.Empty);
            commandBars.AddCommandBar(CommandBarType.SubMenu, "SubEditBookmarksMenu", Devart.Shell.TextEditorSR.EditBookmarksBar_DisplayName, "PopupSyntaxEditor", 2110, autoMerge: true, "MenuEditBookmarks", "TextEditor", Guid.Empty);
            // The same four bookmark commands and values as in EditBookmarksMenu, so the menu bar
            // and the syntax popup list bookmarks alike.
            commandBars.AddBarControl(CommandBarControlType.Button, "ToggleBookmark", "TextEditor", "SubEditBookmarksMenu", 510, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "PrevBookmark", "TextEditor", "SubEditBookmarksMenu", 520, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "NextBookmark", "TextEditor", "SubEditBookmarksMenu", 530, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "ClearBookmarks", "TextEditor", "SubEditBookmarksMenu", 540, null);
            // This mirrors EditOutliningMenu, so the two outlining layouts stay alike only while
            // both sets of calls are changed together.
            commandBars.AddBarControl(CommandBarControlType.Button, "ToggleExpansion", "TextEditor", "SubEditOutliningMenu", 510, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "ToggleAllOutlining", "TextEditor", "SubEditOutliningMenu", 520, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "StopOutlining", "TextEditor", "SubEditOutliningMenu", 530, null);
            commandBars.AddBarControl(CommandBarControlType.Button, "StartOutlining", "TextEditor", "SubEditOutliningMenu", 540, null);
        }
    }
}
