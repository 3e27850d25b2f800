namespace Devart.Shell
{
  /// <summary>
  /// Carries out an output action on a pane; <paramref name="args"/> are the action's arguments.
  /// </summary>
  public delegate void OutputActionDelegate(OutputAction action, string paneName, object[] args);
}
