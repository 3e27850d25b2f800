namespace Devart.Shell
{
  /// <summary>
  /// The side of a project service that holds the open projects of the workspace: opening, adding
  /// and removing projects and saving them for the document service. The document service and the
  /// shell reach it by casting the project service (IProjectService); a project service that does
  /// not implement it has no workspace.
  /// </summary>
  public interface IProjectWorkspace
  {
    /// <summary>Opens the project file; false when the file is not a project this workspace opens.</summary>
    bool OpenProject(string fileName);

    /// <summary>True when the project is open in the workspace.</summary>
    bool IsProjectOpened(IProject project);

    /// <summary>Adds a project to the workspace; false when it was not added.</summary>
    bool AddProject(IProject project);

    /// <summary>Removes a project from the workspace (all projects for null); false when it was not removed.</summary>
    bool RemoveProject(IProject project);

    /// <summary>
    /// Prepares a project for saving before its documents are saved: may change how it is saved
    /// and the file it is saved to (asking the user for a new project). False cancels the save.
    /// </summary>
    bool PreSaveProject(IProject project, ref SaveOptions saveOptions, ref string fileName);

    /// <summary>Saves the project after its documents; false when the save failed or was cancelled.</summary>
    bool SaveProject(IProject project, ref SaveOptions saveOptions, ref string fileName);

    /// <summary>Called once after every project of a save run has been saved.</summary>
    void OnWorkspaceSaved();
  }
}
