using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Keeps the open projects and the current one, creates projects and tells about projects
  /// added, removed, saved and closing.
  /// </summary>
  [Guid("1A04E325-3F66-4E78-BF07-B390485CE05C")]
  public interface IProjectService
  {
    IProject CurrentProject { get; }

    IProjectCollection Projects { get; }

    /// <summary>The tool window that shows the projects.</summary>
    IToolWindow Window { get; }

    IProject CreateProject(Guid factoryId, string projectPath, bool createNew);

    Guid SelectProjectFactory(string projectPath);

    string[] GetProjectExtensions(Guid projectFactoryId);

    string GetOpenDialogFilter();

    /// <summary>Called when a project item was renamed or moved from <paramref name="prevMoniker"/>.</summary>
    void OnProjectItemChanged(IProject project, INode item, string prevMoniker);

    event ProjectEventHandler CurrentProjectChanged;

    event ProjectEventHandler ProjectAdded;

    event ProjectEventHandler ProjectRemoved;

    event ProjectEventHandler ProjectSaved;

    event ProjectClosingEventHandler ProjectClosing;
  }
}
