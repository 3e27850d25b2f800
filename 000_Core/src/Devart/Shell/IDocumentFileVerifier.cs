namespace Devart.Shell
{
  /// <summary>
  /// Checks a file before it is opened (for example, asks before a very large file is opened);
  /// registered for file extensions by <see cref="DocumentFileVerifierAttribute"/>.
  /// </summary>
  public interface IDocumentFileVerifier
  {
    /// <summary>Whether the file may be opened.</summary>
    bool Verify(string filePath);
  }
}
