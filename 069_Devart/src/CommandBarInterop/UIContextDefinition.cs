/*
 * Holds one named UI context: the command bar names and tool window ids it governs, whether it is
 * active, and how it was activated. Activate and Deactivate walk both lists and flip each bar's
 * and window's Visible and Visibility. Before hiding an item, they ask the contexts service
 * whether an active context still claims it. The active flag guards both methods, so repeated
 * calls do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Studio.Services.CommandBars;
using Devart.Shell.Studio.Services.UIContexts;

namespace CommandBarInterop
{
    [System.Diagnostics.DebuggerDisplay("{Name}")]
    internal class UIContextDefinition
    {
        private readonly string name;
        /// <summary>
        /// These are read-only views over the private lists, created once in the constructor, so
        /// callers see later additions and removals through them.
        /// </summary>
        private readonly IReadOnlyList<string> contextNames;
        private readonly List<string> contextNameList = new List<string>();
        private readonly IReadOnlyList<System.Guid> toolWindowIds;
        private readonly List<System.Guid> toolWindowIdList = new List<System.Guid>();
        private bool isActive;
        private UIContextActivationType activationType;

        public UIContextDefinition(string name)
        {
            this.name = name;
            contextNames = new System.Collections.ObjectModel.ReadOnlyCollection<string>(contextNameList);
            toolWindowIds = new System.Collections.ObjectModel.ReadOnlyCollection<System.Guid>(toolWindowIdList);
        }

        public string Name
        {
            get { return name; }
        }

        public IReadOnlyList<string> GetContextNames()
        {
            return contextNames;
        }

        public IReadOnlyList<System.Guid> GetToolWindowIds()
        {
            return toolWindowIds;
        }

        public bool IsActive()
        {
            return isActive;
        }

        private void SetIsActive(bool value)
        {
            isActive = value;
        }

        public UIContextActivationType GetActivationType()
        {
            return activationType;
        }

        private void SetActivationType(UIContextActivationType value)
        {
            activationType = value;
        }

        private CommandBarsService GetCommandBarsService()
        {
            return (CommandBarsService)Devart.Shell.ServiceManager.CommandBars;
        }

        private ToolWindowService GetToolWindowService()
        {
            return (ToolWindowService)Devart.Shell.ServiceManager.Windows;
        }

        public void Activate(UIContextActivationType activation)
        {
            // A repeated activation while active is ignored, so the first activation type stays
            // until Deactivate.
            if (IsActive())
            {
                return;
            }

            SetIsActive(true);
            SetActivationType(activation);
            // A visible bar that no active context claims is marked Hidden in Visibility. A hidden
            // bar whose Visibility isn't Visible is shown.
            foreach (string item in GetContextNames())
            {
                ICommandBar obj = GetCommandBarsService().TJghKtgKJMC(item);
                if (obj.Visible)
                {
                    if (!IsCommandBarActiveInContext(obj))
                    {
                        obj.Visibility = Visibility.Hidden;
                    }
                }
                else if (obj.Visibility != Visibility.Visible)
                {
                    obj.Visible = true;
                }
            }

            // r9ChBMsQpYS and EyLhBWvtUvU bracket the tool window loop. The finally keeps the
            // second call even when a lookup or a show throws.
            GetToolWindowService().r9ChBMsQpYS();
            try
            {
                foreach (System.Guid item2 in GetToolWindowIds())
                {
                    // FindToolWindow's result is cast to DockedToolWindow, so each id must resolve
                    // to such a window.
                    DockedToolWindow obj2 = (DockedToolWindow)GetToolWindowService().FindToolWindow(item2);
                    if (obj2.Visible)
                    {
                        if (!IsToolWindowActiveInContext(obj2))
                        {
                            obj2.Visibility = WindowVisibility.Hidden;
                        }
                    }
                    else if (obj2.Visibility != WindowVisibility.Visible)
                    {
                        // Hidden windows are shown through ApplyToolWindowVisibility, so a
                        // subclass can change how.
                        ApplyToolWindowVisibility(obj2, true);
                    }
                }
            }
            finally
            {
                GetToolWindowService().EyLhBWvtUvU();
            }
        }

        public void Deactivate()
        {
            if (!IsActive())
            {
                return;
            }

            // The flag is cleared before the loops, so the in-context checks below run with this
            // context already inactive.
            SetIsActive(false);
            SetActivationType(UIContextActivationType.None);
            foreach (string item in GetContextNames())
            {
                ICommandBar obj = GetCommandBarsService().TJghKtgKJMC(item);
                if (obj.Visible)
                {
                    // A visible bar stays visible only if its Visibility is Hidden or an active
                    // context still claims it. A hidden bar just gets its Visibility reset to
                    // Visible.
                    obj.Visible = obj.Visibility == Visibility.Hidden || IsCommandBarActiveInContext(obj);
                }
                else
                {
                    obj.Visibility = Visibility.Visible;
                }
            }

            foreach (System.Guid item2 in GetToolWindowIds())
            {
                DockedToolWindow obj2 = (DockedToolWindow)GetToolWindowService().FindToolWindow(item2);
                if (obj2.Visible)
                {
                    // A visible window is closed only when its Visibility isn't Hidden and no
                    // active context claims it. Hidden windows get their Visibility reset to
                    // Visible.
                    if (obj2.Visibility != WindowVisibility.Hidden && !IsToolWindowActiveInContext(obj2))
                    {
                        ApplyToolWindowVisibility(obj2, false);
                    }
                }
                else
                {
                    obj2.Visibility = WindowVisibility.Visible;
                }
            }
        }

        internal static bool IsCommandBarActiveInContext(ICommandBar commandBar)
        {
            return ((UIContextsService)Devart.Shell.ServiceManager.UIContexts).LUChazUDl4u(commandBar);
        }

        internal static bool IsToolWindowActiveInContext(IToolWindow toolWindow)
        {
            return ((UIContextsService)Devart.Shell.ServiceManager.UIContexts).MAehsemKBLg(toolWindow);
        }

        internal void AddContextName(string contextName)
        {
            // Adding an existing name or id does nothing, so neither list holds duplicates.
            // Removing an absent entry is a no-op.
            if (!GetContextNames().Contains(contextName))
            {
                contextNameList.Add(contextName);
            }
        }

        internal void RemoveContextName(string contextName)
        {
            contextNameList.Remove(contextName);
        }

        internal void RemoveToolWindowId(System.Guid toolWindowId)
        {
            toolWindowIdList.Remove(toolWindowId);
        }

        internal void AddToolWindowId(System.Guid toolWindowId)
        {
            if (!GetToolWindowIds().Contains(toolWindowId))
            {
                toolWindowIdList.Add(toolWindowId);
            }
        }

        protected virtual void ApplyToolWindowVisibility(IToolWindow toolWindow, bool visible)
        {
            if (visible)
            {
                // Auto-hiding windows are opened with Show, and other windows with ShowNoActivate.
                // Hiding always goes through Close.
                if (toolWindow.AutoHides)
                {
                    toolWindow.Show();
                }
                else
                {
                    toolWindow.ShowNoActivate();
                }
            }
            else
            {
                toolWindow.Close();
            }
        }
    }
}
