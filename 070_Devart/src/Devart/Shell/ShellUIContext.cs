/*
 * Represents a named UI context that owns a list of command bar names and a list of tool window
 * ids, and shows or hides those items when the context is switched on or off. The lists are
 * exposed through read-only wrappers over the live lists. Activation and deactivation check every
 * active context through ServiceManager.UIContexts, so an item that another active context also
 * lists is kept visible. The private Activate and Deactivate methods are reached only through the
 * IsActive setter, and each returns at once when the state would not change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Devart.Shell
{
    internal class ShellUIContext : IUIContext
    {
        private bool isActive = false;
        private readonly string name;
        private readonly IReadOnlyList<string> commandBarsView;
        private readonly IReadOnlyList<Guid> toolWindowsView;
        private List<string> commandBarNames = new List<string>();
        private List<Guid> toolWindowIds = new List<Guid>();

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public IReadOnlyList<string> CommandBars
        {
            get
            {
                return this.commandBarsView;
            }
        }

        public IReadOnlyList<Guid> ToolWindows
        {
            get
            {
                return this.toolWindowsView;
            }
        }

        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                if (value)
                    this.Activate();
                else
                    this.Deactivate();
            }
        }

        public ShellUIContext(string name)
        {
            this.name = name;
            // ReadOnlyCollection wraps the list rather than copying it, so these views show later
            // AddCommandBar, AddToolWindow and Remove calls.
            this.commandBarsView = (IReadOnlyList<string>)new ReadOnlyCollection<string>((IList<string>)this.commandBarNames);
            this.toolWindowsView = (IReadOnlyList<Guid>)new ReadOnlyCollection<Guid>((IList<Guid>)this.toolWindowIds);
        }

        /// <summary>
        /// Returns true when any active context lists a bar with this name. Bars are matched by
        /// name here; the tool window check below matches by Guid.
        /// </summary>
        public static bool IsCommandBarInActiveContext(ICommandBar commandBar)
        {
            return ServiceManager.UIContexts.ActiveContexts.Any<IUIContext>((Func<IUIContext, bool>)(c => ((IEnumerable<string>)c.CommandBars).Contains<string>(commandBar.Name)));
        }

        public static bool IsToolWindowInActiveContext(IToolWindow toolWindow)
        {
            return ServiceManager.UIContexts.ActiveContexts.Any<IUIContext>((Func<IUIContext, bool>)(c => ((IEnumerable<Guid>)c.ToolWindows).Contains<Guid>(toolWindow.Id)));
        }

        /// <summary>
        /// A name already present is ignored, so each name appears once and a single Remove call
        /// takes it out fully.
        /// </summary>
        internal void AddCommandBar(string commandBarName)
        {
            if (((IEnumerable<string>)this.CommandBars).Contains<string>(commandBarName))
                return;
            this.commandBarNames.Add(commandBarName);
        }

        internal void RemoveCommandBar(string commandBarName)
        {
            this.commandBarNames.Remove(commandBarName);
        }

        internal void RemoveToolWindow(Guid toolWindowId)
        {
            this.toolWindowIds.Remove(toolWindowId);
        }

        internal void AddToolWindow(Guid toolWindowId)
        {
            if (((IEnumerable<Guid>)this.ToolWindows).Contains<Guid>(toolWindowId))
                return;
            this.toolWindowIds.Add(toolWindowId);
        }

        private void Activate()
        {
            if (this.isActive)
                return;
            // A bar that is already visible is only marked Hide when no active context claims it.
            // A hidden bar is made visible unless its Visibility is already Show.
            foreach (string name in (IEnumerable<string>)this.CommandBars)
            {
                ICommandBar commandBar = ServiceManager.CommandBars[name];
                if (commandBar.Visible)
                {
                    if (!ShellUIContext.IsCommandBarInActiveContext(commandBar))
                        commandBar.Visibility = Visibility.Hide;
                }
                else if (commandBar.Visibility != Visibility.Show)
                    commandBar.Visible = true;
            }
            foreach (Guid id in (IEnumerable<Guid>)this.ToolWindows)
            {
                IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(id);
                if (toolWindow.Visible)
                {
                    if (!ShellUIContext.IsToolWindowInActiveContext(toolWindow))
                        toolWindow.Visibility = WindowVisibility.Hide;
                }
                else if (toolWindow.Visibility != WindowVisibility.Show)
                    this.ChangeToolWindowVisibility(toolWindow, true);
            }
            // The flag is set after the loops, whereas Deactivate clears it before its loops.
            this.isActive = true;
        }

        private void Deactivate()
        {
            if (!this.isActive)
                return;
            this.isActive = false;
            foreach (string name in (IEnumerable<string>)this.CommandBars)
            {
                ICommandBar commandBar = ServiceManager.CommandBars[name];
                // A visible bar stays visible if its Visibility is Hide or another active context
                // lists it, and is hidden otherwise. A bar that was hidden is marked Show.
                if (commandBar.Visible)
                    commandBar.Visible = commandBar.Visibility == Visibility.Hide || ShellUIContext.IsCommandBarInActiveContext(commandBar);
                else
                    commandBar.Visibility = Visibility.Show;
            }
            foreach (Guid id in (IEnumerable<Guid>)this.ToolWindows)
            {
                IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(id);
                if (toolWindow.Visible)
                {
                    // Windows marked Hide, or claimed by another active context, stay open; all
                    // others are closed through ChangeToolWindowVisibility.
                    if (toolWindow.Visibility != WindowVisibility.Hide && !ShellUIContext.IsToolWindowInActiveContext(toolWindow))
                        this.ChangeToolWindowVisibility(toolWindow, false);
                }
                else
                    toolWindow.Visibility = WindowVisibility.Show;
            }
        }

        /// <summary>
        /// Auto-hiding windows are shown by setting Visible, and others by ShowNoActivate. Hiding
        /// always calls Close.
        /// </summary>
        protected virtual void ChangeToolWindowVisibility(IToolWindow toolWindow, bool visible)
        {
            if (visible)
            {
                if (toolWindow.AutoHides)
                    toolWindow.Visible = true;
                else
                    toolWindow.ShowNoActivate();
            }
            else
                toolWindow.Close();
        }
    }
}
