/*
 * Keeps the shell's active UI contexts in step with the window the user moves to. Active-view
 * changes always trigger a check, and window activation triggers one only while the UI context
 * service is suspended. Each check turns off the contexts activated last time that the new window
 * lacks. It then turns on the new window's contexts and remembers them for the next check.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Devart.Shell.Core.Interfaces.Behavior;

namespace Devart.Shell.Studio
{
	internal class UIContextsMonitor
	{
		/// <summary>
		/// While true, checks leave the active contexts untouched.
		/// </summary>
		protected bool suppressContextChange;
		protected IList<string> oldActiveUIContexts;

		public UIContextsMonitor ()
		{
			ServiceManager.Windows.WindowActiveViewChanged += OnWindowActiveViewChanged;
			ServiceManager.Windows.WindowActivated += Windows_WindowActivated;
		}

		/// <summary>
		/// Any window qualifies while no document window is open. A tool window that provides
		/// contexts qualifies only if it hosts a tool-window control, has contexts and is not
		/// already active. Other windows qualify only as document windows.
		/// </summary>
		private static bool CheckActivatingToolWindow (IWindow window)
		{
			if (!ServiceManager.Windows.Any (w => w is IDocumentWindow)) {
				return true;
			}
			var tW = window as IToolWindow;
			var up = window as IUIContextProvider;
			if (tW != null && up != null) {
				return tW.HostedControl is IToolWindowControl && up.Contexts != null && up.Contexts.Count() > 0 && !UIContext.ExistsInActive (tW);
			}
			return window is IDocumentWindow;
		}

		/// <summary>
		/// Removes duplicates, and gives an empty list for null or non-provider windows.
		/// </summary>
		private static IList<string> GetWindowContext (IWindow window)
		{
			HashSet<string> uclist = new HashSet<string> ();
			var up = window as IUIContextProvider;
			if (up != null && up.Contexts != null) {
				foreach (string c in up.Contexts) {
					uclist.Add (c);
				}
			}
			return uclist.ToArray ();
		}

		private void OnWindowActiveViewChanged (IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
		{
			CheckUIContexts (window);
		}

		private void Windows_WindowActivated (IWindow window)
		{
			if (((ISuspendable)ServiceManager.UIContexts).IsSuspended)
				CheckUIContexts (window);
		}

		private void CheckUIContexts (IWindow window)
		{
			if (!suppressContextChange) {
				if (window == null || CheckActivatingToolWindow (window)) {
					if (oldActiveUIContexts != null) {
						var lastUIContexts = GetWindowContext (window);
						foreach (var oldUiC in oldActiveUIContexts) {
							if (!lastUIContexts.Contains (oldUiC))
								ServiceManager.UIContexts.DeactivateContext (oldUiC);
						}
						oldActiveUIContexts = null;
					}
				}
			}
			// Shared contexts were skipped in the step above, so they stay on.
			if (window != null && !suppressContextChange && CheckActivatingToolWindow (window)) {
				oldActiveUIContexts = GetWindowContext (window);
				foreach (var uc in GetWindowContext(window))
					ServiceManager.UIContexts.ActivateContext (uc);
			}
		}
	}
}
