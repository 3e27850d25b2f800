/*
 * Declares the commands with the shared command service, puts some of them on toolbars and menus,
 * and binds execute and update callbacks for part of them through a given command target. Each
 * command is identified by its name together with a group string, mostly "SytaTor", with the
 * summary viewer commands under "Summary"; the handler registrations name the same pairs. The
 * handlers open or activate tool windows looked up by KnownGuids values and start the connection
 * dialog. They also prime the find-object window with a provider, connection and database, and
 * route project commands to the popup provider for the current project's type.
 */
using System;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.Vs {
internal class CommandRegistration
{
    /// <summary>
    /// Each AddCommand call gives a command name, its group, a category, display text, tooltip, a
    /// number and behaviour flags. The numbers repeat across commands (1100, 1010 and 1503 each
    /// appear more than once), and some commands pass -1 with empty text. Only a few commands also
    /// get bar controls here, placed by AddBarControl with a bar name and a number.
    /// </summary>
    static public void RegisterCommands()
    {
        ICommandService cmd = ServiceManager.Commands;
        ICommandBarService bar = ServiceManager.CommandBars;
        cmd.AddCommand("ShowExplorer", "SytaTor", "View", CommonServicesSR.ViewExplorerCmdText,
            CommonServicesSR.ViewExplorerCmdToolTip, 1100,
            CommandBehaviour.None);
        
        cmd.AddCommand("ShowFilterSettings", 
            "SytaTor",
            "View",
            CommonServicesSR.ShowFilterSettings,
            CommonServicesSR.ShowFilterSettingsTooltip, 
            2000, 
            CommandBehaviour.JustInMenu | 
                CommandBehaviour.TextVisibleAlways);

        // This command and the next carry no text or tooltip and pass -1, and RegisterHandlers
        // binds no callback to either.
        cmd.AddCommand("ShowFilterSettingsExplorer",
            "SytaTor",
            "View",
            string.Empty,
            string.Empty,
            -1, 
            CommandBehaviour.None);

        cmd.AddCommand("RemoveFilterOfNodeExplorer",
            "SytaTor",
            "View",
            string.Empty,
            string.Empty,
            -1, 
            CommandBehaviour.None);

        cmd.AddCommand("RemoveFilterOfNode", 
            "SytaTor",
            "View",
            CommonServicesSR.ClearFilter, 
            CommonServicesSR.ClearFilter,
            2020, 
            CommandBehaviour.JustInMenu);

        // Unlike the other commands, ShowExplorerAndViewer passes a null category. It shares text,
        // tooltip and number 1100 with ShowExplorer, and both use one execute handler that tells
        // them apart by name.
        cmd.AddCommand("ShowExplorerAndViewer", 
            "SytaTor", null,
            CommonServicesSR.ViewExplorerCmdText,
            CommonServicesSR.ViewExplorerCmdToolTip, 
            1100,
            CommandBehaviour.None);

        cmd.AddCommand("NewConnection",
            "SytaTor",
            "Database",
            CommonServicesSR.NewConnectionCmdText, 
            CommonServicesSR.NewConnectionCmdToolTip,
            1010, 
            CommandBehaviour.None);

        cmd.AddCommand("FindInDbExplorer", 
            "SytaTor",
            "Database",
            DbStringsRes.FindInDbExplorerCmdText,
            DbStringsRes.FindInDbExplorerCmdTooltip, 
            1100, 
            CommandBehaviour.JustInMenu | 
            CommandBehaviour.TextVisibleAlways);

        cmd.AddCommand("FindObject",
            "SytaTor",
            "Database",
            CommonServicesSR.DatabaseFindCmdText,
            CommonServicesSR.DatabaseFindCmdTooltip, 
            1503, 
            CommandBehaviour.None);

        cmd.AddCommand("FindObjectMenu",
            "SytaTor",
            "Database",
            CommonServicesSR.DatabaseFindCmdText,
            CommonServicesSR.DatabaseFindCmdTooltip, 
            1503, 
            CommandBehaviour.None);

        cmd.AddCommand("ShowObjectResults",
            "SytaTor",
            "View",
            CommonServicesSR.ViewFindObjectsResultsCmdText,
            CommonServicesSR.ViewFindObjectsResultsCmdTooltip,
            1504,
            CommandBehaviour.None);

        cmd.AddCommand("NavigateToSource",
            "SytaTor",
            "Edit",
            CommonServicesSR.NavigateToSourceCmdText,
            CommonServicesSR.NavigateToSourceCmdToolTip,
            1016,
             CommandBehaviour.DynamicVisibilityAndEnable | CommandBehaviour.TextVisibleAlways);

        cmd.AddCommand("ShowSummary", 
            "SytaTor",
            "View",
            CommonServicesSR.ViewSummaryCmdText, 
            CommonServicesSR.ViewSummaryCmdToolTip,
            1101, 
            CommandBehaviour.None);

        #region summary viewer commmands

        // Commands in the "Summary" group live apart from "SytaTor". A handler or bar control must
        // name "Summary" to reach them.
        cmd.AddCommand("NavigateBack", 
            "Summary",
            "ObjectViewer",
            CommonServicesSR.NavigateBackCmdText,
            CommonServicesSR.NavigateBackCmdToolTip,
            64, 
            CommandBehaviour.None);

        cmd.AddCommand("NavigateForward", 
            "Summary",
            "ObjectViewer",
            CommonServicesSR.NavigateForwardCmdText,
            CommonServicesSR.NavigateForwardCmdToolTip,
            65, 
            CommandBehaviour.None);

        cmd.AddCommand("NavigateUp",
            "Summary",
            "ObjectViewer",
            CommonServicesSR.NavigateUpCmdText,
            CommonServicesSR.NavigateUpCmdToolTip,
            71, 
            CommandBehaviour.None);

        cmd.AddCommand("SynchronizeWithDbExplorer", 
            "Summary",
            "ObjectViewer",
            CommonServicesSR.SyncWithDbExplorerCmdText,
            CommonServicesSR.SyncWithDbExplorerCmdText,
            1029, 
            CommandBehaviour.None);

        cmd.AddCommand("SummaryViewProperties",
            "Summary",
            "ObjectViewer",
            CommonServicesSR.SummaryPropertiesCmdText, 
            CommonServicesSR.SummaryPropertiesCmdToolTip,
            21, 
            CommandBehaviour.None);

        cmd.AddCommand("SummaryViewDdl", 
            "Summary",
            "ObjectViewer",
            CommonServicesSR.SummaryDdlCmdText, 
            CommonServicesSR.SummaryDdlCmdToolTip,
            1800, 
            CommandBehaviour.None);

        cmd.AddCommand("SummaryViewData", 
            "Summary",
            "ObjectViewer",
            CommonServicesSR.SummaryDataCmdText, 
            CommonServicesSR.SummaryDataCmdToolTip,
            1802, 
            CommandBehaviour.None);

        #endregion

        // Text and tooltip are formatted here with an empty project name;
        // UpdateSyncMenuItemsHandler formats the same resources again with the current project's
        // name on each update.
        cmd.AddCommand("SynchronizeWithDB",
            "SytaTor",
            "Project",
            string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                CommonServicesSR.ProjectSynchronizeCmdText, string.Empty),
            string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                CommonServicesSR.ProjectSynchronizeCmdTooltip, string.Empty),
            1021, 
            CommandBehaviour.DynamicVisibilityAndEnable |
            CommandBehaviour.TextVisibleAlways);

        // Bar controls refer to a command by name and group, so these strings must match the ones
        // passed to AddCommand above; the toolbar and menu placements take different numbers, 616
        // and 516.
        bar.AddBarControl(CommandBarControlType.Button, 
            "SynchronizeWithDB", "SytaTor", 
            "ToolbarProject", 616, null);
        //the same for the project menu
        bar.AddBarControl(CommandBarControlType.Button,
            "SynchronizeWithDB", "SytaTor",
            "MenuProject", 516, null);

        cmd.AddCommand("AddConnection",
            "SytaTor",
            "Project",
            CommonServicesSR.ProjectAddConnectionCmdText, 
            CommonServicesSR.ProjectAddConnectionCmdTooltip,
            1010, 
             CommandBehaviour.DynamicVisibilityAndEnable | CommandBehaviour.TextVisibleAlways);

        // AddConnection gets the same pair of placements, both with number 716; its shown and
        // enabled state is set by UpdateProjectMenuItemsHandler.
        bar.AddBarControl(CommandBarControlType.Button,
            "AddConnection", "SytaTor",
            "ToolbarProject",
            716, 
            null);
        bar.AddBarControl(CommandBarControlType.Button,
            "AddConnection", "SytaTor",
            "MenuProject",
            716, 
            null);

        cmd.AddCommand("FindInSecurity",
            "SytaTor",
            "Database",
            DbStringsRes.FindInSecurityManager,
            DbStringsRes.FindInSecurityManager,
            1505,
            CommandBehaviour.JustInMenu |
            CommandBehaviour.TextVisibleAlways);

        cmd.AddCommand("AddToProject",
            "SytaTor",
            "Database",
            DbStringsRes.AddLinkToProject,
            DbStringsRes.AddLinkToProject,
            -1, CommandBehaviour.JustInMenu | 
            CommandBehaviour.DynamicVisibilityAndEnable);

        // Adds five more commands, AddToProject0 through AddToProject4, as i runs from 0 to 4;
        // each has no text and passes -1.
        for (int i = 0; i < 5; i++)
        {
            cmd.AddCommand("AddToProject" + i,
                "SytaTor",
                "Database",
                string.Empty,
                string.Empty,
                -1, 
                CommandBehaviour.DynamicVisibilityAndEnable);
        }

        cmd.AddCommand("ShowDataSource",
            "SytaTor",
            "View",
            CommonServicesSR.ViewDataSourceCmdText,
            CommonServicesSR.ViewDataSourceCmdToolTip,
            1106,
            CommandBehaviour.None);

        bar.AddBarControl(CommandBarControlType.Button,
                "ShowDataSource", "SytaTor",
                "CRViewOtherWindowsMenu",
                560, null);
    }

    /// <summary>
    /// Binds an execute callback and, where given, an update callback to each name and group pair;
    /// a null update callback leaves that command with only an execute handler. Several names share
    /// one callback: both explorer commands, both connection-dialog names and both find-object
    /// names.
    /// </summary>
    static public void RegisterHandlers(ICommandTarget ct)
    {
        ct.RegisterCommandHandlers("ShowExplorer",
            "SytaTor", 
            ShowExplorerHandler, null);
        ct.RegisterCommandHandlers("ShowExplorerAndViewer",
            "SytaTor", 
            ShowExplorerHandler, null);

        ct.RegisterCommandHandlers("NewConnection",
            "SytaTor", 
            ShowConnectionDialogHandler, null);
        ct.RegisterCommandHandlers("NewConnectionNew",
            "SytaTor", 
            ShowConnectionDialogHandler, null);

        ct.RegisterCommandHandlers("FindObjectMenu",
            "SytaTor", FindObjectHandler, null);
        ct.RegisterCommandHandlers("FindObject",
            "SytaTor", FindObjectHandler, null);

        ct.RegisterCommandHandlers("ShowObjectResults",
            "SytaTor", ShowFindObjectsResultsHandler, null);

        ct.RegisterCommandHandlers("ShowSummary",
            "SytaTor", ShowSummaryCommandHandler, null);

        ct.RegisterCommandHandlers("AddConnection",
            "SytaTor", 
            ExecuteProjectMenuItemsHandler, 
            UpdateProjectMenuItemsHandler);
        ct.RegisterCommandHandlers("SynchronizeWithDB",
            "SytaTor",
            ExecuteSyncMenuItemsHandler,
            UpdateSyncMenuItemsHandler);

        ct.RegisterCommandHandlers("ShowDataSource",
            "SytaTor", ShowDataSourceViewHandler, null);
    }

    /// <summary>
    /// For ShowExplorerAndViewer the MikeGuid window is shown without activation before the
    /// explorer is activated, so the explorer ends up as the active window; the current connection,
    /// if there is one, is then opened. Plain ShowExplorer only activates the explorer.
    /// </summary>
    static private void ShowExplorerHandler(ICommand command,
        ref CommandStatus status, object args)
    {
        if (command.Name == "ShowExplorerAndViewer")
        {
            ((IWindow)ServiceManager.Windows.FindToolWindow(KnownGuids.MikeGuid)).ShowNoActivate();
        }

        IExplorerService explorer = ServiceManager.GetService<IExplorerService>();               
        explorer.Window.Activate();

        if (command.Name == "ShowExplorerAndViewer" &&
            explorer.CurrentConnection != null)
            explorer.CurrentConnection.Open();
    }

    /// <summary>
    /// Both connection-dialog names land here, and the prompt gets Guid.Empty and true whatever the
    /// args hold.
    /// </summary>
    static private void ShowConnectionDialogHandler(ICommand command,
        ref CommandStatus status, object args)
    {
        ServiceManager.GetService<IDataConnectionService>().
            PromptAndAddConnection(Guid.Empty, true);
    }

    /// <summary>
    /// Prepares the JulietGuid window before showing it. The args carry a provider only when they
    /// are a boxed Guid; otherwise Guid.Empty is passed to SetProvider. With a current explorer
    /// connection, that connection's support and database are taken. A selection can narrow the
    /// database, and with no selection a given provider that differs from the connection's switches
    /// to that provider's default connection.
    /// </summary>
    static private void FindObjectHandler(ICommand command,
        ref CommandStatus status, object args)
    {
        Guid providerInvariantName = Guid.Empty;
        if (args is Guid)
        {
            providerInvariantName = (Guid)args;
        }

        IToolWindow toolWin = ServiceManager.Windows.FindToolWindow(KnownGuids.JulietGuid);
        IFindObjectControl fo = (IFindObjectControl)toolWin.HostedControl;
        if (fo != null)
        {
            IDataConnectionSupport cs = null;
            string database = null;
            try
            {
                fo.SetProvider(providerInvariantName);

                IExplorerService svc = ServiceManager.GetService<IExplorerService>();
                if (svc.CurrentConnection != null)
                {
                    cs = svc.CurrentConnection.ConnectionSupport;
                    database = cs.Database;
                    if (svc.HierarchyWindow.SelectedNodes != null && svc.HierarchyWindow.SelectedNodes.Count > 0)
                    {
                        IDbObject db = null;
                        // Walks up from the first selected node to the nearest node, itself
                        // included, whose object is an IDbObject of type "Database"; for a table
                        // node under a database node named Sales, the walk stops at the Sales
                        // node.
                        INode node = svc.HierarchyWindow.SelectedNodes[0];
                        while (node != null)
                        {
                            db = node.NodeObject as IDbObject;
                            if (db != null && db.ObjectType == "Database")
                                break;
                            node = node.ParentNode;
                        }
                        // When the walk runs past the root, node is null but db may still hold a
                        // non-database object, so the node check is what proves a database was
                        // found. Its name is used only if it belongs to the same connection
                        // support.
                        if (node != null && db != null && db.ConnectionSupport == cs)
                            database = db.Name;
                    }
                    else if(providerInvariantName != Guid.Empty && 
                        cs.Provider != providerInvariantName)
                    {
                        cs = ServiceManager.GetService<IDataConnectionService>().
                            GetDefaultConnection(providerInvariantName).ConnectionSupport;
                        database = cs.Database;
                    }
                }
                // Without a current connection cs stays null, and the control keeps its present
                // connection support.
                if (cs != null)
                    fo.ConnectionSupport = cs;
            }
            finally
            {
                // Runs even when a lookup above throws, so the window is still activated. The
                // database is set after activation, and only when one was found.
                toolWin.Activate();
                if (database != null) fo.InitialDatabase = database;
            }
        }
    }

    private static void ShowFindObjectsResultsHandler(ICommand command, ref CommandStatus status, object args)
    {
        IToolWindow window = ServiceManager.Windows.FindToolWindow(KnownGuids.KiloGuid);
        window.Activate();
    }

    static private void ShowSummaryCommandHandler(ICommand command,
        ref CommandStatus status, object args)
    {
        // Activates the same MikeGuid window that ShowExplorerAndViewer shows without activation.
        IToolWindow window = ServiceManager.Windows.FindToolWindow(KnownGuids.MikeGuid);
        window.Activate();
    }

    /// <summary>
    /// Without a project service the command is hidden and disabled, and status is left as passed
    /// in. With a current project, the popup provider for the project's runtime type sets the state
    /// from the project's selected nodes and supplies the status. With no project, the command is
    /// hidden and status becomes Handled.
    /// </summary>
    private static void UpdateProjectMenuItemsHandler(ICommand command, ref CommandStatus status, object args)
    {
        IProjectService ps = ServiceManager.TryGetService<IProjectService>();
        if (ps == null)
        {
            command.Enabled = command.Visible = false;
            return;
        }
        if (ps.CurrentProject != null)
        {
            IPopupProvider ct = 
                ((IPopupService)ServiceManager.CommandBars).GetPopupProvider(
                ps.CurrentProject.GetType());
            status = ct.UpdateCommand(command, ps.CurrentProject.HierarchyWindow.SelectedNodes);
        }
        else
        {
            command.Enabled = command.Visible = false;
            status = CommandStatus.Handled;
        }
    }

    /// <summary>
    /// Like the update handler, it defers to the popup provider for the current project's type.
    /// Whenever a project service exists, status ends as Handled, whatever the provider returned
    /// and also when no project is open.
    /// </summary>
    private static void ExecuteProjectMenuItemsHandler(ICommand command, ref CommandStatus status, object args)
    {
        IProjectService ps = ServiceManager.TryGetService<IProjectService>();
        if (ps == null) return;
        if (ps.CurrentProject != null)
        {
            IPopupProvider ct = 
                ((IPopupService)ServiceManager.CommandBars).GetPopupProvider(
                ps.CurrentProject.GetType());
            status = ct.InvokeCommand(command, ps.CurrentProject.HierarchyWindow.SelectedNodes);
        }

        if (status != CommandStatus.Handled)
            status = CommandStatus.Handled;
    }

    private static void UpdateSyncMenuItemsHandler(ICommand command, ref CommandStatus status, object args)
    {
        IProject project = ((IProjectService)ServiceManager.GetService(
            typeof(IProjectService))).CurrentProject;
        // A project named Demo inserts "Demo " with a trailing space; no project inserts an empty
        // string, the same value used at registration.
        string projectName = project != null ? project.Name + " " : string.Empty;
        command.Text = string.Format(
            System.Globalization.CultureInfo.CurrentCulture,
            CommonServicesSR.ProjectSynchronizeCmdText, projectName);
        command.ToolTip = string.Format(
            System.Globalization.CultureInfo.CurrentCulture,
            CommonServicesSR.ProjectSynchronizeCmdTooltip, projectName);

        // The command shows only when the project has an active configuration that reports support
        // for the Update operation, and it is then enabled only while the update manager is not
        // busy.
        if (project == null || project.Configurations == null ||
            project.Configurations.ActiveConfiguration == null)
        {
            command.Visible = false;
            command.Enabled = false;
        }
        else
        {
            IProjectConfiguration config = project.Configurations.ActiveConfiguration;
            bool result = false;
            if (!config.SupportsOperation(ProjectUpdateOperation.Update, ref result))
            {
                command.Visible = false;
                command.Enabled = false;
            }
            else
            {
                IProjectUpdateManager fm = (IProjectUpdateManager)
                    ServiceManager.GetService(typeof(IProjectUpdateManager));
                command.Visible = true;
                command.Enabled = !fm.IsBusy;
            }
        }
    }

    /// <summary>
    /// Runs Update on the current project's active configuration; the update handler keeps the
    /// command hidden unless both exist and Update is supported.
    /// </summary>
    private static void ExecuteSyncMenuItemsHandler(ICommand command, ref CommandStatus status, object args)
    {
        int handled;
        ((IProjectService)ServiceManager.GetService(typeof(IProjectService))).CurrentProject.Configurations.
            ActiveConfiguration.PerformOperation(ProjectUpdateOperation.Update, null, 
            0, out handled);
    }

    private static void ShowDataSourceViewHandler(ICommand command,
        ref CommandStatus status, object args)
    {
        // ShowDataSource is also placed on the CRViewOtherWindowsMenu bar, and either way it
        // activates the NovemberGuid window.
        IToolWindow toolWin = ServiceManager.Windows.FindToolWindow(KnownGuids.NovemberGuid);
        toolWin.Activate();
    }
}
}
