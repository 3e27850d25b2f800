/*
 * Builds the SQL search add-in on top of AddInShellBase by adding its commands, toolbar, handlers
 * and shortcuts, and opens the search tool window on request. SetupUI adds the SqlSearch command
 * to the SqlSearchAddin group and places it on a new toolbar. RegisterCommandHandlers binds that
 * same command name and group to OpenSearchWindow and UpdateSearchCommand. RegisterShortcuts binds
 * it to two key chords. The tool window, once found, is cached in a static field shared by every
 * instance.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

using Devart.SytaTor.Integration;
using Devart.SytaTor.Integration.Interfaces;
using Devart.SytaTor.SqlSearch.Interfaces;
using Devart.SytaTor.Utils;
using Devart.Shell;

namespace Devart.SytaTor.SqlSearch.Integration
{
    /// <summary>
    /// Main shell for the SQL Search add-in.
    /// </summary>
    public class SqlSearchShell : AddInShellBase
    {
        /// <summary>
        /// Group name used by every reference to the SqlSearch command here and by the command map
        /// in SqlSearchIntegrationModule, so they all resolve to one command.
        /// </summary>
        public const string SqlSearchAddin = "SqlSearchAddin";

        #region Properties
        protected override string RootConfigurationFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Path.Combine(Path.GetDirectoryName(typeof(SqlSearchShell).Assembly.Location), "App.config"); }
        }

        protected override bool NeedNavigation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }

        protected override bool IsSuggestFeatureSupported
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }
        #endregion

        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SqlSearchShell(AddInInitParameters initParams, IIntegratedServiceProvider provider)
            : base(initParams, provider)
        {
        }
        #endregion

        #region Overrides Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetupUI()
        {
            base.SetupUI();

            SetupHelpCommands();

            ICommandService commands = ServiceManager.Commands;
            // Delete and ClearAll use the result-control hint text as both caption and tooltip.
            commands.AddCommand("Delete", "Standard", "SqlSearch", CommonServicesRes.FindObjectResultsControl_btDrop_Hint,
                CommonServicesRes.FindObjectResultsControl_btDrop_Hint, 9, CommandBehaviour.ShowEnabled);

            commands.AddCommand("ClearAll", "Standard", "SqlSearch", CommonServicesRes.FindObjectResultsControl_btClearAll_Hint,
                CommonServicesRes.FindObjectResultsControl_btClearAll_Hint, 63, CommandBehaviour.ShowEnabled);

            commands.AddCommand("FindInDbExplorer", "SytaTor", "SqlSearch",
                DbStringsRes.FindInDbExplorerCmdText, DbStringsRes.FindInDbExplorerCmdTooltip, 1100,
                CommandBehaviour.ShowChecked | CommandBehaviour.ShowEnabled);

            // The group is registered under the shell module id before the SqlSearch command is
            // added to it.
            commands.RegisterCommandGroup(SqlSearchAddin, ShellConstants.ModuleIdShell);
            commands.AddCommand("SqlSearch", SqlSearchAddin, "Database", "SytaTor Search",
                "SytaTor Search", 4100, CommandBehaviour.Default);

            ICommandBarService commandBars = ServiceManager.CommandBars;

            // The toolbar must exist before AddBarControl refers to it by the name
            // "SytaTorToolbar".
            commandBars.AddCommandBar(CommandBarType.ToolWindow, "SytaTorToolbar", "SytaTor Toolbar",
                null, 1, true, null, null, Guid.Empty);

            // The search button takes position 1 and starts a group, and the help controls follow
            // at position 2.
            commandBars.AddBarControl(CommandBarControlType.Button, "SqlSearch", SqlSearchAddin,
                                      "SytaTorToolbar", 1, CommandBarItemFlags.BeginGroup);

            SetupHelpCommandBar("SytaTorToolbar", 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RegisterCommandHandlers()
        {
            base.RegisterCommandHandlers();
            RegisterHelpMenuCommandHandlers();
            // Binds the SqlSearch command in the SqlSearchAddin group to the two static handlers
            // below.
            RegisterCommandHandlers("SqlSearch", SqlSearchAddin, OpenSearchWindow, UpdateSearchCommand);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RegisterShortcuts(IShortcutRegistrator registrator)
        {
            // Two chords are registered, so the second key works with or without Ctrl held, in the
            // code editor context.
            registrator.Register("SqlSearch", SqlSearchAddin, "Ctrl+D, F", ShortcutUserContext.Code);
            registrator.Register("SqlSearch", SqlSearchAddin, "Ctrl+D, Ctrl+F", ShortcutUserContext.Code);
        }
        #endregion

        #region Helper Members
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool IsRegisteredProduct(IProductInfo productInfo)
        {
            // Always reports the product as not registered.
            return false;
        }

        /// <summary>
        /// Cached tool window shared by all shells, looked up on the first call to
        /// OpenSearchWindow.
        /// </summary>
        static IToolWindow FindSearchResultsWindow;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OpenSearchWindow(ICommand command, ref CommandStatus status, object data)
        {
            if (FindSearchResultsWindow == null)
                FindSearchResultsWindow = ServiceManager.Windows.FindToolWindow(ToolWindows.SqlSearch);

            // A hidden window is activated and given a preferred database. An already visible
            // window is only activated, so its current database choice stays.
            if (!FindSearchResultsWindow.Visible)
            {
                FindSearchResultsWindow.Activate();
                ISearchToolWindow searchToolWindow = FindSearchResultsWindow.HostedControl as ISearchToolWindow;
                if (searchToolWindow != null)
                {
                    var node = ServiceManager.GetService<IIntegratedServiceProvider>().GetService<IObjectExplorerHelper>().GetSelectedNode();
                    // A selected node with DatabaseName "Sales" gives "Sales". No selected node,
                    // or an empty name, gives string.Empty.
                    searchToolWindow.PreferableDatabaseName = node != null && !string.IsNullOrEmpty(node.DatabaseName) ? node.DatabaseName : string.Empty;
                }
            }
            else
                FindSearchResultsWindow.Activate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UpdateSearchCommand(ICommand command, ref CommandStatus status, object data)
        {
            // Keeps the command visible in every state and leaves status unchanged.
            command.Visible = true;
        }
        #endregion
    }
}
