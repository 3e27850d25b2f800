namespace Devart.Shell
{
  /// <summary>
  /// An object (a document, a repository...) that can describe itself in a few lines for the
  /// error report.
  /// </summary>
  public interface IAboutInfo
  {
    string GetAboutInfo();
  }
}
