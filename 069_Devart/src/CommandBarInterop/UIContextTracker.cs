/*
 * Activates and deactivates UI contexts as windows change. Window events lead to UpdateContexts,
 * which first deactivates the automatically activated contexts the window does not name. It then
 * activates the window's own contexts as Automatically. Contexts activated any other way are left
 * alone, and ShouldTrackWindow decides which windows drive this.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Core.Interfaces.Behavior;
using Devart.Shell.Studio.Services.UIContexts;
using Devart.Shell;

namespace CommandBarInterop
{
    internal class UIContextTracker
    {
        private UIContextManager contextManager;

        public UIContextTracker(UIContextManager manager)
        {
            SetContextManager(manager);
            Devart.Shell.IWindowService windows = Devart.Shell.ServiceManager.Windows;
            windows.WindowActiveViewChanged += OnWindowActiveViewChanged;
            windows.WindowActivated += OnWindowActivated;
            windows.WindowClosed += OnWindowClosed;
        }

        private UIContextManager GetContextManager()
        {
            return contextManager;
        }

        private void SetContextManager(UIContextManager manager)
        {
            contextManager = manager;
        }

        private static bool ShouldTrackWindow(IWindow window)
        {
            // With no document window open, every window is tracked.
            if (!ServiceManager.Windows.Any(w => w is IDocumentWindow))
            {
                return true;
            }

            // A tool window counts only if it hosts an IToolWindowControl, names at least one
            // context and isn't already claimed by an active context. Other windows count only if
            // they are document windows.
            if (window is IToolWindow toolWindow && window is IUIContextProvider provider)
            {
                return toolWindow.HostedControl is IToolWindowControl &&
                    provider.Contexts != null &&
                    provider.Contexts.Count() > 0
                    && !UIContextDefinition.IsToolWindowActiveInContext(toolWindow);
            }

            return window is IDocumentWindow;
        }

        private static IList<string> GetWindowContexts(IWindow window)
        {
            // The set drops duplicate names. A window that isn't a provider, or has null Contexts,
            // gives an empty list.
            HashSet<string> contexts = new HashSet<string>();
            if (window is IUIContextProvider provider && provider.Contexts != null)
            {
                foreach (string item in provider.Contexts)
                {
                    contexts.Add(item);
                }
            }

            return contexts.ToArray();
        }

        private void OnWindowActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
        {
            UpdateContexts(window);
        }

        private void OnWindowActivated(IWindow window)
        {
            // Activation updates contexts only while the contexts service reports itself
            // suspended.
            if (((ISuspendable)Devart.Shell.ServiceManager.UIContexts).IsSuspended)
            {
                UpdateContexts(window);
            }
        }

        private void OnWindowClosed(IWindow window)
        {
            // After a close the active window is used, which may be null.
            UpdateContexts(Devart.Shell.ServiceManager.Windows.ActiveWindow);
        }

        private void UpdateContexts(IWindow window)
        {
            // A null window passes this check, so deactivation runs. Activation below runs only if
            // ShouldTrackWindow(null) is true, which happens when no documents are open, and it
            // then finds no contexts.
            if (window == null || ShouldTrackWindow(window))
            {
                IReadOnlyList<UIContextDefinition> definitions = GetContextManager().H0uhsD5GrOC();
                IList<string> contexts = GetWindowContexts(window);
                foreach (UIContextDefinition item in definitions)
                {
                    if (!contexts.Contains(item.Name) &&
                        item.GetActivationType() == UIContextActivationType.Automatically)
                    {
                        GetContextManager().DeactivateContext(item.Name);
                    }
                }
            }

            if (ShouldTrackWindow(window))
            {
                foreach (string item2 in GetWindowContexts(window))
                {
                    GetContextManager().ActivateContext(item2, UIContextActivationType.Automatically);
                }
            }
        }
    }
}
