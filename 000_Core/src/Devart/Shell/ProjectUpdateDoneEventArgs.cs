using System;

namespace Devart.Shell
{
  /// <summary>A project update that has ended (a null project: the whole solution's), with its result.</summary>
  public class ProjectUpdateDoneEventArgs : EventArgs
  {
    public ProjectUpdateDoneEventArgs(IProject project, IProjectConfiguration configuration, ProjectUpdateOperation operation, ProjectUpdateResult result)
    {
      Project = project;
      Configuration = configuration;
      Operation = operation;
      Result = result;
    }

    public IProject Project { get; private set; }

    public IProjectConfiguration Configuration { get; private set; }

    public ProjectUpdateOperation Operation { get; private set; }

    public ProjectUpdateResult Result { get; private set; }
  }
}
