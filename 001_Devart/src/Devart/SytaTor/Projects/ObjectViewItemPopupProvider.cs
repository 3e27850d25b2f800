using System;
#if NET46
#endif
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Repository;
using Devart.Shell.Interfaces;
using Devart.Shell.Utils;
using Devart.Shell.LanguageService;
using Devart.Shell.CommonRes;

namespace Devart.SytaTor.Projects
{
    #region ObjectViewItemPopupProvider
    /// <summary>
    /// Specific menu provider for objects.
    /// </summary>
    public class ObjectViewItemPopupProvider : PopupProvider
    {
        /// <summary>
        /// Specific menu position.
        /// </summary>
        protected const int SpecificMenuPosition = 300;

        /// <summary>
        /// Initializes a new instance of the ObjectViewItemPopupProvider class.
        /// </summary>
        public ObjectViewItemPopupProvider(Type objectType) : base(objectType, "", "")
        {
        }

        /// <summary>
        /// Initializes commands object model.
        /// </summary>
        /// <param name="commandGroup">Command group.</param>
        /// <param name="commandPrefix">Commands prefix.</param>
        protected override void Initialize(string commandGroup, string commandPrefix)
        {
            RegisterCommandInfo("GotoDefinition", "Language", SpecificMenuPosition + 10, CommandBarControlType.Button);
            RegisterCommandHandlers("GotoDefinition", "Language", new CommandHandler(GotoDefinitionInvoke), new CommandHandler(GotoDefinitionUpdate));

            RegisterCommandInfo("ViewFileInProjectExplorer", "Project", SpecificMenuPosition + 11, CommandBarControlType.Button);
            RegisterCommandHandlers("ViewFileInProjectExplorer", "Project", new CommandHandler(ViewFileInProjectExplorerInvoke), new CommandHandler(ViewFileInProjectExplorerUpdate));

            RegisterCommandInfo("GotoDeclaration", "Language", SpecificMenuPosition + 20, CommandBarControlType.Button);
            RegisterCommandHandlers("GotoDeclaration", "Language", new CommandHandler(GotoDefinitionInvoke), new CommandHandler(GotoDefinitionUpdate));

            // Rename
            RegisterCommandInfo("RefactorRename", "Language", SpecificMenuPosition + 110, CommandBarControlType.Button);
            RegisterCommandHandlers("RefactorRename", "Language", new CommandHandler(RefactorRenameInvoke), new CommandHandler(RefactorRenameUpdate));
        }

        private void ViewFileInProjectExplorerUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            ObjectViewItemNodeBase node = instance as ObjectViewItemNodeBase;
            command.Visible = node != null;
            if (command.Visible)
            {
                command.Enabled = node.Object.Address != null;
            }
        }

        private void ViewFileInProjectExplorerInvoke(ICommand command, ref CommandStatus status, object instance)
        {
            ObjectViewItemNodeBase node = (ObjectViewItemNodeBase)instance;
            ((DbProjectHierarchy)node.ParentHierarchy).ViewFileInProjectExplorer(node);
        }

        private void GotoDefinitionUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            ObjectViewItemNodeBase node = instance as ObjectViewItemNodeBase;
            bool visible = node != null;
            if (visible)
            {
                IDeclaration obj = node.Object;
                if (obj.Address == null)
                {
                    visible = false;
                }
                else if (command.Name == "GotoDeclaration")
                {
                    visible = obj.CanGoToDeclaration;
                }
            }

            command.Enabled = visible;
            command.Visible = visible;
        }

        private void GotoDefinitionInvoke(ICommand command, ref CommandStatus status, object instance)
        {
            ObjectViewItemNodeBase node = instance as ObjectViewItemNodeBase;
            DbProjectHierarchy dbProject = node.ParentHierarchy as DbProjectHierarchy;
            dbProject.EnableEditorSelection(false);
            try
            {
                IDeclaration obj = node != null ? node.Object : null;
                obj.Scope.RootScope.Navigate(obj);
            }
            finally
            {
                dbProject.EnableEditorSelection(true);
            }
        }

        private void RefactorRenameUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            ObjectViewItemNodeBase node = instance as ObjectViewItemNodeBase;
            IDeclaration obj = node != null ? node.Object : null;
            IProjectUpdateManager manager = (IProjectUpdateManager)Devart.Shell.ServiceManager.GetService(typeof(IProjectUpdateManager));
            command.Visible = obj != null && obj.Address != null;
            command.Enabled = command.Visible && (manager == null || !manager.IsBusy);
        }

        private void RefactorRenameInvoke(ICommand command, ref CommandStatus status, object instance)
        {
            ObjectViewItemNodeBase node = instance as ObjectViewItemNodeBase;
            IDeclaration obj = node.Object;
            Guid languageId = ((IDbDeclarationRepository)obj.Scope.RootScope.Repository).LanguageServiceId;
            IDbLanguageService languageService = (IDbLanguageService)ServiceManager.GetService<ILanguagesSupplierService>().GetLanguageService(languageId);
            string newName = ((ILanguageService)languageService).RenameDeclaration(obj);
            string nodePath = node.ParentHierarchy.HierarchyWindow.GetNodePath(node);
            int index = nodePath.LastIndexOf(node.Name);
            if (index >= 0)
            {
                nodePath = nodePath.Remove(index, node.Name.Length).Insert(index, newName);
                ((DbProjectHierarchy)node.ParentHierarchy).SelectOrCreateNode(nodePath);
            }
        }
    }
    #endregion
}
