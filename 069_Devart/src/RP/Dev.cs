/*
 * Connects the DevExpress document manager and property grid to the shell's command, window and
 * UI-context services. ShellViewControllerCommand wraps a shell command found by name and
 * category. ShellTabbedViewController adds these commands to the tab context menu, refreshing each
 * one just before its menu item is built, and sends close, close-all, the windows dialog and
 * layout reset to shell commands. ShellUIContext keeps lists of command bars and tool windows and
 * changes their visibility when it is activated or deactivated. UIContextWindowTracker, created by
 * CachedUIContextsService, listens to window events; it activates the contexts a window names and
 * deactivates automatically activated contexts that the window no longer names. The remaining
 * classes expose row caption and tooltip text from the property grid and build the display entries
 * shown for components in the property browser.
 */
using DevExpress.Utils.Menu;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Customization;
using DevExpress.XtraBars.Docking2010.DragEngine;
using DevExpress.XtraBars.Docking2010.Dragging;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Studio.Services.UIContexts;
using Devart.Shell.Core.Interfaces.PropertyBrowser;
using Devart.Shell.Core.Interfaces.Behavior;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;

namespace RP
{
    /// <summary>
    /// Menu command that either forwards to a shell command found by name and category, or runs a
    /// delegate it was given. Caption, image, enabled, visible, checked and executable state are
    /// cached in fields and change only in UpdateState. Callers must therefore call UpdateState
    /// before reading them, because CanExecuteCore returns the cached isExecutable flag.
    /// </summary>
    internal class ShellViewControllerCommand : BaseViewControllerCommand
    {
        private string commandName;

        private string commandCategory;

        /// <summary>
        /// Filled by the ShellCommand getter. It stays null while the lookup finds nothing.
        /// </summary>
        private ICommand command;

        private Action<object> executeAction;

        private Func<object, bool> canExecute;

        private string caption;

        private Image image;

        /// <summary>
        /// Set only by UpdateState. Until the first refresh it is false, so CanExecuteCore reports
        /// the command as not executable.
        /// </summary>
        private bool isExecutable;

        private bool enabled;

        private bool visible;

        private bool isChecked;

        public override string Caption => caption;

        public override Image Image => image;

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            private set
            {
                enabled = value;
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            private set
            {
                visible = value;
            }
        }

        /// <summary>
        /// Every read throws NotSupportedException. These commands supply Caption and Image through
        /// their own overrides instead.
        /// </summary>
        protected override DocumentManagerStringId ID
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Looks the command up lazily. A null result is not stored, so each access repeats the
        /// lookup until the shell has a command with this name and category.
        /// </summary>
        private ICommand ShellCommand
        {
            get
            {
                if (command == null)
                {
                    command = ServiceManager.Commands.FindCommand(commandName, commandCategory);
                }
                return command;
            }
        }

        /// <summary>
        /// Reading this performs the lookup. ShellTabbedViewController uses it to decide whether to
        /// add the pin command to the menu.
        /// </summary>
        public bool IsAvailable => ShellCommand != null;

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            private set
            {
                isChecked = value;
            }
        }

        /// <summary>
        /// Shell-backed form: both execution and the executable check go through the shell command
        /// service, using the stored name and category.
        /// </summary>
        public ShellViewControllerCommand(string commandName, string commandCategory)
        {
            this.commandName = commandName;
            this.commandCategory = commandCategory;
            executeAction = InvokeShellCommand;
            canExecute = CanExecuteShellCommand;
        }

        /// <summary>
        /// Succeeds only when the shell's UpdateCommand returns CommandStatus.Success and the
        /// command is also Enabled and Visible. The command field is read after ShellCommand has
        /// been evaluated earlier in the same expression, so it holds the value that lookup
        /// returned.
        /// </summary>
        private bool CanExecuteShellCommand(object parameter)
        {
            return ((ICommandTarget)ServiceManager.Commands).UpdateCommand(ShellCommand, parameter) == CommandStatus.Success && command.Enabled && command.Visible;
        }

        protected override bool CanExecuteCore(object tabbedDocument)
        {
            return isExecutable;
        }

