/*
 * Registers the project commands with the Devart shell, places them on toolbars and menus, and
 * wires the one handler defined here, which brings up a tool window. RegisterCommands works in
 * three passes: it creates each command by name under the group "Project", registers two UI
 * contexts and ties the project toolbar and menu to one of them, then adds command bars and places
 * commands on them by name and group, so every control string must match a name given to
 * AddCommand. RegisterCommandHandlers is called separately with a command target and binds only
 * ShowObjectView. Three delegate types declared at the end have no use shown here.
 */
using System;
using System.Globalization;
using Devart.Shell;

namespace YX
{
    /// <summary>
    /// Holds only static members; the registration methods and the handler share no state beyond
    /// the shell services.
    /// </summary>
    internal sealed class ProjectCommandRegistration
    {
        /// <summary>
        /// NoInlining keeps the JIT from inlining this method into its callers; the same attribute
        /// is on every method here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RegisterCommands()
        {
            // The three services are read once and reused for every call below.
            ICommandService commandService = ServiceManager.Commands;
            ICommandBarService commandBarService = ServiceManager.CommandBars;
            IUIContextsService contextsService = ServiceManager.UIContexts;

            // Commands are keyed by name plus the group "Project"; later bar controls, the handler
            // registration and the command bars that name a command all use this same pair.
            commandService.AddCommand("OpenProject", "Project", "File", ProjectsSR.FileProjectOpenCmdText,
                ProjectsSR.FileProjectOpenCmdTooltip, 0x69, CommandBehaviour.None);
            commandService.AddCommand("CloseProject", "Project", "File", ProjectsSR.FileCloseProjectCmdText,
                ProjectsSR.FileCloseProjectCmdTooltip, -1, CommandBehaviour.Dynamic);

            commandService.AddCommand("ShowObjectView", "Project", "View",
                ProjectsSR.ViewObjectViewCmdText, ProjectsSR.ViewObjectViewCmdToolTip, 0x65, CommandBehaviour.None);

            commandService.AddCommand("ProjectCfgCombo", "Project", "Project",
                ProjectsSR.ProjectConfigurationCmdText,
                ProjectsSR.ProjectConfigurationCmdToolTip, -1, CommandBehaviour.Dynamic);
            // string.Format with string.Empty fills placeholder {0} of the resource text with
            // nothing, so the same resources can later carry a value; a placeholder index above
            // {0} would throw FormatException, since only one argument is given.
            commandService.AddCommand("BuildProject", "Project", "Project",
                string.Format(CultureInfo.CurrentCulture, ProjectsSR.ProjectBuildCmdText, string.Empty),
                string.Format(CultureInfo.CurrentCulture, ProjectsSR.ProjectBuildCmdTooltip, string.Empty),
                0x6a,
                CommandBehaviour.CloseSuggestionsBar | CommandBehaviour.CloseHighlights);
            // CancelBuild and CancelDeploy start out Disabled as well as Dynamic.
            commandService.AddCommand("CancelBuild", "Project", "Project",
                ProjectsSR.ProjectCancelBuildCmdText, ProjectsSR.ProjectCancelBuildCmdTooltip,
                0x6B, CommandBehaviour.Disabled | CommandBehaviour.Dynamic);

            commandService.AddCommand("Deploy", "Project", "Project",
                string.Format(CultureInfo.CurrentCulture, ProjectsSR.ProjectDeployCmdText, string.Empty),
                string.Format(CultureInfo.CurrentCulture, ProjectsSR.ProjectDeployCmdTooltip, string.Empty), 0x6C,
                CommandBehaviour.CloseSuggestionsBar | CommandBehaviour.CloseHighlights);
            commandService.AddCommand("CancelDeploy", "Project", "Project",
                ProjectsSR.ProjectCancelDeployCmdText, ProjectsSR.ProjectCancelDeployCmdTooltip,
                0x6D, CommandBehaviour.Disabled | CommandBehaviour.Dynamic);

            commandService.AddCommand("BuildOrder", "Project", "Project",
                ProjectsSR.ProjectBuildOrderCmdText, ProjectsSR.ProjectBuildOrderCmdTooltip, -1,
                CommandBehaviour.None);

            commandService.AddCommand("ConfigurationManager", "Project", "Project",
                ProjectsSR.ProjectCfgManagerCmdText, ProjectsSR.ProjectCfgManagerCmdTooltip, -1,
                CommandBehaviour.None);

            commandService.AddCommand("ProjectItemOpen", "Project", "Project",
                StringsRes.OpenCmdText, StringsRes.OpenCmdTooltip, -1, CommandBehaviour.None);

            commandService.AddCommand("AddNewFile", "Project", "Project",
                ProjectsSR.ProjectAddNewFileCmdText, ProjectsSR.ProjectAddNewFileCmdTooltip,
                0x2b, CommandBehaviour.CloseSuggestionsBar | CommandBehaviour.CloseHighlights);
            commandService.AddCommand("AddExFile", "Project", "Project",
                ProjectsSR.ProjectAddExFileCmdText, ProjectsSR.ProjectAddExFileCmdTooltip,
                0x01, CommandBehaviour.Dynamic);
            commandService.AddCommand("AddFolder", "Project", "Project",
                ProjectsSR.AddFolderCmdText, ProjectsSR.AddFolderCmdTooltip,
                0x29, CommandBehaviour.Dynamic);

            commandService.AddCommand("Exclude", "Project", "Project",
                ProjectsSR.ProjectExcludeCmdText, ProjectsSR.ProjectExcludeCmdTooltip,
                -1, CommandBehaviour.Dynamic);
            // ProjectProperties is registered with an empty caption and tooltip, unlike the other
            // named commands.
            commandService.AddCommand("ProjectProperties", "Project", "Project", "", "",
                0x15, CommandBehaviour.Disabled | CommandBehaviour.Dynamic);

            commandService.AddCommand("SortAlphabetically", "Project", "Project",
                ProjectsSR.SortAlphabeticallyCmdText, ProjectsSR.SortAlphabeticallyCmdToolTip,
                -1, CommandBehaviour.None);
            commandService.AddCommand("SortByObjectType", "Project", "Project",
                ProjectsSR.SortByObjectTypeCmdText, ProjectsSR.SortByObjectTypeCmdToolTip,
                -1, CommandBehaviour.None);
            commandService.AddCommand("GroupByObjectType", "Project", "Project",
                ProjectsSR.GroupByObjectTypeCmdText, ProjectsSR.GroupByObjectTypeCmdToolTip,
                -1, CommandBehaviour.None);

            // The tooltip reuses the caption resource rather than a separate tooltip string.
            commandService.AddCommand("ViewFileInProjectExplorer", "Project", "Project",
                ProjectsSR.ViewInSolutionExplorerCmdText, ProjectsSR.ViewInSolutionExplorerCmdText, -1, CommandBehaviour.None);

            // This command name is reused as the command of the "MenuMoveToProject" bar created
            // further down, which links that submenu to a command under the same group.
            commandService.AddCommand("MenuMoveToProject", "Project", string.Empty, ProjectsSR.MoveToProject, string.Empty, -1,
                CommandBehaviour.Disabled | CommandBehaviour.Dynamic);

            // Creates six slots, MoveToProjectItem0 to MoveToProjectItem5, each placed at position
            // i (0 to 5) on "MenuMoveToProject"; all start Disabled and Dynamic. The controls are
            // added before that bar itself is created further down.
            for (int i = 0; i < 6; i++)
            {
                commandService.AddCommand("MoveToProjectItem" + i, "Project",
                    string.Empty, string.Empty, string.Empty, -1,
                    CommandBehaviour.Disabled | CommandBehaviour.Dynamic);
                commandBarService.AddBarControl(CommandBarControlType.Button, "MoveToProjectItem" + i,
                    "Project", "MenuMoveToProject", i, null);
            }

            // Both UI contexts take their values from gG members that are not shown here.
            contextsService.RegisterUIContext("ProjectExists", gG.JIr);

            contextsService.RegisterUIContext("NoProject", gG.tIY);

            // Auto-visibility makes the project toolbar and the project menu depend on the
            // "ProjectExists" context registered just above.
            contextsService.SetCommandBarAutoVisibility("ToolbarProject", "ProjectExists");

            contextsService.SetCommandBarAutoVisibility("MenuProject", "ProjectExists");

            // The project toolbar is a tool window bar with no parent; the project menu below is
            // placed under "CRMainMenu".
            commandBarService.AddCommandBar(CommandBarType.ToolWindow, "ToolbarProject", ProjectsSR.Project, null,
                20, false, null, null, Guid.Empty);

            commandBarService.AddCommandBar(CommandBarType.Menu, "MenuProject",
                ProjectsSR.ProjectBarDisplayName, "CRMainMenu", 550, false, null, null, Guid.Empty);
            commandBarService.AddCommandBar(CommandBarType.Menu, "MenuMoveToProject",
                ProjectsSR.MoveToProject, "CRFileMenu", 2810, false, "MenuMoveToProject", "Project", Guid.Empty);

            // The configuration combo, the Build button and the Deploy button make up the project
            // toolbar.
            commandBarService.AddBarComboBox(CommandBarControlType.ComboBox, "ProjectCfgCombo",
                "Project", "ToolbarProject", 520, 100, true);
            commandBarService.AddBarControl(CommandBarControlType.Button, "BuildProject", "Project",
                "ToolbarProject", 610, null);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Deploy", "Project",
                "ToolbarProject", 620, null);

