/*
 * Named group of command bar names and tool window ids that are shown when the context activates
 * and hidden when it deactivates. An item's Visibility records a choice that outlives the context:
 * Visible keeps it shown after deactivation, Hidden stops activation from showing it. Other active
 * contexts, checked through ExistsInActive, keep shared items shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Devart.Shell
{
	internal class UIContext : IUIContext
	{
		private bool isActive;
		private List<string> commandBars = new List<string>();
		private List<Guid> windows = new List<Guid>();

		public UIContext(string name)
		{
			Name = name;
			// The read-only views wrap the private lists, so they reflect later additions and
			// removals.
			CommandBars = new ReadOnlyCollection<string>(commandBars);
			ToolWindows = new ReadOnlyCollection<Guid>(windows);
		}

		public string Name { get; }

		public static bool ExistsInActive(ICommandBar cmdBar)
		{
			return ServiceManager.UIContexts.ActiveContexts.Any(c => c.CommandBars.Contains(cmdBar.Name));
		}

		public static bool ExistsInActive(IToolWindow toolWnd)
		{
			return ServiceManager.UIContexts.ActiveContexts.Any(c => c.ToolWindows.Contains(toolWnd.Id));
		}

		public IReadOnlyList<string> CommandBars { get; }

		public IReadOnlyList<Guid> ToolWindows { get; }

		public bool IsActive
		{
			get
			{
				return this.isActive;
			}

			// Activate and Deactivate return at once when the state already matches, so repeated
			// assignments do nothing.
			set
			{
				if (value)
				{
					this.Activate();
				}
				else
				{
					this.Deactivate();
				}
			}
		}

		/// <summary>
		/// Duplicates are ignored; removing a missing name or id has no effect.
		/// </summary>
		internal void AddCommandBar(string commandBarName)
		{
			if (!this.CommandBars.Contains(commandBarName))
			{
				this.commandBars.Add(commandBarName);
			}
		}

		internal void RemoveCommandBar(string commandBarName)
		{
			this.commandBars.Remove(commandBarName);
		}

		internal void RemoveWindow(Guid windowId)
		{
			this.windows.Remove(windowId);
		}

		internal void AddWindow(Guid windowId)
		{
			if (!this.ToolWindows.Contains(windowId))
			{
				this.windows.Add(windowId);
			}
		}

		/// <summary>
		/// An item already visible and not held by another active context is marked Visible so
		/// deactivation leaves it shown; a hidden item is shown unless marked Hidden. isActive is
		/// set only after both loops.
		/// </summary>
		private void Activate()
		{
			if (this.isActive)
			{
				return;
			}

			foreach (var commandBarName in this.CommandBars)
			{
				var cmdBar = ServiceManager.CommandBars[commandBarName];
				
				if (cmdBar.Visible)
				{
					if (!ExistsInActive(cmdBar))
					{
						cmdBar.Visibility = Visibility.Visible;
					}
				}
				else
				{
					if (cmdBar.Visibility != Visibility.Hidden)
					{
						cmdBar.Visible = true;
					}
				}
			}

			foreach (var windowId in this.ToolWindows)
			{
				var toolWnd = ServiceManager.Windows.FindToolWindow(windowId);

				if (toolWnd.Visible)
				{
					if (!ExistsInActive(toolWnd))
					{
						toolWnd.Visibility = WindowVisibility.Visible;
					}
				}
				else
				{
					if (toolWnd.Visibility != WindowVisibility.Hidden)
					{
						this.ChangeToolWindowVisibility(toolWnd, true);
					}
				}
			}

			this.isActive = true;
		}

		/// <summary>
		/// isActive is cleared first. A visible item stays only if marked Visible or held by
		/// another active context; an item already hidden is marked Hidden so the next activation
		/// leaves it hidden.
		/// </summary>
		private void Deactivate()
		{
			if (!this.isActive)
			{
				return;
			}

			this.isActive = false;

			foreach (var commandBarName in this.CommandBars)
			{
				var cmdBar = ServiceManager.CommandBars[commandBarName];

				if (cmdBar.Visible)
				{
					cmdBar.Visible = cmdBar.Visibility == Visibility.Visible || ExistsInActive(cmdBar);
				}
				else
				{
					cmdBar.Visibility = Visibility.Hidden;
				}
			}

			foreach (var windowId in this.ToolWindows)
			{
				var toolWnd = ServiceManager.Windows.FindToolWindow(windowId);

				if (toolWnd.Visible)
				{
					if (toolWnd.Visibility != WindowVisibility.Visible && !ExistsInActive(toolWnd))
					{
						this.ChangeToolWindowVisibility(toolWnd, false);
					}
				}
				else
				{
					toolWnd.Visibility = WindowVisibility.Hidden;
				}
			}
		}

		/// <summary>
		/// Auto-hiding windows are shown by setting Visible, others through ShowNoActivate; hiding
		/// closes the window.
		/// </summary>
		protected virtual void ChangeToolWindowVisibility(IToolWindow toolWnd, bool show)
		{
			if (show)
			{
				if (toolWnd.AutoHides)
				{
					toolWnd.Visible = true;
				}
				else
				{
					toolWnd.ShowNoActivate();
				}
			}
			else
			{
				toolWnd.Close();
			}
		}
	}
}
