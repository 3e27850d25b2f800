namespace Devart.Shell
{
  /// <summary>
  /// Makes the projects of one kind: the project service picks a factory by the project file's
  /// extension and asks it to create or open the project.
  /// </summary>
  public interface IProjectFactory
  {
    /// <summary>The extension of the kind's project files.</summary>
    string Extension { get; }

    /// <summary>The file dialog filter of the kind's project files.</summary>
    string Filter { get; }

    /// <summary>Creates a new project at the path, or opens the one there.</summary>
    IProject CreateProject(string projectPath, bool isNew);
  }
}
