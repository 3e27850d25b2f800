using System;
#if NET46
#endif
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Interfaces;
using Devart.Shell.Utils;
using Devart.Shell.LanguageService;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Utils;


using Devart.Shell.Wizard;

namespace Devart.SytaTor.Projects
{
    #region class ProjectHierarchyPopupProvider

    /// <summary>
    /// Popup menu provider for the project hierarchy.
    /// </summary>
    public class ProjectHierarchyPopupProvider : HierarchyPopupProvider
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ProjectHierarchyPopupProvider class.
        /// </summary>
        public ProjectHierarchyPopupProvider(Type objectType) : base(objectType)
        {
            this.isMultipleRefreshEnabled = true;
        }

        #endregion Constructor

        #region Implementation

        #region Protected

        protected override void Initialize(string commandGroup, string commandPrefix)
        {
            base.Initialize(commandGroup, commandPrefix);

            RegisterCommandHandlers("AddConnection", "SytaTor", new CommandHandler(CommandAddConnectionInvoke), new CommandHandler(CommandAddConnectionUpdate));
            RegisterCommandHandlers("AddNewFile", "Project", new CommandHandler(CommandAddFileInvoke), new CommandHandler(CommandAddFileUpdate));
            RegisterCommandHandlers("AddExFile", "Project", new CommandHandler(CommandAddFileInvoke), new CommandHandler(CommandAddFileUpdate));
            RegisterCommandHandlers("AddFolder", "Project", new CommandHandler(CommandAddFolderInvoke), new CommandHandler(CommandAddFolderUpdate));
        }

        protected override bool VerifyNodesCompatibility(IList<INode> nodes, INode node, string commandName)
        {
            if (commandName == "Delete" && nodes.Count > 1)
            {
                foreach (INode nodeToCheck in nodes)
                {
                    if (nodeToCheck is ProjectFile)
                        return false;
                }
            }
            return base.VerifyNodesCompatibility(nodes, node, commandName);
        }

        protected override void OnPropertiesInvoke(ICommand command, ref CommandStatus status, object instance)
        {
            ProjectNode projectNode = instance as ProjectNode;
            if (projectNode == null && instance is IList && ((IList)instance).Count == 1)
            {
                projectNode = ((IList)instance)[0] as ProjectNode;
            }

            if (projectNode != null)
            {
                ((ProjectHierarchy)projectNode.ParentHierarchy).ShowProperties(projectNode, string.Empty);
                return;
            }

            base.OnPropertiesInvoke(command, ref status, instance);
        }

        #endregion Protected

        #region Static Methods

        internal static IProjectItem GetProjectItem(object instance)
        {
            ProjectFolder folder = null;

            INode node = instance as INode;
            if (node == null) // multi selected
            {
                IList instances = instance as IList;
                if (instances != null && instances.Count == 1)
                {
                    node = instances[0] as INode;
                }
            }

            if (node != null)
            {
                do
                {
                    folder = node as ProjectFolder;
                    node = node.ParentNode;
                } while (node != null && folder == null);
            }

            if (folder == null)
            {
                ProjectHierarchy hierarchy = instance as ProjectHierarchy;
                if (hierarchy != null)
                {
                    folder = hierarchy.GetChild(null, 0) as ProjectFolder;
                }
            }

            return folder;
        }

        #endregion

        #endregion Implementation

        private void CommandAddConnectionUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            IProjectItem item = GetProjectItem(instance);
            bool enabled = item != null && !item.Project.IsLocked;
            if (enabled)
            {
                enabled = false;
                foreach (IDataConnection connection in (IEnumerable)ServiceManager.GetService<IDataConnectionService>())
                {
                    if (connection.Provider.Equals(((IDbProject)item.Project).ProviderId))
                    {
                        enabled = true;
                        break;
                    }
                }
            }
            command.Enabled = enabled;
            command.Visible = item != null;
        }

        private void CommandAddConnectionInvoke(ICommand command, ref CommandStatus status, object instance)
        {
            IProjectItem item = GetProjectItem(instance);
            if (item.Project is ProjectHierarchy dbProject)
            {
                dbProject.PromptAndSetConnection();
            }
        }
        private void CommandAddFileUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = GetProjectItem(instance) != null && !((IProjectUpdateManager)ServiceManager.GetService(typeof(IProjectUpdateManager))).IsBusy;
            command.Visible = command.Enabled;
            command.Text = (command.Name == "AddNewFile") ? SR.AddNewFile : SR.AddExFile;
        }
        private void CommandAddFileInvoke(ICommand command, ref CommandStatus status, object instance)
        {
            if (GetProjectItem(instance) is ProjectFolder folder)
                folder.AddFile(command.Name == "AddNewFile");
        }
        private void CommandAddFolderUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = GetProjectItem(instance) != null && !ServiceManager.GetService<IProjectUpdateManager>().IsBusy;
            command.Visible = command.Enabled;
        }
        private void CommandAddFolderInvoke(ICommand command, ref CommandStatus status, object instance)
        {
            if (GetProjectItem(instance) is ProjectFolder folder)
                folder.AddNewFolder();
        }
    }

    #endregion
}
