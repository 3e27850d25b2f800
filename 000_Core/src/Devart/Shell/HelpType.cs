namespace Devart.Shell
{
  /// <summary>
  /// Which help the shell opens by default (the Shell option group's DefaultHelpType, stored as
  /// int); the help installed with the product is the default.
  /// </summary>
  public enum HelpType
  {
    Local = 0
  }
}