            commandBarService.AddBarControl(CommandBarControlType.Button, "ShowObjectView", "Project",
                "CRViewMenu", 1520, null);

            // BuildProject and Deploy are placed a second time here, so the same named command
            // appears on both the toolbar and the project menu.
            commandBarService.AddBarControl(CommandBarControlType.Button, "BuildProject", "Project",
                "MenuProject", 510, null);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Deploy", "Project",
                "MenuProject", 520, null);
            commandBarService.AddBarControl(CommandBarControlType.Button, "BuildOrder", "Project",
                "MenuProject", 550, null);
            commandBarService.AddBarControl(CommandBarControlType.Button, "ConfigurationManager",
                "Project", "MenuProject", 560, null);

            // Menu positions here run in separate bands: 510 to 560, 1520 to 1540, 2010, 3010 to
            // 3020 and 4010.
            commandBarService.AddBarControl(CommandBarControlType.Button, "AddNewFile", "Project",
                "MenuProject", 1520, null);
            commandBarService.AddBarControl(CommandBarControlType.Button, "AddExFile", "Project",
                "MenuProject", 1530, null);
            commandBarService.AddBarControl(CommandBarControlType.Button, "AddFolder", "Project",
                "MenuProject", 1540, null);
            commandBarService.AddBarControl(CommandBarControlType.Button, "Exclude", "Project",
                "MenuProject", 2010, null);
            commandBarService.AddBarControl(CommandBarControlType.Button, "CancelBuild", "Project",
                "MenuProject", 3010, null);
            commandBarService.AddBarControl(CommandBarControlType.Button, "CancelDeploy", "Project",
                "MenuProject", 3020, null);
            commandBarService.AddBarControl(CommandBarControlType.Button, "ProjectProperties",
                "Project",
                "MenuProject", 4010, null);

