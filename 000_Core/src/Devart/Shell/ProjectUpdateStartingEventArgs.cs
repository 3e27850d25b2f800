using System.ComponentModel;

namespace Devart.Shell
{
  /// <summary>
  /// A project update about to start (a null project: the whole solution's); a handler that sets
  /// Cancel stops it.
  /// </summary>
  public class ProjectUpdateStartingEventArgs : CancelEventArgs
  {
    public ProjectUpdateStartingEventArgs(IProject project, IProjectConfiguration configuration, ProjectUpdateOperation operation, int operationFlags)
    {
      Project = project;
      Configuration = configuration;
      Operation = operation;
      OperationFlags = operationFlags;
    }

    public IProject Project { get; private set; }

    public IProjectConfiguration Configuration { get; private set; }

    public ProjectUpdateOperation Operation { get; private set; }

    /// <summary>The flags the update was started with, as IProjectUpdateManager.StartUpdateProject took them.</summary>
    public int OperationFlags { get; private set; }
  }
}
