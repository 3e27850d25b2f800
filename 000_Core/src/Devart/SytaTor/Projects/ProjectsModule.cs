using System;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The studio's projects module (CommonModules.Projects), registered in Studio/registry: it gives the project
  /// service, whose presence turns on the shell's project support (open, save, close projects). It owns the
  /// "DatabaseCompare" command of 001's context menu of a project's node (SchemaComparisonNew, on no menu: no
  /// window shows a project's nodes, so the command, given a shortcut, runs on the current project's node), and gives
  /// that command the comparison service it asks for (SQL Server's, the only provider with a comparison).
  /// </summary>
  [Guid(CommonModules.Projects)]
  public sealed class ProjectsModule : IModule, ICommandTarget
  {
    private ProjectNodePopupProvider projectNodeMenu;

    public void Attach()
    {
    }

    public void Detach()
    {
    }

    public void SetupUI()
    {
      ServiceManager.Commands.RegisterCommandGroup("DatabaseCompare", typeof(ProjectsModule).GUID);
      ServiceManager.Commands.AddCommand("SchemaComparisonNew", "DatabaseCompare", "Project", ProviderSR.SchemaComparisonNewCmdText, string.Empty, -1, CommandBehaviour.None);
    }

    public IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      return null;
    }

    public object GetService(Guid serviceId)
    {
      if (serviceId == typeof(IComparisonService).GUID)
        return ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IComparisonService>();
      return serviceId == typeof(IProjectService).GUID ? new StudioProjectService() : null;
    }

    public string ShortcutContext
    {
      get { return string.Empty; }
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
      NodeMenu.RegisterCommandHandlers(commandName, commandGroup, invokeHandler, updateHandler);
    }

    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return NodeMenu.UpdateCommand(command, instance as ProjectNode ?? CurrentProjectNode);
    }

    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      return NodeMenu.InvokeCommand(command, instance as ProjectNode ?? CurrentProjectNode);
    }

    /// <summary>
    /// 001's menu of a project's node, made on first use (a start with the UI cache sets up no UI), for its handlers
    /// only: no window shows a project's nodes, and the UI cache makes a registered popup again by a constructor
    /// without arguments, which 001's providers lack, so it is not registered for the node type.
    /// </summary>
    private ProjectNodePopupProvider NodeMenu
    {
      get { return projectNodeMenu ?? (projectNodeMenu = new ProjectNodePopupProvider(null, "Project")); }
    }

    /// <summary>The root node of the project service's current project, if one is open.</summary>
    private static ProjectNode CurrentProjectNode
    {
      get
      {
        IProjectService projects = ServiceManager.GetService<IProjectService>();
        IHierarchy project = projects == null ? null : projects.CurrentProject as IHierarchy;
        return project == null ? null : project.GetChild(null, 0) as ProjectNode;
      }
    }
  }
}
