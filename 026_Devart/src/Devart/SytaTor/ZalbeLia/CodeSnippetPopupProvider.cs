using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common.Hierarchy;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The popup provider create context menus for codesnippet hierarchy.
    /// </summary>
    internal class CodeSnippetPopupProvider : HierarchyPopupProvider
    {
        private static CodeSnippetPopupProvider instance;
        private List<IHierarchyCommandTarget> commandTargets = new List<IHierarchyCommandTarget>();

        private CodeSnippetPopupProvider()
        {
        }

        /// <summary>
        /// Gets the CodeSnippetPopupProvider instance
        /// </summary>
        public static CodeSnippetPopupProvider Instance
        {
            get
            {
                // Lazily created and not thread-safe; it is expected to be reached only from the
                // UI thread.
                if (instance == null)
                    instance = new CodeSnippetPopupProvider();

                return instance;
            }
        }

        /// <summary>
        /// Initializes the command provider with window
        /// </summary>
        /// <param name="commandGroup">Identifier of the command group for commands of window.</param>
        /// <param name="commandPrefix">Prefix for command names.</param>
        protected override void Initialize(string commandGroup, string commandPrefix)
        {
            base.Initialize(commandGroup, commandPrefix);

            // PreCreate Popup commands
            RegisterCommandInfo("TogglePreview", "ZalbeLia",
                220, CommandBarControlType.Button);

            // All three commands share the same pair of handlers, which forward to whichever
            // command target is available.
            RegisterCommandHandlers("TogglePreview", "ZalbeLia",
                            new CommandHandler(InvokeCommand),
                            new CommandHandler(UpdateCommand));

            RegisterCommandInfo("InsertIntoDocument", "ZalbeLia",
                210, CommandBarControlType.Button);

            RegisterCommandHandlers("InsertIntoDocument", "ZalbeLia",
                            new CommandHandler(InvokeCommand),
                            new CommandHandler(UpdateCommand));

            // NewFolder is registered in the Standard group, not ZalbeLia, so it reuses the
            // shared command rather than adding a snippet-specific one.
            RegisterCommandInfo("NewFolder", "Standard",
                210, CommandBarControlType.Button);

            RegisterCommandHandlers("NewFolder", "Standard",
                            new CommandHandler(InvokeCommand),
                            new CommandHandler(UpdateCommand));
        }

        /// <summary>
        /// Updates the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="status">The status.</param>
        /// <param name="instance">The instance.</param>
        protected override void OnRefreshUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            UpdateCommand(command, ref status, instance);
        }

        /// <summary>
        /// Invokes the command.
        /// </summary>
        /// <param name="command">A command instance.</param>
        /// <param name="status">Needed status of the command.</param>
        /// <param name="instance">A command parameter.</param>
        protected override void OnRefreshInvoke(ICommand command, ref CommandStatus status, object instance)
        {
            InvokeCommand(command, ref status, instance);
        }

        /// <summary>
        /// Updates the state of the command.
        /// </summary>
        /// <param name="command">Command to update.</param>
        /// <param name="status">Current status.</param>
        /// <param name="instance">Service parameter.</param>
        private void UpdateCommand(ICommand command, ref CommandStatus status, object instance)
        {
            // Only the first available target in registration order handles the update; later
            // targets are not asked, and with none available the status is left as passed in.
            foreach (IHierarchyCommandTarget target in commandTargets)
            {
                if (target.IsAvaliable)
                {
                    target.UpdateCommand(command, ref status, instance);
                    break;
                }
            }
        }

        /// <summary>
        /// Invokes the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="status">The status.</param>
        /// <param name="instance">The instance.</param>
        private void InvokeCommand(ICommand command, ref CommandStatus status, object instance)
        {
            // Same first-available rule as UpdateCommand, so a command never runs on two targets
            // at once; with none available nothing happens.
            foreach (IHierarchyCommandTarget target in commandTargets)
            {
                if (target.IsAvaliable)
                {
                    target.InvokeCommand(command, ref status, instance);
                    break;
                }
            }
        }

        /// <summary>
        /// Adds the command target for popup menu.
        /// </summary>
        /// <param name="commandTarget">The command target.</param>
        public void AddCommandTarget(IHierarchyCommandTarget commandTarget)
        {
            // Duplicates are not checked, so adding a target twice needs two removals to drop it
            // completely.
            commandTargets.Add(commandTarget);
        }

        /// <summary>
        /// Removes the command target.
        /// </summary>
        /// <param name="commandTarget">The command target.</param>
        public void RemoveCommandTarget(IHierarchyCommandTarget commandTarget)
        {
            // Removes one occurrence only; removing an unregistered target does nothing.
            commandTargets.Remove(commandTarget);
        }
    }
}
