/*
 * Single shared popup-menu provider for snippet hierarchies that passes commands on to child
 * providers. Initialize registers TogglePreview, InsertIntoDocument and NewFolder with the same
 * update and invoke handlers, and refresh updates and invokes reuse those handlers too. Each child
 * CodeSnippetHierarchyPopupProvider joins the list through ChildPopupProvider_Created and leaves
 * it through ChildPopupProvider_Destroying. A command goes to the first child, in registration
 * order, that reports itself available.
 */
namespace FoDi
{
    #region Using Directives

    using System.Collections.Generic;

	using Devart.Shell;
    using Devart.Shell.Common.Hierarchy;
    #endregion

    /// <summary>
    /// Popup provider for code snippets.
    /// </summary>
    internal class CodeSnippetPopupProvider : Devart.Shell.Common.Hierarchy.HierarchyPopupProvider
    {
        /// <summary>
        /// Created on the first access of Instance and reused afterwards.
        /// </summary>
        private static CodeSnippetPopupProvider instance;
		/// <summary>
		/// Child providers in the order they were added; a child stays listed until
		/// ChildPopupProvider_Destroying removes it.
		/// </summary>
		private List<CodeSnippetHierarchyPopupProvider> childHierarchyPopupProviderList = new List<CodeSnippetHierarchyPopupProvider>();

        /// <summary>
        /// Private, so Instance is the only way to obtain the provider.
        /// </summary>
        private CodeSnippetPopupProvider()
        {
        }

        public static CodeSnippetPopupProvider Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CodeSnippetPopupProvider();
                }
                return instance;
            }
        }

        protected override void Initialize(string commandBarName, string groupName)
        {
            base.Initialize(commandBarName, groupName);

			// Both ZalbeLia commands are registered with the shared handlers below.
			base.RegisterCommandInfo("TogglePreview", "ZalbeLia",
				220, Devart.Shell.CommandBarControlType.AddButton);
			base.RegisterCommandHandlers("TogglePreview", "ZalbeLia",
				new Devart.Shell.CommandHandler(this.OnCommandInvoke), new Devart.Shell.CommandHandler(this.OnCommandUpdate));

			base.RegisterCommandInfo("InsertIntoDocument", "ZalbeLia",
				210, Devart.Shell.CommandBarControlType.AddButton);
			base.RegisterCommandHandlers("InsertIntoDocument", "ZalbeLia",
				new Devart.Shell.CommandHandler(this.OnCommandInvoke), new Devart.Shell.CommandHandler(this.OnCommandUpdate));

			// NewFolder belongs to the Standard group but is routed the same way.
			this.RegisterCommandInfo("NewFolder", "Standard", 210, Devart.Shell.CommandBarControlType.AddButton);
			this.RegisterCommandHandlers("NewFolder", "Standard",
				new Devart.Shell.CommandHandler(this.OnCommandInvoke), new Devart.Shell.CommandHandler(this.OnCommandUpdate));
        }

        /// <summary>
        /// Refresh is handled like any other command and passed to the available child.
        /// </summary>
        protected override void OnRefreshUpdate(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object commandText)
        {
            this.OnCommandUpdate(command, ref status, commandText);
        }

        protected override void OnRefreshInvoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object commandText)
        {
            this.OnCommandInvoke(command, ref status, commandText);
        }

		private void OnCommandUpdate(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object commandText)
        {
			// Only the first available child gets the update; when no child is available, status
			// is left unchanged.
			foreach (CodeSnippetHierarchyPopupProvider hierarchyPopupProvider in childHierarchyPopupProviderList)
			{
				if (hierarchyPopupProvider.IsAvaliable)
				{
					hierarchyPopupProvider.UpdateCommand(command, ref status, commandText);
					break;
				}
			}
        }

		private void OnCommandInvoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object commandText)
        {
			// Uses the same first-available rule as OnCommandUpdate.
			foreach (CodeSnippetHierarchyPopupProvider hierarchyPopupProvider in childHierarchyPopupProviderList)
			{
				if (hierarchyPopupProvider.IsAvaliable)
				{
					hierarchyPopupProvider.InvokeCommand(command, ref status, commandText);
					break;
				}
			}
        }

        public void ChildPopupProvider_Created(CodeSnippetHierarchyPopupProvider hierarchyPopupProvider)
        {
            // Adding the same provider twice lists it twice, and Remove drops only one occurrence.
            childHierarchyPopupProviderList.Add(hierarchyPopupProvider);
        }

        public void ChildPopupProvider_Destroying(CodeSnippetHierarchyPopupProvider hierarchyPopupProvider)
        {
            childHierarchyPopupProviderList.Remove(hierarchyPopupProvider);
        }
    }
}
