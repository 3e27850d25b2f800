/*
 * Core of the shell class. It holds the command-line, command bar and startup state shared by the
 * other parts. It builds menus, context menus and their buttons from the toolbar customization and
 * feature flags, and registers command handlers. A toggle command is created for each toolbar and
 * mapped to it in commandBarMap, which the toggle handlers read back. The remaining handlers cover
 * exit, UI customization and reset, feedback and about, file path commands and skin switching,
 * with update handlers setting visible, enabled or checked state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Devart.Common;
using Devart.Shell;

/// <summary>
/// Represents the Shell application.
/// </summary>
public partial class ShellApplication : ShellHost, IUserSettings, IDisposable
{
    /// <summary>
    /// Standard Win32 message and ShowWindow values used by the message filter, Handle_Exit and
    /// window restore.
    /// </summary>
    private const int WM_CLOSE = 0x0010;
    private const int WM_ACTIVATEAPP = 0x001C;
    private const int WM_COPYDATA = 0x004A;
    private const int WM_DROPFILES = 0x0233;
    private const int SW_RESTORE = 9;

    /// <summary>
    /// Maps each ToggleToolbar command object to its toolbar; filled by RegisterCommands2 and read
    /// by both toggle handlers.
    /// </summary>
    private Hashtable commandBarMap;
    /// <summary>
    /// Parser created in the constructor and parsed again by ProcessCustomParams; read throughout
    /// startup.
    /// </summary>
    private CommandLineParser commandLine;
    /// <summary>
    /// Set from the parser's FieldName in CanContinueWithParams; GetCommandLineProvider looks it up
    /// in moduleGuids.
    /// </summary>
    private string commandName;
    /// <summary>
    /// Bare file arguments kept by CmdLineProcContinue when they were not forwarded; opened on the
    /// first idle tick.
    /// </summary>
    private IList<string> filesToOpen;
    /// <summary>
    /// Set only by InitGuiMode and cleared by ReleaseResources; handlers test it before using
    /// studioForm.
    /// </summary>
    private Form mainForm;
    /// <summary>
    /// True from construction until the first idle tick with a visible main form.
    /// </summary>
    private bool firstIdle;
    /// <summary>
    /// Command name to module GUID, read from the registry and compared case-insensitively.
    /// </summary>
    private Dictionary<string, Guid> moduleGuids;
    /// <summary>
    /// Names passed to the command line parser as skipped arguments.
    /// </summary>
    private List<string> skippedArguments;

    /// <summary>
    /// Builds bars in this order: context and popup menus, the main menu, top-level menus under
    /// CRMainMenu, submenus, then buttons, so each parent bar is added before anything that names
    /// it. The trailing numbers rise in listed order within each parent, e.g. File 510, Edit 520,
    /// View 530, Tools 570, Window 580, Help 590.
    /// </summary>
    protected void CreateCommandBars()
    {
        ICommandService commandService = ServiceManager.Commands;
        ICommandBarService commandBarService = ServiceManager.CommandBars;
        ShellInitParameters initParams = (ShellInitParameters) this.InitParameters;

        // The two context menus and two list popups come first and sit under no parent: null
        // parent and position 0.
        commandBarService.AddCommandBar(CommandBarType.ContextMenu, "PopupToolWindow", null, null, 0, false, null, null, Guid.Empty);
        commandBarService.AddCommandBar(CommandBarType.ContextMenu, "PopupDocumentWindow", null, null, 0, false, null, null, Guid.Empty);
        commandBarService.AddCommandBar(CommandBarType.Popup, "PopupUndoList", null, null, 0, false, "UndoListPopup", "Standard", Guid.Empty);
        commandBarService.AddCommandBar(CommandBarType.Popup, "PopupRedoList", null, null, 0, false, "RedoListPopup", "Standard", Guid.Empty);
        // The main menu is created in every configuration. Each top-level menu depends on its Menu
        // flag; Edit, View, Tools and Window take their last argument from the negated Hide flag,
        // while File and Help pass true.
        commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRMainMenu", ShellSR.MainMenuBar_DisplayName, null, 0, true);
        if (initParams.ToolbarsCustomization.MenuFile)
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRFileMenu", ShellSR.FileBar_DisplayName, "CRMainMenu", 510, true);
        if (initParams.ToolbarsCustomization.MenuEdit)
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CREditMenu", ShellSR.EditBar_DisplayName, "CRMainMenu", 520, !initParams.ToolbarsCustomization.HideMenuEdit);
        if (initParams.ToolbarsCustomization.MenuView)
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRViewMenu", ShellSR.ViewBar_DisplayName, "CRMainMenu", 530, !initParams.ToolbarsCustomization.HideMenuView);
        if (initParams.ToolbarsCustomization.MenuTools)
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRToolsMenu", ShellSR.ToolsBar_DisplayName, "CRMainMenu", 570, !initParams.ToolbarsCustomization.HideMenuTools);
        if (initParams.ToolbarsCustomization.MenuWindow)
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRWindowMenu", ShellSR.WindowBar_DisplayName, "CRMainMenu", 580, !initParams.ToolbarsCustomization.HideMenuWindows);
        if (initParams.ToolbarsCustomization.MenuHelp)
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRHelpMenu", ShellSR.MenuHelp_DisplayName, "CRMainMenu", 590, true);
        // File submenus: New needs MenuFileNew, while Recent Files is added under File at 2510 and
        // names RecentFilesMenu, a command created at the end when MenuRecentFiles is set.
        if (initParams.ToolbarsCustomization.MenuFile)
        {
            if (initParams.ToolbarsCustomization.MenuFileNew)
                commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRFileNew", ShellSR.NewBar_DisplayName, "CRFileMenu", 510, true);
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRRecentFilesMenu", ShellSR.FileRecentFilesBar_DisplayName, "CRFileMenu", 2510, true, "RecentFilesMenu", "Standard", Guid.Empty);
        }
        // Find and Replace under Edit needs both MenuEdit and FindReplace, the same pair that
        // guards its buttons below.
        if (initParams.ToolbarsCustomization.MenuEdit && initParams.Features.FindReplace)
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRFindReplaceMenu", ShellSR.EditFindReplaceBar_DisplayName, "CREditMenu", 2510, true);
        // View's Other Windows and Toolbars submenus each need their own flag as well as MenuView;
        // CRViewToolbarsMenu is the submenu RegisterCommands2 fills with toggles.
        if (initParams.ToolbarsCustomization.MenuView && initParams.ToolbarsCustomization.MenuViewOtherWindows)
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRViewOtherWindowsMenu", ShellSR.ViewOtherWindowsBar_DisplayName, "CRViewMenu", 2510, true);
        if (initParams.ToolbarsCustomization.MenuView && initParams.ToolbarsCustomization.MenuViewToolbars)
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRViewToolbarsMenu", ShellSR.ViewToolbarsBar_DisplayName, "CRViewMenu", 3010, true);
        // PopupRecentFiles is a context menu that receives the recent-file slots at 100 to 129.
        if (initParams.ToolbarsCustomization.MenuRecentFiles)
            commandBarService.AddCommandBar(CommandBarType.ContextMenu, "PopupRecentFiles", null, null, 0, false);

        if (initParams.ToolbarsCustomization.MenuFileNew)
            commandBarService.AddBarControl(CommandBarControlType.Button, "NewFile", "Standard", "CRFileNew", 2510);
        // File menu buttons: Open and the page setup/print pair have their own flags, while Close,
        // Save, SaveAs, SaveAll and Exit are added whenever File is.
        if (initParams.ToolbarsCustomization.MenuFile)
        {
            if (initParams.ToolbarsCustomization.Opening)
                commandBarService.AddBarControl(CommandBarControlType.Button, "Open", "Standard", "CRFileMenu", 520);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Close", "Standard", "CRFileMenu", 530);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Save", "Standard", "CRFileMenu", 1510);
            commandBarService.AddBarControl(CommandBarControlType.Button, "SaveAs", "Standard", "CRFileMenu", 1520);
            commandBarService.AddBarControl(CommandBarControlType.Button, "SaveAll", "Standard", "CRFileMenu", 1530);
            if (initParams.ToolbarsCustomization.Printing)
            {
                commandBarService.AddBarControl(CommandBarControlType.Button, "PageSetup", "Standard", "CRFileMenu", 2010);
                commandBarService.AddBarControl(CommandBarControlType.Button, "Print", "Standard", "CRFileMenu", 2020);
            }
            commandBarService.AddBarControl(CommandBarControlType.Button, "Exit", "Standard", "CRFileMenu", 3010);
        }
        // Edit buttons fall into undo/redo (1010s), clipboard (1510s) and select-all (2010).
        if (initParams.ToolbarsCustomization.MenuEdit)
        {
            commandBarService.AddBarControl(CommandBarControlType.Button, "Undo", "Standard", "CREditMenu", 1010);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Redo", "Standard", "CREditMenu", 1020);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Cut", "Standard", "CREditMenu", 1510);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Copy", "Standard", "CREditMenu", 1520);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Paste", "Standard", "CREditMenu", 1530);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Delete", "Standard", "CREditMenu", 1540);
            commandBarService.AddBarControl(CommandBarControlType.Button, "SelectAll", "Standard", "CREditMenu", 2010);
        }
        if (initParams.ToolbarsCustomization.MenuView)
        {
            // Output and Properties entries need the SDI IDE type as well as their feature; Error
            // List needs only its feature.
            if (initParams.Features.OutputWindow && this.IdeType == IdeType.Sdi)
                commandBarService.AddBarControl(CommandBarControlType.Button, "ShowOutput", "Standard", "CRViewMenu", 2010);
            if (initParams.Features.ErrorList)
                commandBarService.AddBarControl(CommandBarControlType.Button, "ShowErrorList", "Standard", "CRViewMenu", 2020);
            if (initParams.Features.PropertyBrowser && this.IdeType == IdeType.Sdi)
                commandBarService.AddBarControl(CommandBarControlType.Button, "ShowProperties", "Standard", "CRViewMenu", 2030);
        }
        // The four find commands go into CRFindReplaceMenu, and Find Results goes into View's
        // Other Windows submenu.
        if (initParams.Features.FindReplace)
        {
            if (initParams.ToolbarsCustomization.MenuEdit)
            {
                commandBarService.AddBarControl(CommandBarControlType.Button, "Find", "Standard", "CRFindReplaceMenu", 510);
                commandBarService.AddBarControl(CommandBarControlType.Button, "Replace", "Standard", "CRFindReplaceMenu", 520);
                commandBarService.AddBarControl(CommandBarControlType.Button, "FindInFiles", "Standard", "CRFindReplaceMenu", 530);
                commandBarService.AddBarControl(CommandBarControlType.Button, "ReplaceInFiles", "Standard", "CRFindReplaceMenu", 540);
            }
            if (initParams.ToolbarsCustomization.MenuView)
                commandBarService.AddBarControl(CommandBarControlType.Button, "ShowFindResults", "Standard", "CRViewOtherWindowsMenu", 530);
        }
        // CustomizeUI can appear twice: here under View > Toolbars at 100, and under Tools at
        // 2520.
        if (initParams.ToolbarsCustomization.MenuView && initParams.ToolbarsCustomization.MenuViewToolbars && initParams.ToolbarsCustomization.ToolbarsCustomization)
            commandBarService.AddBarControl(CommandBarControlType.Button, "CustomizeUI", "Standard", "CRViewToolbarsMenu", 100);
        if (initParams.ToolbarsCustomization.MenuTools)
        {
            // Tools gets a Skins submenu with five skin buttons whose names HandlerExec_Style and
            // HandlerUpdate_Style map to visual styles, followed by the settings wizard,
            // customization and toolbar reset entries.
            commandBarService.AddCommandBar(CommandBarType.MainMenu, "CRSkinsMenu", ShellSR.SkinMenu_DisplayName, "CRToolsMenu", 2510, true, "SkinMenu", "Standard", Guid.Empty);
            commandBarService.AddBarControl(CommandBarControlType.Button, "SkinSilver", "Standard", "CRSkinsMenu", 510);
            commandBarService.AddBarControl(CommandBarControlType.Button, "SkinBlue", "Standard", "CRSkinsMenu", 520);
            commandBarService.AddBarControl(CommandBarControlType.Button, "SkinBlack", "Standard", "CRSkinsMenu", 530);
            commandBarService.AddBarControl(CommandBarControlType.Button, "SkinWindowsSeven", "Standard", "CRSkinsMenu", 540);
            commandBarService.AddBarControl(CommandBarControlType.Button, "SkinOldStyle", "Standard", "CRSkinsMenu", 550);

            if (initParams.Features.SettingsManagment)
                commandBarService.AddBarControl(CommandBarControlType.Button, "SettingsWizard", "Standard", "CRToolsMenu", 2510);
            if (initParams.ToolbarsCustomization.ToolbarsCustomization)
                commandBarService.AddBarControl(CommandBarControlType.Button, "CustomizeUI", "Standard", "CRToolsMenu", 2520);
            commandBarService.AddBarControl(CommandBarControlType.Button, "ResetToolbars", "Standard", "CRToolsMenu", 2530);
        }
        // Options needs the Tools menu and the options window feature.
        if (initParams.ToolbarsCustomization.MenuTools && initParams.Features.OptionsWindow)
            commandBarService.AddBarControl(CommandBarControlType.Button, "Options", "Standard", "CRToolsMenu", 2540);
        // Help menu
        if (initParams.ToolbarsCustomization.MenuHelp)
            commandBarService.AddBarControl(CommandBarControlType.Button, "About", "Standard", "CRHelpMenu", 4030);
        // Window menu
        if (initParams.ToolbarsCustomization.MenuWindow)
        {
            // Window menu: docking commands (510s), group and layout commands (1010s) and, with
            // OpenedWindows, the Windows entry at 3099, after the window slots at 3000 to 3029
            // added at the end.
            commandBarService.AddBarControl(CommandBarControlType.Button, "HideWindow", "Standard", "CRWindowMenu", 510);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Dockable", "Standard", "CRWindowMenu", 520);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Tabbed", "Standard", "CRWindowMenu", 530);
            commandBarService.AddBarControl(CommandBarControlType.Button, "AutoHide", "Standard", "CRWindowMenu", 540);
            commandBarService.AddBarControl(CommandBarControlType.Button, "AutoHideAll", "Standard", "CRWindowMenu", 1010);
            commandBarService.AddBarControl(CommandBarControlType.Button, "NewHorizontalGroup", "Standard", "CRWindowMenu", 1020);
            commandBarService.AddBarControl(CommandBarControlType.Button, "NewVerticalGroup", "Standard", "CRWindowMenu", 1030);
            commandBarService.AddBarControl(CommandBarControlType.Button, "NextGroup", "Standard", "CRWindowMenu", 1040);
            commandBarService.AddBarControl(CommandBarControlType.Button, "PreviousGroup", "Standard", "CRWindowMenu", 1050);
            commandBarService.AddBarControl(CommandBarControlType.Button, "CloseAllWindows", "Standard", "CRWindowMenu", 1060);
            commandBarService.AddBarControl(CommandBarControlType.Button, "ResetWindowsLayout", "Standard", "CRWindowMenu", 1070);
            if (initParams.ToolbarsCustomization.OpenedWindows)
                commandBarService.AddBarControl(CommandBarControlType.Button, "Windows", "Standard", "CRWindowMenu", 3099);
        }
        // Context menu for ToolWindow`s
        commandBarService.AddBarControl(CommandBarControlType.Button, "HideWindow", "Standard", "PopupToolWindow", 1010);
        // The tool window and document window context menus get their docking, group and file
        // commands regardless of any customization flag.
        commandBarService.AddBarControl(CommandBarControlType.Button, "Tabbed", "Standard", "PopupToolWindow", 1020);
        commandBarService.AddBarControl(CommandBarControlType.Button, "Dockable", "Standard", "PopupToolWindow", 1030);
        commandBarService.AddBarControl(CommandBarControlType.Button, "AutoHide", "Standard", "PopupToolWindow", 1040);
        commandBarService.AddBarControl(CommandBarControlType.Button, "Prominent", "Standard", "PopupToolWindow", 1320);
        commandBarService.AddBarControl(CommandBarControlType.Button, "Rebalance", "Standard", "PopupToolWindow", 1330);
        commandBarService.AddBarControl(CommandBarControlType.Button, "NewHorizontalGroup", "Standard", "PopupToolWindow", 1520);
        commandBarService.AddBarControl(CommandBarControlType.Button, "NewVerticalGroup", "Standard", "PopupToolWindow", 1530);
        commandBarService.AddBarControl(CommandBarControlType.Button, "NextGroup", "Standard", "PopupToolWindow", 1540);
        commandBarService.AddBarControl(CommandBarControlType.Button, "PreviousGroup", "Standard", "PopupToolWindow", 1550);
        // Context menu for DocumentWindow`s
        commandBarService.AddBarControl(CommandBarControlType.Button, "Save", "Standard", "PopupDocumentWindow", 530);
        commandBarService.AddBarControl(CommandBarControlType.Button, "Close", "Standard", "PopupDocumentWindow", 540);
        commandBarService.AddBarControl(CommandBarControlType.Button, "CloseAllButThis", "Standard", "PopupDocumentWindow", 550);
        // These two are shown only for file documents by their update handlers, and enabled only
        // once the document is no longer new.
        commandBarService.AddBarControl(CommandBarControlType.Button, "CopyFullPath", "Standard", "PopupDocumentWindow", 1020);
        commandBarService.AddBarControl(CommandBarControlType.Button, "OpenContaningFolder", "Standard", "PopupDocumentWindow", 1030);
        commandBarService.AddBarControl(CommandBarControlType.Button, "Prominent", "Standard", "PopupDocumentWindow", 1520);
        commandBarService.AddBarControl(CommandBarControlType.Button, "Rebalance", "Standard", "PopupDocumentWindow", 1530);
        commandBarService.AddBarControl(CommandBarControlType.Button, "NewHorizontalGroup", "Standard", "PopupDocumentWindow", 2020);
        commandBarService.AddBarControl(CommandBarControlType.Button, "NewVerticalGroup", "Standard", "PopupDocumentWindow", 2030);
        commandBarService.AddBarControl(CommandBarControlType.Button, "NextGroup", "Standard", "PopupDocumentWindow", 2040);
        commandBarService.AddBarControl(CommandBarControlType.Button, "PreviousGroup", "Standard", "PopupDocumentWindow", 2050);

        if (initParams.ToolbarsCustomization.MenuRecentFiles)
        {
            // Thirty recent-file slots, RecentFile0 to RecentFile29, are created with
            // AlwaysEnabled and NoChecked and appear twice: at 0 to 29 in the File submenu and at
            // 100 to 129 in the popup, so slot 7 sits at 7 and 107.
            for (int i = 0; i < 30; i++)
            {
                commandService.AddCommand("RecentFile" + i, "Standard",
                    String.Empty, String.Empty, String.Empty, -1, CommandBehaviour.AlwaysEnabled | CommandBehaviour.NoChecked);
                // MainMenu File -> Recent Files
                commandBarService.AddBarControl(CommandBarControlType.Button, "RecentFile" + i, "Standard", "CRRecentFilesMenu", i);
                // Recent files popup menu
                commandBarService.AddBarControl(CommandBarControlType.Button, "RecentFile" + i, "Standard", "PopupRecentFiles", i + 100);
            }
            // The RecentFilesMenu command named by the File submenu is added after the slots.
            commandService.AddCommand("RecentFilesMenu",
                 "Standard", String.Empty, String.Empty, String.Empty, -1, CommandBehaviour.Default);
        }
        // Thirty window slots, RecentWindow0 to RecentWindow29, sit at 3000 to 3029 in the Window
        // menu, so RecentWindow5 is at 3005, before the Windows entry at 3099.
        if (initParams.ToolbarsCustomization.OpenedWindows)
            for (int i = 0; i < 30; i++)
            {
                commandService.AddCommand("RecentWindow" + i, "Standard",
                    String.Empty, String.Empty, String.Empty, -1, CommandBehaviour.AlwaysEnabled | CommandBehaviour.NoChecked);
                // Window menu
                commandBarService.AddBarControl(CommandBarControlType.Button, "RecentWindow" + i, "Standard", "CRWindowMenu", 3000 + i);
            }
    }

    protected void RegisterCommands2()
    {
        // Toggle commands are built only when the View > Toolbars submenu exists.
        ICommandBar commandBar = ServiceManager.CommandBars["CRViewToolbarsMenu"];
        if (commandBar != null)
        {
            // SortedList orders toolbars by display name, and its Add throws on a repeated name,
            // so display names must be unique; with toolbars shown as Standard and Debug, Debug
            // gets index 0 and Standard index 1.
            SortedList toolbarsList = new SortedList();
            foreach (ICommandBar cb in ServiceManager.CommandBars)
                if (cb.Type == CommandBarType.ToolBar)
                    toolbarsList.Add(cb.DisplayName, cb);
            ICommandService commandService = ServiceManager.Commands;

            int index = 0;
            for (index = 0; index < toolbarsList.Count; index++)
            {
                ICommandBar cmdBar = (ICommandBar) toolbarsList.GetByIndex(index);
                // Each command is named ToggleToolbar plus the bar's internal name, e.g.
                // ToggleToolbarStandard, and shows the display name; commandBarMap ties it back to
                // the bar for both handlers.
                ICommand cmd = commandService.AddCommand("ToggleToolbar" + cmdBar.Name,
                    "Standard", String.Empty, cmdBar.DisplayName, String.Empty, -1);
                commandBar.AddControl(cmd, CommandBarControlType.Button, index);
                commandBarMap.Add(cmd, cmdBar);
                RegisterCommandHandlers(cmd.Name, cmd.Group, new CommandHandler(HandleToggleToolbar),
                    new CommandHandler(HandleToggleToolbarUpdate));
            }
        }

        // CustomCommands
        RegisterCommandHandlers("Exit", "Standard", new CommandHandler(Handle_Exit), null);
        // Each pair is an exec handler and an update handler. SkinMenu has only the update
        // handler, which keeps it visible and enabled. CheckUpdates uses DisableCommand, which
        // sets Enabled to false unless overridden.
        RegisterCommandHandlers("CustomizeUI", "Standard", new CommandHandler(Handle_CustomizeUI), null);
        RegisterCommandHandlers("ResetToolbars", "Standard", new CommandHandler(Handle_ResetToolbars), null);
        RegisterCommandHandlers("ResetWindowsLayout", "Standard", new CommandHandler(Handle_ResetWindowsLayout), null);
        RegisterCommandHandlers("Feedback", "Standard", new CommandHandler(OpenFeedback), new CommandHandler(UpdateFeedbackStatus));
        RegisterCommandHandlers("SuggestFeature", "Standard", new CommandHandler(OpenSuggestFeature), new CommandHandler(UpdateSuggestFeatureStatus));
        RegisterCommandHandlers("About", "Standard", new CommandHandler(ShowAbout), new CommandHandler(EnableAboutStatus));
        RegisterCommandHandlers("CopyFullPath", "Standard", new CommandHandler(Handle_CopyFullPath), new CommandHandler(HandleUpdate_CopyFullPath));
        RegisterCommandHandlers("OpenContaningFolder", "Standard", new CommandHandler(Handle_OpenContainingFolder), new CommandHandler(HandleUpdate_OpenContainingFolder));
        RegisterCommandHandlers("CheckUpdates", "Standard", new CommandHandler(CheckUpdates), new CommandHandler(DisableCommand));
        RegisterCommandHandlers("SkinMenu", "Standard", null, new CommandHandler(HandleUpdate_Always));
        RegisterCommandHandlers("SkinSilver", "Standard", new CommandHandler(HandlerExec_Style), new CommandHandler(HandlerUpdate_Style));
        RegisterCommandHandlers("SkinBlue", "Standard", new CommandHandler(HandlerExec_Style), new CommandHandler(HandlerUpdate_Style));
        RegisterCommandHandlers("SkinBlack", "Standard", new CommandHandler(HandlerExec_Style), new CommandHandler(HandlerUpdate_Style));
        RegisterCommandHandlers("SkinWindowsSeven", "Standard", new CommandHandler(HandlerExec_Style), new CommandHandler(HandlerUpdate_Style));
        RegisterCommandHandlers("SkinOldStyle", "Standard", new CommandHandler(HandlerExec_Style), new CommandHandler(HandlerUpdate_Style));
    }

    /// <summary>
    /// Starts XtraBars customization through BarManager.Customize on the main form's command bar
    /// manager.
    /// </summary>
    private void Handle_CustomizeUI(ICommand command, ref CommandStatus status, object arg)
    {
        ((DevExpress.XtraBars.BarManager)studioForm.GetCommandBarManager()).Customize();
    }

    private void Handle_ResetToolbars(ICommand command, ref CommandStatus status, object arg)
    {
        // Resets only after the user confirms.
        if (ServiceManager.Messages.AskQuestion(null, ShellSR.AppOptionsForm_ResetToolbars))
            ResetToolbars();
    }

    private void Handle_ResetWindowsLayout(ICommand command, ref CommandStatus status, object arg)
    {
        // Restores the default window layout after confirmation; the result of RestoreWindowLayout
        // is ignored.
        if (ServiceManager.Messages.AskQuestion(null, ShellSR.AppOptionsForm_ResetWindows))
            RestoreWindowLayout();
    }

    private void Handle_Exit(ICommand command, ref CommandStatus status, object arg)
    {
        // Posting WM_CLOSE queues the close rather than closing inside the command, so it goes
        // through OnStudioForm_Closing and ConfirmClose like any other close; nothing happens
        // without a live window handle.
        if (mainForm != null && !studioForm.IsDisposed && studioForm.IsHandleCreated)
            UnsafeNativeMethods.PostMessage(studioForm.Handle, WM_CLOSE, 0, 0);
    }

    private void HandleToggleToolbarUpdate(ICommand command, ref CommandStatus status, object arg)
    {
        // A command absent from commandBarMap reports Unsupported; otherwise the check mark
        // follows the bar's visibility.
        ICommandBar cmdBar = commandBarMap[command] as ICommandBar;
        if (cmdBar == null)
        {
            status = CommandStatus.Unsupported;
            return;
        }
        command.Checked = cmdBar.Visible;
    }
    private void HandleToggleToolbar(ICommand command, ref CommandStatus status, object arg)
    {
        ICommandBar cmdBar = commandBarMap[command] as ICommandBar;
        if (cmdBar == null)
        {
            status = CommandStatus.Unsupported;
            return;
        }
        // Flips visibility; the update handler then shows the new state as checked or unchecked.
        cmdBar.Visible = !cmdBar.Visible;
    }

    protected virtual void UpdateFeedbackStatus(ICommand command, ref CommandStatus status, object arg)
    {
        // Visible and enabled only when the product has a feedback URL.
        command.Enabled = command.Visible = !String.IsNullOrEmpty(AppInfo.GetString(ProductInfoString.FeedbackURL));
    }
    protected virtual void OpenFeedback(ICommand command, ref CommandStatus status, object arg)
    {
        InstanceCounter.StartUrl(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.FeedbackURL));
    }

    protected virtual void UpdateSuggestFeatureStatus(ICommand command, ref CommandStatus status, object arg)
    {
        // Visible and enabled only when the product has a suggest-feature URL.
        command.Enabled = command.Visible = !String.IsNullOrEmpty(AppInfo.GetString(ProductInfoString.SuggestFeatureUrl));
    }
    protected virtual void OpenSuggestFeature(ICommand command, ref CommandStatus status, object arg)
    {
        InstanceCounter.StartUrl(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.SuggestFeatureUrl));
    }

    protected virtual void EnableAboutStatus(ICommand command, ref CommandStatus status, object arg)
    {
        command.Enabled = command.Visible = true;
    }
    protected virtual void ShowAbout(ICommand command, ref CommandStatus status, object arg)
    {
        // A custom about handler in the init parameters replaces the built-in dialog entirely.
        if (ServiceManager.GetService<IShell>().InitParameters.Features.AppAboutFormHandler != null)
        {
            ServiceManager.GetService<IShell>().InitParameters.Features.AppAboutFormHandler(AppInfo);
            return;
        }
        AboutDialog dialog = AboutDialog.Create(AppInfo);
        AboutDialogLauncher.Show(ref dialog);
    }

    protected virtual void DisableCommand(ICommand command, ref CommandStatus status, object arg)
    {
        command.Enabled = false;
    }
    protected virtual void CheckUpdates(ICommand command, ref CommandStatus status, object arg)
    {
        // Passes false to CheckForUpdates; the update handler registered for this command disables
        // it.
        UpdateChecker.CheckForUpdates(AppInfo, false);
    }

    private void HandleUpdate_CopyFullPath(ICommand command, ref CommandStatus status, object arg)
    {
        IDocument doc = ServiceManager.Documents.ActiveDocument;
        // Visible only for an active document that implements IPersistFileFormat and whose moniker
        // is a file, and enabled only if it is also not new; a null active document fails the type
        // test, so IsNew is not read.
        command.Visible = (doc is IPersistFileFormat) && ServiceManager.Documents.IsFileDocument(doc.Moniker);
        command.Enabled = command.Visible && !doc.IsNew;
    }

    private void Handle_CopyFullPath(ICommand command, ref CommandStatus status, object arg)
    {
        // Copies the active file document's path to the clipboard and does nothing if the document
        // is not an IPersistFileFormat.
        IPersistFileFormat pfile = ServiceManager.Documents.ActiveDocument as IPersistFileFormat;
        if (pfile != null)
            InstanceCounter.SetClipboardText(pfile.FileName);
    }

    private void HandleUpdate_OpenContainingFolder(ICommand command, ref CommandStatus status, object arg)
    {
        IDocument doc = ServiceManager.Documents.ActiveDocument;
        command.Visible = (doc is IPersistFileFormat) && ServiceManager.Documents.IsFileDocument(doc.Moniker);
        // Same visibility and enabling rule as CopyFullPath.
        command.Enabled = command.Visible && !doc.IsNew;
    }

    private void Handle_OpenContainingFolder(ICommand command, ref CommandStatus status, object arg)
    {
        IPersistFileFormat pfile = ServiceManager.Documents.ActiveDocument as IPersistFileFormat;
        if (pfile != null)
            System.Diagnostics.Process.Start("explorer", String.Format("/select,\"{0}\"", pfile.FileName));
    }

    private static void HandleUpdate_Always(ICommand command, ref CommandStatus status, object arg)
    {
        // Keeps the Skins submenu visible and enabled.
        command.Visible = command.Enabled = true;
    }

    private static void HandlerUpdate_Style(ICommand command, ref CommandStatus status, object arg)
    {
        bool check = false;
        // Checks only the button matching the current style, and a style outside these five leaves
        // all five unchecked; e.g. with Aero only SkinWindowsSeven is checked.
        switch (ServiceManager.VisualStyle.Style)
        {
            case VisualStyle.WindowsXP:
                check = (command.Name == "SkinSilver");
                break;
            case VisualStyle.DevExpress_Blue:
                check = (command.Name == "SkinBlue");
                break;
            case VisualStyle.DevExpress_Black:
                check = (command.Name == "SkinBlack");
                break;
            case VisualStyle.Aero:
                check = (command.Name == "SkinWindowsSeven");
                break;
            case VisualStyle.OldStyle:
                check = (command.Name == "SkinOldStyle");
                break;
        }
        command.Enabled = true;
        command.Checked = check;
    }

    private static void HandlerExec_Style(ICommand command, ref CommandStatus status, object arg)
    {
        // SkinSilver and any unmatched name fall to the WindowsXP default.
        VisualStyle style = VisualStyle.WindowsXP;
        switch (command.Name)
        {
            case "SkinBlue":
                style = VisualStyle.DevExpress_Blue;
                break;
            case "SkinBlack":
                style = VisualStyle.DevExpress_Black;
                break;
            case "SkinWindowsSeven":
                style = VisualStyle.Aero;
                break;
            case "SkinOldStyle":
                style = VisualStyle.OldStyle;
                break;
        }
        // The style is written through an edit session on the Shell group; FinishEditGroup runs in
        // finally with true even if SetValue throws.
        IOptionGroup group = ServiceManager.Options.StartEditGroup("Shell");
        try
        {
            group.SetValue("VisualStyle", style);
        }
        finally
        {
            ServiceManager.Options.FinishEditGroup("Shell", true);
        }
    }
}
