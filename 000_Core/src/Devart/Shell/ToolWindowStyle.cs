namespace Devart.Shell
{
  /// <summary>
  /// How a tool window is first placed: docked at a side, or tabbed among the documents.
  /// </summary>
  public enum ToolWindowStyle
  {
    Default,
    Document
  }
}
