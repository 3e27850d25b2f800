/*
 * Keeps one named UI context: a set of command bar names and tool window ids shown when it is
 * activated and hidden when it is deactivated. Bars and windows are looked up by name or id
 * through ServiceManager on each call. Their Visibility value carries the user's choice across a
 * cycle. Activate marks already-visible bars as Visible so Deactivate keeps them, and Deactivate
 * marks bars the user closed as Hidden so the next Activate skips them.
 */
using Devart.Shell.Studio.Services.CommandBars;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Devart.Shell.Studio.Services.UIContexts
{
	[DebuggerDisplay("{Name}")]
	internal class UIContext
	{
		private readonly string name;
		private readonly List<string> commandBarNames = new List<string>();
		private readonly List<Guid> toolWindowIdList = new List<Guid>();
		private readonly IReadOnlyList<string> roCommandBarNameList;
		private readonly IReadOnlyList<Guid> roToolWindowIdList;

		public UIContext(string name)
		{
			this.name = name;
			// Read-only wrappers over the live lists, so callers see later AddBar and
			// AddToolWindow changes but cannot edit the lists.
			roCommandBarNameList = new ReadOnlyCollection<string>(commandBarNames);
			roToolWindowIdList = new ReadOnlyCollection<Guid>(toolWindowIdList);
		}

		public string Name => name;

		public IReadOnlyList<string> CommandBarNames => roCommandBarNameList;

		public IReadOnlyList<Guid> ToolWindowIds => roToolWindowIdList;

		public bool Activated { get; private set; }

		public UIContextActivationType ActivationType { get; private set; }

		private Commands.CommandBarsService CommandBarsService => (Commands.CommandBarsService)ServiceManager.CommandBars;

		private Windows.WindowsService WindowsService => (Windows.WindowsService)ServiceManager.Windows;

		public void Activate(UIContextActivationType type)
		{
			// Repeat calls are ignored, so the first activation's type stays until Deactivate.
			if (Activated)
			{
				return;
			}

			Activated = true;
			ActivationType = type;
			foreach (string name in CommandBarNames)
			{
				ICommandBar commandBar = CommandBarsService.FindCommandBar(name);
				if (commandBar.Visible)
				{
					// A bar that was already visible and for which IsActiveCommandBar is false is
					// marked Visible, so Deactivate leaves it shown.
					if (!IsActiveCommandBar(commandBar))
					{
						commandBar.Visibility = Visibility.Visible;
					}
				}
				else if (commandBar.Visibility != Visibility.Hidden)
				{
					commandBar.Visible = true;
				}
			}

			// Layout updates are held for the whole batch and resumed in finally, even if a lookup
			// throws.
			WindowsService.SuspendUpdateWindowLayout();

			try
			{
				foreach (Guid guid in ToolWindowIds)
				{
					IToolWindow toolWindow = (IToolWindow)WindowsService.FindToolWindow(guid);
					if (toolWindow.Visible)
					{
						if (!IsActiveToolWindow(toolWindow))
						{
							toolWindow.Visibility = WindowVisibility.Visible;
						}
					}
					else if (toolWindow.Visibility != WindowVisibility.Hidden)
					{
						SetWindowVisible(toolWindow, true);
					}
				}
			}
			finally
			{
				WindowsService.ResumeUpdateWindowLayout();
			}
		}

		public void Deactivate()
		{
			if (!Activated)
			{
				return;
			}

			Activated = false;
			ActivationType = UIContextActivationType.None;
			foreach (string name in CommandBarNames)
			{
				ICommandBar commandBar = CommandBarsService.FindCommandBar(name);
				if (commandBar.Visible)
				{
					// The bar stays only if it was marked Visible or IsActiveCommandBar reports
					// it; otherwise it is hidden with this context.
					commandBar.Visible = commandBar.Visibility == Visibility.Visible || IsActiveCommandBar(commandBar);
				}
				else
				{
					commandBar.Visibility = Visibility.Hidden;
				}
			}

			foreach (Guid guid in ToolWindowIds)
			{
				IToolWindow toolWindow = (IToolWindow)WindowsService.FindToolWindow(guid);
				if (toolWindow.Visible)
				{
					if (toolWindow.Visibility != WindowVisibility.Visible && !IsActiveToolWindow(toolWindow))
					{
						SetWindowVisible(toolWindow, false);
					}
				}
				else
				{
					toolWindow.Visibility = WindowVisibility.Hidden;
				}
			}
		}

		internal static bool IsActiveCommandBar(ICommandBar commandBar) => ((UIContextsService)ServiceManager.UIContexts).IsActiveCommandBar(commandBar);

		internal static bool IsActiveToolWindow(IToolWindow toolWindow) => ((UIContextsService)ServiceManager.UIContexts).IsActiveToolWindow(toolWindow);

		internal void AddBar(string name)
		{
			if (!CommandBarNames.Contains(name))
			{
				commandBarNames.Add(name);
			}
		}

		internal void RemoveBar(string name) => commandBarNames.Remove(name);

		internal void RemoveToolWindow(Guid id) => toolWindowIdList.Remove(id);

		internal void AddToolWindow(Guid id)
		{
			if (!ToolWindowIds.Contains(id))
			{
				toolWindowIdList.Add(id);
			}
		}

		/// <summary>
		/// Auto-hiding windows use Show, others ShowNoActivate so focus stays where it was; hiding
		/// closes the window.
		/// </summary>
		protected virtual void SetWindowVisible(IToolWindow window, bool visible)
		{
			if (visible)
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
}