            // Everything in this branch runs only when the shell reports IdeType.DevStudio; for
            // other IDE types, OpenProject and CloseProject are still registered as commands but
            // are not placed on the File menu.
            if (ServiceManager.Shell.IdeType == IdeType.DevStudio)
            {
                // Creates thirty slots, RecentProject0 to RecentProject29, and puts each one on
                // both "MenuFileRecentProjects" and "PopupRecentFiles" at position i. For example,
                // RecentProject4 lands at position 4 on both bars.
                for (int i = 0; i < 30; i++)
                {
                    commandService.AddCommand("RecentProject" + i, "Project", "", "", "", -1,
                        CommandBehaviour.Disabled | CommandBehaviour.Dynamic);
                    commandBarService.AddBarControl(CommandBarControlType.Button,
                        "RecentProject" + i,
                        "Project",
                        "MenuFileRecentProjects", i, null);
                    commandBarService.AddBarControl(CommandBarControlType.Button,
                        "RecentProject" + i,
                        "Project",
                        "PopupRecentFiles", i, null);
                }

                // As with MenuMoveToProject, this command is named as the command of the
                // recent-projects submenu added next, and that bar is created after its controls
                // were placed on it.
                commandService.AddCommand("RecentProjectsMenu", "Project", "", "", "", -1,
                    CommandBehaviour.None);
                commandBarService.AddCommandBar(CommandBarType.Menu, "MenuFileRecentProjects",
                    ProjectsSR.FileRecentProjectsBarDisplayName, "CRFileMenu", 2520, true,
                    "RecentProjectsMenu",
                    "Project", Guid.Empty);

                // OpenProject and CloseProject go onto the File menu at 1010 and 1020 only inside
                // this branch.
                commandBarService.AddBarControl(CommandBarControlType.Button, "OpenProject", "Project", "CRFileMenu",
                    1010, null);
                commandBarService.AddBarControl(CommandBarControlType.Button, "CloseProject", "Project", "CRFileMenu",
                    1020, null);
            }
        }

        /// <summary>
        /// Binds a handler only for ShowObjectView; the other commands registered above get no
        /// handler from this method. The last argument is passed as null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RegisterCommandHandlers(Devart.Shell.ICommandTarget commandTarget)
        {
            commandTarget.RegisterCommandHandlers("ShowObjectView", "Project",
                new CommandHandler(OnShowObjectView), null);
        }


        /// <summary>
        /// Ignores the command, status and parameter it receives. It looks up a tool window by the
        /// key lm.hI9, casts the result to IWindow and activates it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnShowObjectView(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status,
            object parameter)
        {
            Devart.Shell.IWindow window;

            window = (Devart.Shell.IWindow)Devart.Shell.ServiceManager.Windows.FindToolWindow(lm.hI9);
            window.Activate();
        }
    }

    /// <summary>
    /// Callback type taking a shell window and a flag for whether it is being activated.
    /// </summary>
    internal delegate void WindowActivationHandler(Devart.Shell.IWindow window, bool activate);

    /// <summary>
    /// Callback type taking an NXQ action, a pane name and an argument array.
    /// </summary>
    internal delegate void PaneActionHandler(NXQ action, string paneName, object[] args);

    /// <summary>
    /// Callback type taking a UI context and a flag for whether it is active.
    /// </summary>
    internal delegate void UIContextActiveHandler(Devart.Shell.IUIContext context, bool active);
}
