namespace Devart.Shell
{
  /// <summary>
  /// Handles the moment before the shell unloads its modules.
  /// </summary>
  public delegate void ModulesUnloadingEventHandler();
}
