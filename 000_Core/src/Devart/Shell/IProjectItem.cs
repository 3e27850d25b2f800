namespace Devart.Shell
{
  /// <summary>
  /// A node of a project's hierarchy (a project folder or a file or object item in it), which
  /// knows the project it belongs to. The shell shows project commands (Save project) only for
  /// such items.
  /// </summary>
  public interface IProjectItem
  {
    IProject Project { get; }
  }
}
