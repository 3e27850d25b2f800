namespace Devart.Shell
{
  /// <summary>The page of the find/replace window.</summary>
  public enum FindReplaceMode
  {
    Find = 0,
    Replace,
    FindInFiles,
    ReplaceInFiles,
    FindOnly
  }
}
