namespace Devart.Shell
{
  /// <summary>
  /// Handles a project event of the project service (added, removed, saved, made current).
  /// </summary>
  public delegate void ProjectEventHandler(IProject project);
}
