namespace Devart.Shell
{
  /// <summary>
  /// How the find pattern is read: as plain text (the parts name it None, Text or Off), a regular
  /// expression (RegExp, Regular) or wildcards.
  /// </summary>
  public enum FindReplacePattern
  {
    None = 0,
    Text = None,
    Off = None,
    RegExp,
    Regular = RegExp,
    Wildcards
  }
}
