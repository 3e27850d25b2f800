namespace Devart.Shell
{
  /// <summary>
  /// Handles the closing of a project; a handler sets <paramref name="cancel"/> to keep it open.
  /// </summary>
  public delegate void ProjectClosingEventHandler(IProject project, ref bool cancel);
}
