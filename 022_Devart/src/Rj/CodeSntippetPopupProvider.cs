/*
 * Serves the snippet browser's context menu as a single shared provider that passes command update
 * and invoke calls on to subscribed handlers. Initialize registers three commands, all wired to
 * the same pair of dispatch methods, and refresh commands take that same path. Each dispatch walks
 * the subscribers in subscription order and hands the call to the first one whose IsAvaliable is
 * true, so at most one handler acts per call and none acts when no handler is available. Handlers
 * join and leave through Subscribe and UnSubscribe.
 */
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;

using Devart.Shell.Common.Hierarchy;

namespace Rj
{
    /// <summary>
    /// Provide command handlers for browser view popup node items.
    /// </summary> 
    internal class CodeSntippetPopupProvider : HierarchyPopupProvider
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static CodeSntippetPopupProvider instance;
        /// <summary>
        /// Subscription order decides which available handler wins; List allows the same handler to
        /// be added twice, and Remove drops only its first occurrence.
        /// </summary>
        private readonly List<IHierarchicalFileSystemSearch> handlerArray = new List<IHierarchicalFileSystemSearch>();
        #region Constructors
        /// <summary>
        /// Private so the provider can be obtained only through Instance.
        /// </summary>
        private CodeSntippetPopupProvider() { }
        /// <summary>
        /// Singleton class
        /// </summary>
        public static CodeSntippetPopupProvider Instance
        {
            get
            {
                if (instance == null)
                    instance = new CodeSntippetPopupProvider();
                return instance;
            }
        }
        #endregion

        protected override void Initialize(string id, string commandTargetName)
        {
            // Base initialization runs first, then each command gets its menu info followed by its
            // update and invoke handlers.
            base.Initialize(id, commandTargetName);

            //Add Preview in context menu page
            RegisterCommandInfo("TogglePreview", "ZalbeLia",
                220, CommandBarControlType.Button);
            // All three commands share one pair of dispatch methods, so the handler must tell the
            // commands apart from the command argument.
            RegisterCommandHandlers("TogglePreview", "ZalbeLia",
                TogglePreviewCommandInvoke,
                InsertIntoDocumentCommandUpdate);

            //add Insert code snippet into document item in context menu
            RegisterCommandInfo("InsertIntoDocument", "ZalbeLia",
                210, CommandBarControlType.Button);
            RegisterCommandHandlers("InsertIntoDocument", "ZalbeLia",
                TogglePreviewCommandInvoke,
                InsertIntoDocumentCommandUpdate);

            RegisterCommandInfo("NewFolder", "Standard",
                210 , CommandBarControlType.Button);
            RegisterCommandHandlers("NewFolder", "Standard",
                TogglePreviewCommandInvoke,
                InsertIntoDocumentCommandUpdate);
        }

        /// <summary>
        /// Refresh updates and invokes are routed through the same dispatch as the menu commands.
        /// </summary>
        protected override void OnRefreshUpdate(ICommand command, ref CommandStatus status, object commandText)
        {
            InsertIntoDocumentCommandUpdate(command, ref status, commandText);
        }
        protected override void OnRefreshInvoke(ICommand command, ref CommandStatus status, object commandText)
        {
            TogglePreviewCommandInvoke(command, ref status, commandText);
        }

        private void InsertIntoDocumentCommandUpdate(ICommand command, ref CommandStatus status, object commandText)
        {
            // Example: with handlers A (unavailable), B and C (both available), only B updates the
            // status and C is never asked.
            foreach (IHierarchicalFileSystemSearch handler in handlerArray)
            {
                if (handler.IsAvaliable)
                {
                    handler.UpdateCommand(command, ref status, commandText);
                    break;
                }
            }
        }

        private void TogglePreviewCommandInvoke(ICommand command, ref CommandStatus status, object commandText)
        {
            foreach (IHierarchicalFileSystemSearch handler in handlerArray)
            {
                if (handler.IsAvaliable)
                {
                    handler.InvokeCommand(command, ref status, commandText);
                    break;
                }
            }
        }
        /// <summary>
        /// Appends to the end, so a new handler acts only when every earlier one is unavailable.
        /// </summary>
        public void Subscribe(IHierarchicalFileSystemSearch handler)
        {
            handlerArray.Add(handler);
        }

        /// <summary>
        /// A handler that was never subscribed is ignored by Remove.
        /// </summary>
        public void UnSubscribe(IHierarchicalFileSystemSearch handler)
        {
            handlerArray.Remove(handler);
        }

    }
}
