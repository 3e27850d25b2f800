namespace Devart.Shell
{
  /// <summary>What a find/replace run does with the matches.</summary>
  public enum FindReplaceAction
  {
    Find = 0,
    FindAll,
    MarkAll,
    Replace,
    ReplaceAll,
    CountMatches
  }
}
