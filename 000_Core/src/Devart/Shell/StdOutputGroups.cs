namespace Devart.Shell
{
  /// <summary>Names of the output window's groups.</summary>
  public static class StdOutputGroups
  {
    /// <summary>The general output, where the features report their runs.</summary>
    public const string General = "General";
  }
}
