namespace Devart.Shell
{
  /// <summary>
  /// Names of option groups; the studio's own names (CommonOptionGroups) extend it.
  /// </summary>
  public class ShellOptionGroups
  {
  }
}