        /// <summary>
        /// Refreshes every cached value in one call. The display values (image, caption, enabled,
        /// visible, checked) are read from ShellCommand whichever constructor was used.
        /// </summary>
        public void UpdateState(object parameter = null)
        {
            // A null canExecute makes the command executable. Otherwise the delegate decides for
            // the given parameter; the menu calls UpdateState() with no argument, so the parameter
            // is null there.
            isExecutable = canExecute == null || canExecute(parameter);
            image = ShellCommand.Image;
            caption = ShellCommand.Text;
            Enabled = ShellCommand.Enabled;
            Visible = ShellCommand.Visible;
            IsChecked = ShellCommand.Checked;
        }

        /// <summary>
        /// Passes the menu parameter on as the argument of the shell command.
        /// </summary>
        private void InvokeShellCommand(object results)
        {
            ServiceManager.Commands.InvokeCommand(commandName, commandCategory, results);
        }

        protected override void ExecuteCore(IBaseViewController controller, object parameter)
        {
            executeAction(parameter);
        }

        /// <summary>
        /// Delegate-based form: the caption and image given here stay in effect until UpdateState
        /// overwrites them.
        /// </summary>
        public ShellViewControllerCommand(Action<object> executeAction, Func<object, bool> canExecute, string caption, Image image)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
            this.caption = caption;
            this.image = image;
        }
    }
    
    /// <summary>
    /// Interaction listener that runs DoubleClickAction when a double-click lands on a document
    /// layout container, and leaves every other double-click to the base handling.
    /// </summary>
    internal class DocumentDoubleClickListener : DocumentManagerUIViewUIInteractionListener
    {
        private Action doubleClickAction;

        public Action DoubleClickAction
        {
            get
            {
                return doubleClickAction;
            }
            set
            {
                doubleClickAction = value;
            }
        }

        /// <summary>
        /// Returns true to mark the click as handled. DoubleClickAction is called without a null
        /// check, so it must be assigned before such a click arrives.
        /// </summary>
        public override bool OnDoubleClickAction(LayoutElementHitInfo hitInfo)
        {
            if (hitInfo.Element is IDocumentLayoutContainer)
            {
                DoubleClickAction();
                return true;
            }
            return base.OnDoubleClickAction(hitInfo);
        }
    }
    
    /// <summary>
    /// Tabbed-view controller that routes closing, the windows dialog and layout reset to shell
    /// commands, and adds shell commands to the document tab menu.
    /// </summary>
    internal class ShellTabbedViewController : TabbedViewController
    {
        /// <summary>
        /// The nested command classes differ only in the shell command name and category they pass
        /// to the base, and in the group, Order and Index set by their CommandGroup attribute.
        /// </summary>
        [BaseViewControllerCommand.CommandGroup("Common", Order = -1, Index = 0)]
        private class SaveCommand : ShellViewControllerCommand
        {
            public SaveCommand()
                : base("Save", "Standard")
            {
            }
        }

        [BaseViewControllerCommand.CommandGroup("Custom", Order = 0, Index = 3)]
        private class CopyFullPathCommand : ShellViewControllerCommand
        {
            public CopyFullPathCommand()
                : base("CopyFullPath", "Standard")
            {
            }
        }

        [BaseViewControllerCommand.CommandGroup("Custom", Order = 0, Index = 4)]
        private class OpenContainingFolderCommand : ShellViewControllerCommand
        {
            public OpenContainingFolderCommand()
                : base("OpenContaningFolder", "Standard")
            {
            }
        }

        [BaseViewControllerCommand.CommandGroup("Additional", Order = 1, Index = 0)]
        private class PinDocumentCommand : ShellViewControllerCommand
        {
            public PinDocumentCommand()
                : base("PinDocument", "Document")
            {
            }
        }

        [BaseViewControllerCommand.CommandGroup("Common", Order = 0, Index = 2)]
        private class CloseAllUnmodifiedCommand : ShellViewControllerCommand
        {
            public CloseAllUnmodifiedCommand()
                : base("CloseAllUnmodified", "Standard")
            {
            }
        }

        [BaseViewControllerCommand.CommandGroup("Common", Order = 0, Index = 0)]
        private class CloseAllWindowsCommand : ShellViewControllerCommand
        {
            public CloseAllWindowsCommand()
                : base("CloseAllWindows", "Standard")
            {
            }
        }

        /// <summary>
        /// Context menu that refreshes each shell-backed command before its item is built, then
        /// copies the command's caption, visibility, enabled state and image onto that item.
        /// </summary>
        private class ShellTabbedViewControllerMenu : TabbedViewControllerMenu
        {
            public ShellTabbedViewControllerMenu(ITabbedViewController controller)
                : base(controller)
            {
            }

            protected override DXMenuItem CreateMenuItem(object view, BaseViewControllerCommand command)
            {
                DXMenuItem dXMenuItem;
                BaseDocument baseDocument = view as BaseDocument;
                ShellViewControllerCommand shellCommand = command as ShellViewControllerCommand;
                if (shellCommand != null)
                {
                    // Refreshing first means the values copied below, and the checked state read
                    // in CreateMenuCheckItem, match the shell command at the moment the menu is
                    // built.
                    shellCommand.UpdateState();
                }
                // The pin command gets a check item when the view is a document. Every other
                // command, and pin on a non-document view, gets a plain item from the base.
                if (command == pinDocument && baseDocument != null)
                {
                    dXMenuItem = CreateMenuCheckItem(baseDocument, command);
                }
                else
                {
                    dXMenuItem = base.CreateMenuItem(view, command);
                }
                if (shellCommand != null)
                {
                    dXMenuItem.Caption = shellCommand.Caption;
                    dXMenuItem.Visible = shellCommand.Visible;
                    dXMenuItem.Enabled = shellCommand.Enabled;
                    dXMenuItem.Image = shellCommand.Image;
                }
                return dXMenuItem;
            }

            /// <summary>
            /// Sets the checked mark from the IsChecked value that CreateMenuItem has just
            /// refreshed through UpdateState.
            /// </summary>
            protected override DXMenuCheckItem CreateMenuCheckItem(BaseDocument document, BaseViewControllerCommand command)
            {
                DXMenuCheckItem dXMenuCheckItem = base.CreateMenuCheckItem(document, command);
                ShellViewControllerCommand shellCommand = command as ShellViewControllerCommand;
                if (shellCommand != null)
                {
                    dXMenuCheckItem.Checked = shellCommand.IsChecked;
                }
                return dXMenuCheckItem;
            }
        }

        /// <summary>
        /// Static, so every controller shares one instance of each command. Their cached state is
        /// whatever the most recent UpdateState call left.
        /// </summary>
        private static readonly PinDocumentCommand pinDocument = new PinDocumentCommand();

        private static readonly OpenContainingFolderCommand openContainingFolder = new OpenContainingFolderCommand();

        private static readonly CopyFullPathCommand copyFullPath = new CopyFullPathCommand();

        private static readonly SaveCommand save = new SaveCommand();

        private static readonly CloseAllUnmodifiedCommand closeAllUnmodified = new CloseAllUnmodifiedCommand();

        private static readonly CloseAllWindowsCommand closeAllWindows = new CloseAllWindowsCommand();

        /// <summary>
        /// Finds the shell window behind the document, first from its Tag. If there is none, it
        /// searches the document's child controls for a DockPanel whose ID matches a shell tool
        /// window. The result is written back to Tag, so later closes skip the search. A found
        /// window is closed through the shell Close command; otherwise the base close runs.
        /// </summary>
        public override bool Close(BaseDocument document)
        {
            // Does nothing and reports failure while the view is disposing or not yet loaded. The
            // same guard opens CloseAll and CloseAllButThis.
            if (base.View.IsDisposing || !base.View.IsLoaded)
            {
                return false;
            }
            Devart.Shell.IWindow iWindow = document.Tag as Devart.Shell.IWindow;
            if (iWindow == null && document.Control != null)
            {
                foreach (Control control in document.Control.Controls)
                {
                    DevExpress.XtraBars.Docking.DockPanel dockPanel;
                    if ((dockPanel = control as DevExpress.XtraBars.Docking.DockPanel) != null)
                    {
                        Devart.Shell.IToolWindow toolWindow;
                        if ((toolWindow = ServiceManager.Windows.FindToolWindow(dockPanel.ID)) != null)
                        {
                            iWindow = toolWindow;
                            break;
                        }
                    }
                }
                // Written even when no panel matched, in which case Tag becomes null.
                document.Tag = iWindow;
            }
            if (iWindow != null)
            {
                // Reports true only when the shell command returns CommandStatus.Success.
                return ServiceManager.Commands.InvokeCommand("Close", "Standard", iWindow) == Devart.Shell.CommandStatus.Success;
            }
            return base.Close(document);
        }

        public override bool CloseAll()
        {
            if (base.View.IsDisposing || !base.View.IsLoaded)
            {
                return false;
            }
            return ServiceManager.Commands.InvokeCommand("CloseAllWindows", "Standard", null) == Devart.Shell.CommandStatus.Success;
        }

        public override bool CloseAllButThis(BaseDocument document)
        {
            if (base.View.IsDisposing || !base.View.IsLoaded)
            {
                return false;
            }
            // The command argument is null, not the document.
            return ServiceManager.Commands.InvokeCommand("CloseAllButThis", "Standard", null) == Devart.Shell.CommandStatus.Success;
        }

        public ShellTabbedViewController(ShellTabbedView view)
            : base(view)
        {
        }

        /// <summary>
        /// The shell command status is not checked here, nor in ResetLayout.
        /// </summary>
        public override void ShowWindowsDialog()
        {
            ServiceManager.Commands.InvokeCommand("Windows", "Standard", null);
        }

        public override void ResetLayout()
        {
            ServiceManager.Commands.InvokeCommand("ResetWindowsLayout", "Standard", null);
        }

        protected override BaseViewControllerMenu CreateContextMenu()
        {
            return new ShellTabbedViewControllerMenu(this);
        }

        /// <summary>
        /// For a floating dock-panel document, this first records the active panel of its float
        /// form. It then watches DocumentGroups to catch the group the base call adds. After a
        /// successful base call, if that new group has nothing selected, it selects the document
        /// that hosts the recorded panel.
        /// </summary>
        public override bool CreateNewDocumentGroup(Document targetDocument, Orientation orientation, int index)
        {
            DocumentGroup addedGroup = null;
            DevExpress.XtraBars.Docking.DockPanel dockPanel = null;
            CollectionChangedHandler<DocumentGroup> collectionChangedHandler;
            if (targetDocument.IsFloating && targetDocument.IsDockPanel)
            {
                DevExpress.XtraBars.Docking.FloatForm floatForm;
                // All conditions must hold; otherwise dockPanel stays null, no handler is attached
                // and the method acts like the base.
                if ((floatForm = targetDocument.Form as DevExpress.XtraBars.Docking.FloatForm) != null && floatForm.FloatLayout.HasChildren && floatForm.FloatLayout.ActiveChild != null)
                {
                    dockPanel = floatForm.FloatLayout.ActiveChild.Panel;
                }
            }
            // Assigned before the lambda so the variable is definitely assigned when the finally
            // block removes it.
            collectionChangedHandler = null;
            if (dockPanel != null)
            {
                collectionChangedHandler = args =>
                {
                    if (args.ChangedType == CollectionChangedType.ElementAdded)
                    {
                        // If several groups are added during the base call, the last one added is
                        // kept.
                        addedGroup = args.Element;
                    }
                };
                base.View.DocumentGroups.CollectionChanged += collectionChangedHandler;
            }
            try
            {
                if (base.CreateNewDocumentGroup(targetDocument, orientation, index))
                {
                    // Selects at most one item, the first whose dock panel is the recorded one.
                    if (dockPanel != null && addedGroup != null && addedGroup.SelectedDocument == null)
                    {
                        foreach (Document item in addedGroup.Items)
                        {
                            if (item.GetDockPanel() == dockPanel)
                            {
                                addedGroup.SetSelected(item);
                                break;
                            }
                        }
                    }
                    return true;
                }
                return false;
            }
            finally
            {
                // Unsubscribes whether the base call returned true, returned false or threw, so
                // the handler never outlives this call.
                if (dockPanel != null)
                {
                    base.View.DocumentGroups.CollectionChanged -= collectionChangedHandler;
                }
            }
        }

        /// <summary>
        /// The shell commands follow the base commands in the list. Pin is added only when the
        /// shell actually has a PinDocument command.
        /// </summary>
        protected override void GetCommandsCore(BaseDocument document, IList<BaseViewControllerCommand> commands)
        {
            base.GetCommandsCore(document, commands);
            commands.Add(save);
            commands.Add(copyFullPath);
            commands.Add(openContainingFolder);
            commands.Add(closeAllUnmodified);
            commands.Add(closeAllWindows);
            if (pinDocument.IsAvailable)
            {
                commands.Add(pinDocument);
            }
        }
    }
    
    /// <summary>
    /// Named UI context listing command bar names and tool window ids. Activate and Deactivate
    /// change those items' Visible and Visibility values, checking whether each item also belongs
    /// to an active context.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    internal class ShellUIContext
    {
        private readonly string name;

        /// <summary>
        /// Read-only wrappers made once in the constructor over the lists below, so later additions
        /// and removals show through them.
        /// </summary>
        private readonly IReadOnlyList<string> commandBarsView;

        private readonly IReadOnlyList<Guid> toolWindowsView;

        /// <summary>
        /// AddCommandBar and AddToolWindow keep duplicates out of these lists.
        /// </summary>
        private List<string> commandBars = new List<string>();

        private List<Guid> toolWindows = new List<Guid>();

        private bool isActive;

        private UIContextActivationType activationType;

        public string Name => name;

        public IReadOnlyList<string> CommandBars => commandBarsView;

        public IReadOnlyList<Guid> ToolWindows => toolWindowsView;

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            private set
            {
                isActive = value;
            }
        }

        public UIContextActivationType ActivationType
        {
            get
            {
                return activationType;
            }
            private set
            {
                activationType = value;
            }
        }

        private ShellCommandBarService CommandBarService => (ShellCommandBarService)ServiceManager.CommandBars;

        private z4.SI WindowService => (z4.SI)ServiceManager.Windows;

        public ShellUIContext(string name)
        {
            this.name = name;
            commandBarsView = new ReadOnlyCollection<string>(commandBars);
            toolWindowsView = new ReadOnlyCollection<Guid>(toolWindows);
        }

        /// <summary>
        /// Returns early if already active, so a second call leaves the original ActivationType in
        /// place. For each command bar: if it is visible and not in an active context, its
        /// Visibility becomes DisableIfNotInUIContext; if it is hidden and its Visibility is not
        /// Visible, it is made visible. Tool windows follow the same pattern, with Hidden as the
        /// visibility and SetToolWindowVisible used to show them.
        /// </summary>
        public void Activate(UIContextActivationType activationType)
        {
            if (IsActive)
            {
                return;
            }
            IsActive = true;
            ActivationType = activationType;
            foreach (string item in CommandBars)
            {
                IStudioCommandBar commandBar = CommandBarService.p5l(item);
                if (commandBar.Visible)
                {
                    if (!IsCommandBarInActiveContext(commandBar))
                    {
                        commandBar.Visibility = Devart.Shell.Visibility.DisableIfNotInUIContext;
                    }
                }
                else if (commandBar.Visibility != Devart.Shell.Visibility.Visible)
                {
                    commandBar.Visible = true;
                }
            }
            // The finally block keeps BeginLayout and EndLayout paired even if a lookup, cast or
            // show throws partway through the list.
            WindowService.BeginLayout();
            try
            {
                foreach (Guid item2 in ToolWindows)
                {
                    // The cast throws if the shell returns a tool window that does not implement
                    // IDockableToolWindow.
                    IDockableToolWindow rE = (IDockableToolWindow)((IWindowService)WindowService).FindToolWindow(item2);
                    if (rE.Visible)
                    {
                        if (!IsToolWindowInActiveContext(rE))
                        {
                            rE.Visibility = Devart.Shell.WindowVisibility.Hidden;
                        }
                    }
                    else if (rE.Visibility != Devart.Shell.WindowVisibility.Visible)
                    {
                        SetToolWindowVisible(rE, isVisible: true);
                    }
                }
            }
            finally
            {
                WindowService.EndLayout();
            }
        }

        /// <summary>
        /// Returns early if not active. A visible command bar stays visible only if its Visibility
        /// is DisableIfNotInUIContext or it is in an active context; a hidden one has its
        /// Visibility reset to Visible. A visible tool window is closed only if its Visibility is
        /// not Hidden and it is outside every active context; a hidden one gets Visibility Visible.
        /// Unlike Activate, this runs without a BeginLayout/EndLayout bracket.
        /// </summary>
        public void Deactivate()
        {
            if (!IsActive)
            {
                return;
            }
            IsActive = false;
            ActivationType = UIContextActivationType.None;
            foreach (string item in CommandBars)
            {
                IStudioCommandBar commandBar = CommandBarService.p5l(item);
                if (commandBar.Visible)
                {
                    commandBar.Visible = commandBar.Visibility == Devart.Shell.Visibility.DisableIfNotInUIContext || IsCommandBarInActiveContext(commandBar);
                }
                else
                {
                    commandBar.Visibility = Devart.Shell.Visibility.Visible;
                }
            }
            foreach (Guid item2 in ToolWindows)
            {
                IDockableToolWindow rE = (IDockableToolWindow)((IWindowService)WindowService).FindToolWindow(item2);
                if (rE.Visible)
                {
                    if (rE.Visibility != Devart.Shell.WindowVisibility.Hidden && !IsToolWindowInActiveContext(rE))
                    {
                        SetToolWindowVisible(rE, isVisible: false);
                    }
                }
                else
                {
                    rE.Visibility = Devart.Shell.WindowVisibility.Visible;
                }
            }
        }

        /// <summary>
        /// Casts the registered UI contexts service to UIContextsService and returns rYv for the
        /// bar; the cast throws if the service is of another type.
        /// </summary>
        internal static bool IsCommandBarInActiveContext(IStudioCommandBar commandBar)
        {
            return ((UIContextsService)ServiceManager.UIContexts).rYv(commandBar);
        }

        /// <summary>
        /// Same cast as above, returning KYO for the tool window.
        /// </summary>
        internal static bool IsToolWindowInActiveContext(Devart.Shell.IToolWindow toolWindow)
        {
            return ((UIContextsService)ServiceManager.UIContexts).KYO(toolWindow);
        }

        /// <summary>
        /// Uses default string equality, which is case-sensitive: "Debug" and "debug" would both be
        /// stored.
        /// </summary>
        internal void AddCommandBar(string commandBar)
        {
            if (!CommandBars.Contains(commandBar))
            {
                commandBars.Add(commandBar);
            }
        }

        internal void RemoveCommandBar(string commandBar)
        {
            commandBars.Remove(commandBar);
        }

        internal void RemoveToolWindow(Guid toolWindow)
        {
            toolWindows.Remove(toolWindow);
        }

        internal void AddToolWindow(Guid toolWindow)
        {
            if (!ToolWindows.Contains(toolWindow))
            {
                toolWindows.Add(toolWindow);
            }
        }

        /// <summary>
        /// When showing, auto-hiding windows use Show and all others use ShowNoActivate. When
        /// hiding, the window is closed. ToolWindowUIContext overrides this.
        /// </summary>
        protected virtual void SetToolWindowVisible(Devart.Shell.IToolWindow window, bool isVisible)
        {
            if (isVisible)
            {
                if (window.AutoHides)
                {
                    window.Show();
                }
                else
                {
                    window.ShowNoActivate();
                }
            }
            else
            {
                window.Close();
            }
        }
    }

    /// <summary>
    /// Subscribes to three shell window events in its constructor and, on each one, recomputes
    /// which contexts should be active for the relevant window.
    /// </summary>
    internal class UIContextWindowTracker
    {
        private CachedUIContextsService manager;

        private CachedUIContextsService Manager
        {
            get
            {
                return manager;
            }
            set
            {
                manager = value;
            }
        }

        public UIContextWindowTracker(CachedUIContextsService manager)
        {
            Manager = manager;
            IWindowService windows = ServiceManager.Windows;
            windows.WindowActiveViewChanged += OnWindowActiveViewChanged;
            windows.WindowActivated += OnWindowActivated;
            windows.WindowClosed += OnWindowClosed;
        }

        /// <summary>
        /// With no document window open, every window counts, including null. Otherwise, a tool
        /// window that provides contexts counts only if its hosted control is an
        /// IToolWindowControl, it names at least one context, and
        /// ShellUIContext.IsToolWindowInActiveContext returns false for it. Any other window counts
        /// only if it is a document window. Example: with one document open, a null window returns
        /// false.
        /// </summary>
        private static bool CanAffectContexts(Devart.Shell.IWindow window)
        {
            if (!ServiceManager.Windows.Any((Devart.Shell.IWindow w) => w is Devart.Shell.IDocumentWindow))
            {
                return true;
            }
            Devart.Shell.IToolWindow toolWindow = window as Devart.Shell.IToolWindow;
            Devart.Shell.IUIContextProvider iUIContextProvider = window as Devart.Shell.IUIContextProvider;
            if (toolWindow != null && iUIContextProvider != null)
            {
                return toolWindow.HostedControl is Devart.Shell.IToolWindowControl && iUIContextProvider.Contexts != null && iUIContextProvider.Contexts.Count() > 0 && !ShellUIContext.IsToolWindowInActiveContext(toolWindow);
            }
            return window is Devart.Shell.IDocumentWindow;
        }

        /// <summary>
        /// The HashSet drops repeated names. A null window, a window without a provider, or a null
        /// Contexts gives an empty array.
        /// </summary>
        private static IList<string> GetContexts(Devart.Shell.IWindow window)
        {
            HashSet<string> hashSet = new HashSet<string>();
            Devart.Shell.IUIContextProvider iUIContextProvider = window as Devart.Shell.IUIContextProvider;
            if (iUIContextProvider != null && iUIContextProvider.Contexts != null)
            {
                foreach (string context in iUIContextProvider.Contexts)
                {
                    hashSet.Add(context);
                }
            }
            return hashSet.ToArray();
        }

        private void OnWindowActiveViewChanged(Devart.Shell.IDocumentWindow window, Devart.Shell.IDocumentView oldView, Devart.Shell.IDocumentView newView)
        {
            UpdateContexts(window);
        }

        /// <summary>
        /// Activation changes contexts only while the UI contexts service reports IsSuspended.
        /// Active-view changes and closes always update.
        /// </summary>
        private void OnWindowActivated(Devart.Shell.IWindow window)
        {
            if (((ISuspendable)ServiceManager.UIContexts).IsSuspended)
            {
                UpdateContexts(window);
            }
        }

        /// <summary>
        /// Recomputes for whichever window is now active, which may be null.
        /// </summary>
        private void OnWindowClosed(Devart.Shell.IWindow window)
        {
            UpdateContexts(ServiceManager.Windows.ActiveWindow);
        }

        /// <summary>
        /// Works in two phases. First, for a null window or one that counts, it deactivates every
        /// context from LYe that was activated Automatically and is not named by the window;
        /// contexts activated any other way are kept. Then, if the window counts, it activates each
        /// of its contexts as Automatically. Example: a window naming only A, with A and B both
        /// automatically active, deactivates B and activates A again.
        /// </summary>
        private void UpdateContexts(Devart.Shell.IWindow window)
        {
            if (window == null || CanAffectContexts(window))
            {
                IReadOnlyList<ShellUIContext> iReadOnlyList = Manager.LYe();
                IList<string> list = GetContexts(window);
                foreach (ShellUIContext item in iReadOnlyList)
                {
                    if (!list.Contains(item.Name) && item.ActivationType == UIContextActivationType.Automatically)
                    {
                        Manager.DeactivateContext(item.Name);
                    }
                }
            }
            if (CanAffectContexts(window))
            {
                foreach (string item2 in GetContexts(window))
                {
                    Manager.ActivateContext(item2, UIContextActivationType.Automatically);
                }
            }
        }
    }
    
    /// <summary>
    /// Context whose tool windows are shown or hidden by setting Visible between T2a(true) and
    /// T2a(false). The finally block makes the false call run even if setting Visible throws.
    /// </summary>
    internal class ToolWindowUIContext : ShellUIContext
    {
        public ToolWindowUIContext(string name)
            : base(name)
        {
        }

        protected override void SetToolWindowVisible(Devart.Shell.IToolWindow window, bool isVisible)
        {
            IDockableToolWindow rE = (IDockableToolWindow)window;
            rE.T2a(true);
            try
            {
                rE.Visible = isVisible;
            }
            finally
            {
                rE.T2a(false);
            }
        }
    }

    /// <summary>
    /// Creates every context as a ToolWindowUIContext. Its constructor builds the tracker, which
    /// subscribes to shell window events at once.
    /// </summary>
    internal class CachedUIContextsService : UIContextsServiceCacheable
    {
        private readonly UIContextWindowTracker windowTracker;

        internal override ShellUIContext CreateContextIntance(string contextName)
        {
            return new ToolWindowUIContext(contextName);
        }

        public CachedUIContextsService()
        {
            windowTracker = new UIContextWindowTracker(this);
        }
    }
    
    /// <summary>
    /// Makes the protected caption and tooltip text methods callable from outside the row.
    /// </summary>
    internal class ExtendedRowProperties : PGridRowProperties
    {
        public string GetCaptionText()
        {
            return GetTextCaption();
        }

        public string GetToolTipText()
        {
            return GetTextToolTip();
        }
    }

    /// <summary>
    /// Editor row whose properties object is an ExtendedRowProperties, so callers can cast the
    /// row's properties to reach the text methods.
    /// </summary>
    internal class ExtendedEditorRow : PGridEditorRow
    {
        protected override RowProperties CreateRowProperties()
        {
            return new ExtendedRowProperties();
        }
    }

    /// <summary>
    /// Property grid that builds its editor rows as ExtendedEditorRow.
    /// </summary>
    internal class ExtendedPropertyGridControl : PropertyGridControl
    {
        public ExtendedPropertyGridControl()
        {
        }

        public override BaseRow CreateEditorRow()
        {
            return new ExtendedEditorRow();
        }
    }

    /// <summary>
    /// This class represents all objects in PopertyEditor.
    /// </summary>
    internal class PropertyBrowserItem : IComparable
    {
        /// <summary>
        /// The object this entry describes; it is passed unchanged to the adapter and to
        /// type-descriptor lookups.
        /// </summary>
        private readonly object component;

        private bool isVisible;

        private readonly string itemName;

        private readonly string displayText;

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            private set
            {
                isVisible = value;
            }
        }

        private string ItemName => itemName;

        private string DisplayText => displayText;

        public object Component => component;

        public override string ToString()
        {
            return DisplayText;
        }

        /// <summary>
        /// Orders entries by item name using culture-sensitive string.Compare, where a null name
        /// sorts before any other. Any object that is not an entry, including null, compares as
        /// smaller, so this entry sorts after it.
        /// </summary>
        public int CompareTo(object obj)
        {
            PropertyBrowserItem other;
            if ((other = obj as PropertyBrowserItem) != null)
            {
                return string.Compare(ItemName, other.ItemName);
            }
            return 1;
        }

        /// <summary>
        /// The name comes from the adapter's GetItemName, falling back to GetComponentName when
        /// there is no adapter or it returns null. The type comes from GetItemType, falling back to
        /// GetClassName the same way. Visibility is true when there is no adapter. The type feeds
        /// only the display text and is not stored.
        /// </summary>
        public PropertyBrowserItem(IPropertyBrowserItemAdapter itemAdapter, object component)
        {
            this.component = component;
            ICustomTypeDescriptor customTypeDescriptor = GetTypeDescriptor(component);
            string text;
            if (itemAdapter == null)
            {
                text = null;
            }
            else
            {
                text = itemAdapter.GetItemName(component);
            }
            if (text == null)
            {
                text = GetComponentName(customTypeDescriptor, component);
            }
            itemName = text;
            string text2;
            if (itemAdapter == null)
            {
                text2 = null;
            }
            else
            {
                text2 = itemAdapter.GetItemType(component);
            }
            if (text2 == null)
            {
                text2 = GetClassName(customTypeDescriptor, component);
            }
            string e = text2;
            IsVisible = itemAdapter?.IsVisible(component) ?? true;
            displayText = FormatDisplayText(ItemName, e);
        }

        /// <summary>
        /// Example: name "grid1" and type "Grid" give "&lt;b&gt;grid1&lt;/b&gt;  Grid", with two
        /// spaces before the type.
        /// </summary>
        private static string FormatDisplayText(string name, string type)
        {
            return "<b>" + name + "</b>  " + type;
        }

        /// <summary>
        /// Uses the component itself when it implements ICustomTypeDescriptor; otherwise it asks
        /// TypeDescriptor for the component's provider and that provider's descriptor. The result
        /// is null only if that call yields null.
        /// </summary>
        private static ICustomTypeDescriptor GetTypeDescriptor(object component)
        {
            return ((!(component is ICustomTypeDescriptor customTypeDescriptor)) ? TypeDescriptor.GetProvider(component)?.GetTypeDescriptor(component) : customTypeDescriptor);
        }

        /// <summary>
        /// Any descriptor decides the name, even if it returns null. The site name, when non-empty,
        /// and then the short type name are used only when there is no descriptor.
        /// </summary>
        private static string GetComponentName(ICustomTypeDescriptor typeDescriptor, object component)
        {
            if (typeDescriptor != null)
            {
                return typeDescriptor.GetComponentName();
            }
            ISite iSite = (component as IComponent)?.Site;
            if (iSite != null && !string.IsNullOrEmpty(iSite.Name))
            {
                return iSite.Name;
            }
            return component.GetType().Name;
        }

        /// <summary>
        /// Without a descriptor, the namespace-qualified type name is used; otherwise the
        /// descriptor's class name is returned.
        /// </summary>
        private static string GetClassName(ICustomTypeDescriptor typeDescriptor, object component)
        {
            if (typeDescriptor == null)
            {
                return component.GetType().FullName;
            }
            return typeDescriptor.GetClassName();
        }
    }
}
