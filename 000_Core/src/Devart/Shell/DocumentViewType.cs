namespace Devart.Shell
{
  /// <summary>
  /// The names of the document views that 078's VsShell.OpenEditor maps to the host's logical
  /// views; no file held the class, and the documents register their views under these names
  /// (002's SqlDocument "Design", 037's factories "Text", "Design" and "Code").
  /// </summary>
  public static class DocumentViewType
  {
    public const string Text = "Text";
    public const string Code = "Code";
    public const string Design = "Design";
  }
}
