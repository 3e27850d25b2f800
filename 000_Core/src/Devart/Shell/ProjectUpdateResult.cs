namespace Devart.Shell
{
  /// <summary>How a project update (build, deploy, clean) ended.</summary>
  public enum ProjectUpdateResult
  {
    Successful,
    Error,
    Cancelled
  }
}
