/*
 * Supplies the popup menu commands for the code snippet hierarchy through one shared instance.
 * Initialize registers three button commands, and each one uses the same invoke and update
 * handlers. Those handlers pass the call to the first registered command target whose IsAvaliable
 * is true. Callers add and remove targets from outside, so commands do nothing until an available
 * target is registered.
 */
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common.Hierarchy;

namespace Devart.SytaTor.ZalbeLia
{
    internal class CodeSnippetPopupProvider : HierarchyPopupProvider
    {
        private static CodeSnippetPopupProvider instance;
        /// <summary>
        /// Base position for this menu's commands: InsertIntoDocument and NewFolder sit at 210,
        /// TogglePreview at 220.
        /// </summary>
        private const int SpecificMenuPosition = 200;

        /// <summary>
        /// Insertion order sets priority, so the earliest added available target handles each
        /// command.
        /// </summary>
        private List<IHierarchyCommandTarget> commandTargets = new List<IHierarchyCommandTarget>();

        /// <summary>
        /// Private, so Instance is the only way to get a provider bound to CodeSnippetHierarchy.
        /// </summary>
        private CodeSnippetPopupProvider() : base(typeof(CodeSnippetHierarchy))
        {
        }

        /// <summary>
        /// Creates the provider on first read and returns that same object afterwards.
        /// </summary>
        public static CodeSnippetPopupProvider Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new CodeSnippetPopupProvider();
                }
                return instance;
            }
        }

        protected override void Initialize(string commandGroup, string commandPrefix)
        {
            base.Initialize(commandGroup, commandPrefix);

            RegisterCommandInfo("TogglePreview", "ZalbeLia", SpecificMenuPosition + 20, CommandBarControlType.Button);
            RegisterCommandHandlers("TogglePreview", "ZalbeLia", new CommandHandler(InvokeHandler), new CommandHandler(UpdateHandler));

            RegisterCommandInfo("InsertIntoDocument", "ZalbeLia", SpecificMenuPosition + 10, CommandBarControlType.Button);
            RegisterCommandHandlers("InsertIntoDocument", "ZalbeLia", new CommandHandler(InvokeHandler), new CommandHandler(UpdateHandler));

            RegisterCommandInfo("NewFolder", "Standard", SpecificMenuPosition + 10, CommandBarControlType.Button);
            RegisterCommandHandlers("NewFolder", "Standard", new CommandHandler(InvokeHandler), new CommandHandler(UpdateHandler));
        }

        protected override void OnRefreshUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            UpdateHandler(command, ref status, instance);
        }

        protected override void OnRefreshInvoke(ICommand command, ref CommandStatus status, object instance)
        {
            InvokeHandler(command, ref status, instance);
        }

        private void UpdateHandler(ICommand command, ref CommandStatus status, object instance)
        {
            // Only the first available target updates the status. With none available, status
            // stays as passed in.
            foreach(var target in commandTargets)
            {
                if(target.IsAvaliable)
                {
                    target.UpdateCommand(command, ref status, instance);
                    break;
                }
            }
        }

        private void InvokeHandler(ICommand command, ref CommandStatus status, object instance)
        {
            foreach (var target in commandTargets)
            {
                if (target.IsAvaliable)
                {
                    target.InvokeCommand(command, ref status, instance);
                    break;
                }
            }
        }

        public void AddCommandTarget(IHierarchyCommandTarget commandTarget)
        {
            commandTargets.Add(commandTarget);
        }

        public void RemoveCommandTarget(IHierarchyCommandTarget commandTarget)
        {
            // List.Remove drops only the first matching entry, so a target added twice stays
            // registered once.
            commandTargets.Remove(commandTarget);
        }
    }
}
