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
  }
}
