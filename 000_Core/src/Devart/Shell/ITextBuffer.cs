namespace Devart.Shell
{
  /// <summary>
  /// The text of a script that a source parses: held in memory or read from a file.
  /// </summary>
  public interface ITextBuffer
  {
    string GetText();
  }
}
