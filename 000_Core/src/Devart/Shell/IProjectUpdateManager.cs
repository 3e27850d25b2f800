namespace Devart.Shell
{
  /// <summary>
  /// The service that runs a project's update operations (build, deploy, synchronize) one at a
  /// time in the background.
  /// </summary>
  [System.Runtime.InteropServices.Guid("B33DDBDA-AD2C-47CC-9C0C-9DFEB99A7CCF")]
  public interface IProjectUpdateManager
  {
    /// <summary>Whether an operation is running now (another is not started meanwhile).</summary>
    bool IsBusy { get; }

    /// <summary>
    /// Starts the operation on the project, in the given configuration (the active one when null);
    /// operationFlags are handed on to the project's configuration as they are.
    /// </summary>
    void StartUpdateProject(IProject project, IProjectConfiguration configuration, ProjectUpdateOperation operation, int operationFlags);
  }
}
