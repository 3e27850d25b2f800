/*
 * Builds the popup for the snippet tree, registering three commands whose update and invoke both
 * go through one dispatch. Dispatch forwards to the first handler, in the order added, whose
 * IsAvaliable is true. Refresh requests take the same route.
 */
using Devart.Shell;
using Devart.Shell.Core.Interfaces.Services.Command;
using System.Collections.Generic;

namespace gp
{
    internal class SnippetPopupProvider : Devart.SytaTor.UI.Hierarchy.HierarchyPopupProvider
    {
        /// <summary>
        /// Order matters because the first available handler wins; duplicates are allowed and
        /// RemoveHandler drops only the first match.
        /// </summary>
        private readonly List<WDw> _handlers = new List<WDw>();

        protected override void Initialize(string name, string caption)
        {
            base.Initialize(name, caption);
            RegisterCommandInfo("TogglePreview", "ZalbeLia", 220, CommandBarControlType.Button);
            RegisterCommandHandlers("TogglePreview", "ZalbeLia", Invoke, Update);
            RegisterCommandInfo("InsertIntoDocument", "ZalbeLia", 210, CommandBarControlType.Button);
            RegisterCommandHandlers("InsertIntoDocument", "ZalbeLia", Invoke, Update);
            RegisterCommandInfo("NewFolder", "Standard", 210, CommandBarControlType.Button);
            RegisterCommandHandlers("NewFolder", "Standard", Invoke, Update);
        }

        protected override void OnRefreshUpdate(ICommand command, ref CommandStatus status, object param)
        {
            Update(command, ref status, param);
        }

        protected override void OnRefreshInvoke(ICommand command, ref CommandStatus status, object param)
        {
            Invoke(command, ref status, param);
        }

        /// <summary>
        /// If no handler is available the status is left exactly as passed in.
        /// </summary>
        private void Update(ICommand command, ref CommandStatus status, object param)
        {
            foreach (WDw item in _handlers)
            {
                if (item.IsAvaliable)
                {
                    item.UpdateCommand(command, ref status, param);
                    break;
                }
            }
        }

        /// <summary>
        /// At most one handler runs per command, even when several are available.
        /// </summary>
        private void Invoke(ICommand command, ref CommandStatus status, object param)
        {
            foreach (WDw item in _handlers)
            {
                if (item.IsAvaliable)
                {
                    item.InvokeCommand(command, ref status, param);
                    break;
                }
            }
        }

        public void AddHandler(WDw node)
        {
            _handlers.Add(node);
        }

        public void RemoveHandler(WDw node)
        {
            _handlers.Remove(node);
        }
    }
}
