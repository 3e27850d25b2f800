namespace Devart.Shell
{
  /// <summary>The result of a query builder action (004 compares an action's Do with OK; S_OK and S_FALSE of COM).</summary>
  public enum HResult
  {
    OK = 0,
    False = 1
  }
}
