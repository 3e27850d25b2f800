namespace Devart.Shell
{
  /// <summary>Names of the standard views of a document.</summary>
  public static class StdViews
  {
    /// <summary>The text (code) view.</summary>
    public const string Code = "Code";
  }
}
