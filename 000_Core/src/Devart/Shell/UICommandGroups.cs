namespace Devart.Shell
{
  /// <summary>
  /// Command groups under the name the shell registers its commands with; the values are those of
  /// CommandGroups, so that handlers registered through either class meet.
  /// </summary>
  internal static class UICommandGroups
  {
    public const string Standard = CommandGroups.Standard;
  }
}
