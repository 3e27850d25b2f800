/*
 * Makes automatically activated UI contexts follow the focused window. It listens for window
 * activation, window close and active view changes. SetContexts first deactivates each
 * Automatically activated context the window does not list. It then activates the window's own
 * contexts as Automatically, leaving manually activated contexts alone.
 */
namespace Devart.Shell.Studio.Services.UIContexts
{
	using System.Collections.Generic;
	using System.Linq;
	using Devart.Shell.Core.Interfaces.Behavior;

	internal class UIContextAutoActivator
	{
		private UIContextsServiceEx owner;

		public UIContextAutoActivator(UIContextsServiceEx owner)
		{
			this.owner = owner;
			IWindowService wndService = ServiceManager.Windows;
			wndService.WindowActiveViewChanged += WndService_WindowActiveViewChanged;
			wndService.WindowActivated += WndService_WindowActivated;
			wndService.WindowClosed += WndService_WindowClosed;
		}

		private UIContextsServiceEx Owner => owner;

		private static bool HasDocWnd(IWindow window)
		{
			// With no document window open, any window, null included, counts.
			if (!ServiceManager.Windows.Any(w => w is IDocumentWindow))
			{
				return true;
			}

			if (window is IToolWindow toolWindow)
			{
				if (window is IUIContextProvider oldProvider)
				{
					// A context-providing tool window counts only when it hosts an
					// IToolWindowControl, lists at least one context and IsActiveToolWindow is
					// false.
					return (toolWindow.HostedControl is IToolWindowControl)
						&& (oldProvider.Contexts != null) && (oldProvider.Contexts.Count() > 0)
						&& !UIContext.IsActiveToolWindow(toolWindow);
				}
			}

			return window is IDocumentWindow;
		}

		private static IList<string> GetWindowContexts(IWindow window)
		{
			// A HashSet drops duplicate context names from the provider.
			var contexts = new HashSet<string>();
			if (window is IUIContextProvider provider)
			{
				if (provider.Contexts != null)
				{
					foreach (string context in provider.Contexts)
					{
						contexts.Add(context);
					}
				}
			}

			return contexts.ToArray();
		}

		private void WndService_WindowActiveViewChanged(IDocumentWindow wnd, IDocumentView oldView, IDocumentView view) => SetContexts(wnd);

		private void WndService_WindowActivated(IWindow window)
		{
			if (((ISuspendable)ServiceManager.UIContexts).IsSuspended)
			{
				SetContexts(window);
			}
		}

		/// <summary>
		/// Re-evaluates against the window now active; when that is null, every Automatically
		/// activated context is deactivated.
		/// </summary>
		private void WndService_WindowClosed(IWindow window) => SetContexts(ServiceManager.Windows.ActiveWindow);

		private void SetContexts(IWindow window)
		{
			if ((window == null) || HasDocWnd(window))
			{
				var activatedContexts = Owner.Contexts;
				var windowtContexts = GetWindowContexts(window);
				foreach (UIContext context in activatedContexts)
				{
					if ((!windowtContexts.Contains(context.Name)) && (context.ActivationType == UIContextActivationType.Automatically))
					{
						Owner.DeactivateContext(context.Name);
					}
				}
			}

			if (HasDocWnd(window))
			{
				foreach (string context in GetWindowContexts(window))
				{
					Owner.ActivateContext(context, UIContextActivationType.Automatically);
				}
			}
		}
	}
}
