namespace Devart.Shell
{
  /// <summary>How the find pattern is read: as plain text, a regular expression or wildcards.</summary>
  public enum FindReplacePattern
  {
    None = 0,
    Text,
    Off,
    RegExp,
    Regular,
    Wildcards
  }
}
