/*
 * Provides one shared popup provider for SnippetHierarchy nodes. It registers three commands and
 * forwards their status updates and invocations to a list of snippet command handlers that can be
 * added and removed at run time. For each request, only the first handler that reports itself
 * available is used. OnRefreshUpdate and OnRefreshInvoke route through the same two callbacks as
 * the registered commands.
 */
using System.Collections.Generic;
using Devart.Shell.Utils;
using Devart.Shell;
namespace FDrbDBf4hYfRJv6fAYC
{
    internal class SnippetHierarchyPopupProvider : HierarchyPopupProvider
    {
        /// <summary>
        /// GetInstance creates this on its first call and reuses it afterwards. The constructor is
        /// private, so GetInstance is the only way to obtain an instance.
        /// </summary>
        private static SnippetHierarchyPopupProvider instance;
        /// <summary>
        /// Handlers are checked in the order they were added, so the earliest one wins when several
        /// are available at once.
        /// </summary>
        private System.Collections.Generic.List<fhHM2OfiUQDqndtKUh2.ISnippetCommandHandler> commandHandlers = new System.Collections.Generic.List<fhHM2OfiUQDqndtKUh2.ISnippetCommandHandler>();
        
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private SnippetHierarchyPopupProvider() : base(typeof(QhSDemfWdxXruuHUHqG.SnippetHierarchy))
        {
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static SnippetHierarchyPopupProvider GetInstance()
        {
            if (instance == null)
            {
                instance = new SnippetHierarchyPopupProvider();
            }
            return instance;
        }
        
        /// <summary>
        /// Calls base.Initialize first, then registers each command's info before its handlers. All
        /// three commands share the same two callbacks, so the chosen handler has to tell them
        /// apart by the ICommand argument.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        protected override void Initialize(string name, string category)
        {
            base.Initialize(name, category);
            base.RegisterCommandInfo(@"TogglePreview", @"ZalbeLia", 220, Devart.Shell.CommandBarControlType.Button);
            base.RegisterCommandHandlers(@"TogglePreview", @"ZalbeLia", (Devart.Shell.CommandHandler) InvokeCommandHandlers, (Devart.Shell.CommandHandler) UpdateCommandStatus);
            base.RegisterCommandInfo(@"InsertIntoDocument", @"ZalbeLia", 210, Devart.Shell.CommandBarControlType.Button);
            base.RegisterCommandHandlers(@"InsertIntoDocument", @"ZalbeLia", (Devart.Shell.CommandHandler) InvokeCommandHandlers, (Devart.Shell.CommandHandler) UpdateCommandStatus);
            base.RegisterCommandInfo(@"AddFolder", @"Standard", 210, Devart.Shell.CommandBarControlType.Button);
            base.RegisterCommandHandlers(@"AddFolder", @"Standard", (Devart.Shell.CommandHandler) InvokeCommandHandlers, (Devart.Shell.CommandHandler) UpdateCommandStatus);
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        protected override void OnRefreshUpdate(Devart.Shell.ICommand command, ref CommandStatus status, object parameter)
        {
            UpdateCommandStatus(command, ref status, parameter);
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        protected override void OnRefreshInvoke(Devart.Shell.ICommand command, ref CommandStatus status, object parameter)
        {
            InvokeCommandHandlers(command, ref status, parameter);
        }
        
        /// <summary>
        /// Lets only the first available handler set the status. If no handler is available, status
        /// keeps the value the caller passed in by ref.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private void UpdateCommandStatus(Devart.Shell.ICommand command, ref CommandStatus status, object parameter)
        {
            foreach (fhHM2OfiUQDqndtKUh2.ISnippetCommandHandler handler in commandHandlers)
            {
                if (handler.IsAvaliable)
                {
                    handler.UpdateCommand(command, ref status, parameter);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Uses the same selection as UpdateCommandStatus, so the handler that set a command's
        /// status is the one that runs it, as long as availability has not changed between the two
        /// calls.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private void InvokeCommandHandlers(Devart.Shell.ICommand command, ref CommandStatus status, object parameter)
        {
            foreach (fhHM2OfiUQDqndtKUh2.ISnippetCommandHandler handler in commandHandlers)
            {
                if (handler.IsAvaliable)
                {
                    handler.InvokeCommand(command, ref status, parameter);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Duplicates are not checked, so a handler added twice appears twice in the list.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public void AddCommandHandler(fhHM2OfiUQDqndtKUh2.ISnippetCommandHandler handler)
        {
            commandHandlers.Add(handler);
        }
        
        /// <summary>
        /// List.Remove drops only the first matching entry and ignores a handler that is not in the
        /// list.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public void RemoveCommandHandler(fhHM2OfiUQDqndtKUh2.ISnippetCommandHandler handler)
        {
            commandHandlers.Remove(handler);
        }
    }
}
