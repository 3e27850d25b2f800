/*
 * Builds the context menu for a project node: build, synchronize with database, deploy, build
 * order, configuration manager, new schema comparison, add connection, save and close, registered
 * after its base class's commands. Update handlers mostly resolve a ProjectNode from the instance,
 * some also through a DbObjectPropGridAdapter, and enable commands for unlocked database projects.
 * Build and deploy start work through the project update manager, synchronize goes through the
 * active configuration, and save and close defer both state and execution to
 * ServiceManager.Commands.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.Projects
{
	public class ProjectNodePopupProvider : ProjectFolderPopupProvider
	{

		#region Constructors

		public ProjectNodePopupProvider(Type objectType, string commandGroup)
			: base(objectType, commandGroup)
		{

		}

		#endregion Constructors

		#region Methods

		protected override void Initialize(string commandGroup, string commandPrefix)
		{
			// The base class commands are registered before the project-specific ones below.
			base.Initialize(commandGroup, commandPrefix);

			// Project
			this.RegisterCommandInfo("BuildProject", "Project", 150, CommandBarControlType.Button);
			this.RegisterCommandHandlers("BuildProject", "Project", new CommandHandler(BuildProject_Exec), new CommandHandler(Project_UpdateCommand));

			this.RegisterCommandInfo("SynchronizeWithDB", "SytaTor", 160, CommandBarControlType.Button);
			this.RegisterCommandHandlers("SynchronizeWithDB", "SytaTor", new CommandHandler(SynchronizeWithDB_Exec), new CommandHandler(SynchronizeWithDB_UpdateCommand));

			this.RegisterCommandInfo("Deploy", "Project", 170, CommandBarControlType.Button);
			this.RegisterCommandHandlers("Deploy", "Project", new CommandHandler(Deploy_Exec), new CommandHandler(Deploy_UpdateCommand));

			this.RegisterCommandInfo("BuildOrder", "Project", 180, CommandBarControlType.Button);
			this.RegisterCommandHandlers("BuildOrder", "Project", new CommandHandler(BuildOrder_Exec), new CommandHandler(Project_UpdateCommand));

			this.RegisterCommandInfo("ConfigurationManager", "Project", 190, CommandBarControlType.Button);
			this.RegisterCommandHandlers("ConfigurationManager", "Project", new CommandHandler(ConfigurationManager_Exec), new CommandHandler(Project_UpdateCommand));

			this.RegisterCommandInfo("SchemaComparisonNew", "DatabaseCompare", 290, CommandBarControlType.Button);
			this.RegisterCommandHandlers("SchemaComparisonNew", "DatabaseCompare", new CommandHandler(SchemaComparisonNew_Exec), new CommandHandler(SchemaComparisonNew_UpdateCommand));

			// AddConnection gets a menu position here but no handlers.
			this.RegisterCommandInfo("AddConnection", "SytaTor", 310, CommandBarControlType.Button);

			this.RegisterCommandInfo("Save", "Standard", 410, CommandBarControlType.Button);
			this.RegisterCommandHandlers("Save", "Standard", new CommandHandler(Save_Exec), new CommandHandler(Save_UpdateCommand));

			this.RegisterCommandInfo("CloseProject", "Project", 430, CommandBarControlType.Button);
			// Save_Exec forwards whatever command it receives to ServiceManager.Commands, so it
			// also serves CloseProject.
			this.RegisterCommandHandlers("CloseProject", "Project", new CommandHandler(Save_Exec), new CommandHandler(CloseProject_UpdateCommand));
		}

		#region Command handlers

		private void SchemaComparisonNew_UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			ProjectNode projectNode = instance as ProjectNode;
			if (projectNode != null)
			{
				// A locked project keeps the command visible but disabled.
				command.Enabled = !projectNode.Project.IsLocked;
				command.Visible = true;
				command.Text = ProviderSR.SchemaComparisonNewCmdText;
			}
			else
			{
				command.Enabled = false;
				command.Visible = false;
			}
		}

		private void SchemaComparisonNew_Exec(ICommand command, ref CommandStatus status, object instance)
		{
			// The instance is used as a ProjectNode whose project is an IDbProject, with no null
			// check on this path.
			IDbProject project = (instance as ProjectNode).Project as IDbProject;
			IDataConnectionSupport connectionSupport = null;
			// The source connection comes from the project's own connection, or else from the
			// current connection. If neither exists, the wizard runs with only the Project
			// property set.
			if (project.Connection != null)
				connectionSupport = project.Connection.ConnectionSupport;
			else
			{
				IDataConnection currentConnection = SytaTorUtils.GetCurrentConnection(false);
				if (currentConnection != null)
					connectionSupport = currentConnection.ConnectionSupport;
			}
			IComparisonService comparisonService = ServiceManager.GetService<IComparisonService>();
			IWizard wizard = (IWizard)comparisonService[project.ProviderId].CreateObject("SchemaComparisonWizard");
			wizard.SetProperty("Project", project);
			if (connectionSupport != null)
			{
				wizard.SetProperty("SourceDataConnectionSupport", connectionSupport);

				// The source schema is the active configuration's TargetDatabaseName when that
				// property is supported and non-empty. For example, an empty TargetDatabaseName
				// falls back to connectionSupport.Database.
				string schemaName = null;
				if (project.Configurations.ActiveConfiguration.IsPropertySupported("TargetDatabaseName"))
					schemaName = (string)project.Configurations.ActiveConfiguration.GetProperty("TargetDatabaseName");
				if (string.IsNullOrEmpty(schemaName))
					schemaName = connectionSupport.Database; 

				wizard.SetProperty("SourceSchema", schemaName);
			}
			wizard.Execute();
		}

		private void Project_UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			ProjectNode projectNode = instance as ProjectNode;
			if (projectNode == null)
			{
				DbObjectPropGridAdapter propGridAdapter = instance as DbObjectPropGridAdapter;
				if (propGridAdapter != null)
					projectNode = propGridAdapter.FindProjectNode();
			}
			// Enabling needs an IDbProject that is not locked, while visibility only needs a
			// resolved node, so a locked project shows a disabled command.
			command.Enabled = projectNode != null && (projectNode.Project is IDbProject && !projectNode.Project.IsLocked);
			command.Visible = (projectNode != null);
			if (command.Visible)
			{
				// Only BuildProject and Deploy get text and a tooltip formatted with the project
				// node name; the other commands sharing this handler keep their defaults.
				if (command.Name == "BuildProject")
				{
					command.Text = string.Format(CultureInfo.CurrentCulture, SR.ProjectBuildCmdText, projectNode.Name);
					command.ToolTip = string.Format(CultureInfo.CurrentCulture, SR.ProjectBuildCmdTooltip, projectNode.Name);
				}
				else if (command.Name == "Deploy")
				{
					command.Text = string.Format(CultureInfo.CurrentCulture, SR.ProjectDeployCmdText, projectNode.Name);
					command.ToolTip = string.Format(CultureInfo.CurrentCulture, SR.ProjectDeployCmdTooltip, projectNode.Name);
				}
			}
		}

		private void Save_UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			// From a property-grid adapter, Save is hidden and disabled with status Ok; every
			// other instance is delegated.
			if (instance is DbObjectPropGridAdapter)
			{
				status = CommandStatus.Ok;
				command.Enabled = false;
				command.Visible = false;
				return;
			}
			status = ServiceManager.Commands.UpdateCommand(command, instance);
		}

		private void Save_Exec(ICommand command, ref CommandStatus status, object instance)
		{
			status = ServiceManager.Commands.InvokeCommand(command, instance);
		}

		private void CloseProject_UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			status = ServiceManager.Commands.UpdateCommand(command, instance);
		}

		private void Deploy_UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			// Deploy is enabled only when the debugger service is not loaded or no debug session
			// is started. While debugging it stays visible but disabled even without a project
			// node, because Project_UpdateCommand, which resets Visible, is then skipped.
			command.Enabled = !ServiceManager.IsServiceLoaded(typeof(Devart.Shell.Debugger.IDebuggerService))
				|| !ServiceManager.Debugger.IsStarted();
			command.Visible = true;
			if (command.Enabled)
			{
				Project_UpdateCommand(command, ref status, instance);
				if (command.Enabled)
				{
					// After the shared checks pass, the item's project must also be an IDbProject
					// with a connection.
					IProjectItem item = ProjectHierarchyPopupProvider.GetProjectItem(instance);
					IDbProject project = item == null ? null : item.Project as IDbProject;
					command.Enabled = project != null && project.Connection != null;
				}
			}
		}

		private void Deploy_Exec(ICommand command, ref CommandStatus status, object instance)
		{
			IProjectUpdateManager projectUpdateManager = (IProjectUpdateManager)ServiceManager.GetService(typeof(IProjectUpdateManager));
			IProjectItem projectItem = ProjectHierarchyPopupProvider.GetProjectItem(instance);
			// Deploy and build differ only in the ProjectUpdateOperation they pass; the remaining
			// arguments are the same.
			projectUpdateManager.StartUpdateProject(projectItem.Project, null, ProjectUpdateOperation.Deploy, 240);
		}

		private void BuildProject_Exec(ICommand command, ref CommandStatus status, object instance)
		{
			IProjectUpdateManager projectUpdateManager = (IProjectUpdateManager)ServiceManager.GetService(typeof(IProjectUpdateManager));
			IProjectItem projectItem = ProjectHierarchyPopupProvider.GetProjectItem(instance);
			projectUpdateManager.StartUpdateProject(projectItem.Project, null, ProjectUpdateOperation.Build, 240);
		}

		private void SynchronizeWithDB_UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			ProjectNode node = instance as ProjectNode;
			if (node == null)
			{
				command.Enabled = false;
				command.Visible = false;
				return;
			}
			IProject project = node.Project;
			IProjectConfiguration config = project.Configurations.ActiveConfiguration;
			bool conf = false;
			// The ref flag filled by SupportsOperation is not read; only the return value decides
			// whether the command appears.
			if (!config.SupportsOperation(ProjectUpdateOperation.Update, ref conf))
			{
				command.Enabled = false;
				command.Visible = false;
				return;
			}
			IProjectUpdateManager projectUpdateManager = (IProjectUpdateManager)ServiceManager.GetService(typeof(IProjectUpdateManager));
			// The command stays visible but is disabled while the update manager is busy.
			command.Enabled = !projectUpdateManager.IsBusy;
			command.Visible = true;
			command.Text = string.Format(CultureInfo.CurrentCulture, CommonServicesSR.ProjectSynchronizeCmdText, project.Name);
			command.ToolTip = string.Format(CultureInfo.CurrentCulture, CommonServicesSR.ProjectSynchronizeCmdTooltip, project.Name);
		}

		private void SynchronizeWithDB_Exec(ICommand command, ref CommandStatus status, object instance)
		{
			IProject project = (instance as ProjectNode).Project;
			IProjectConfiguration config = project.Configurations.ActiveConfiguration;
			int operationID;
			// Synchronization runs through the active configuration rather than the update
			// manager, and the returned operation id is not used.
			config.PerformOperation(ProjectUpdateOperation.Update, null, 0, out operationID);
		}

		private void BuildOrder_Exec(ICommand command, ref CommandStatus status, object instance)
		{
			// A property-grid adapter is resolved to its project node, whose Project is expected
			// to be a ProjectHierarchy.
			ProjectNode projectNode = instance as ProjectNode;
			if (projectNode == null)
				projectNode = ((DbObjectPropGridAdapter)instance).FindProjectNode();
			((ProjectHierarchy)projectNode.Project).ShowProperties(projectNode, "ProjectBuildOrderPropertyPage");
		}

		private void ConfigurationManager_Exec(ICommand command, ref CommandStatus status, object instance)
		{
			// Forwards to the command registered as ConfigurationManager in the Project group,
			// passing no instance.
			ServiceManager.Commands.InvokeCommand("ConfigurationManager", "Project", null);
		}

		#endregion Command handlers

		#endregion Methods

	}
}
