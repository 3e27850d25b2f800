using System;

namespace Devart.Shell
{
  /// <summary>
  /// A build configuration of a project: its name, the project, and its settings by name.
  /// </summary>
  public interface IProjectConfiguration : IPropertyProvider
  {
    string Name { get; }

    IProject Project { get; }

    /// <summary>Drops the order set for the build, so that the scripts build in the project's own order.</summary>
    void ResetBuildOrder();

    /// <summary>Whether the configuration has the operation; enabled tells whether it can run now.</summary>
    bool SupportsOperation(ProjectUpdateOperation operation, ref bool enabled);

    /// <summary>
    /// Starts the operation on the project in this configuration (through the project update manager);
    /// operationId numbers the run. parameter is an argument of the operation (the studio's callers hand none).
    /// </summary>
    void PerformOperation(ProjectUpdateOperation operation, object parameter, int operationFlags, out int operationId);
  }
}
