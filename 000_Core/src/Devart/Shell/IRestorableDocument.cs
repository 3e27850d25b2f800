namespace Devart.Shell
{
  /// <summary>
  /// A document that can be saved to a cache file when the shell closes and restored from it.
  /// </summary>
  public interface IRestorableDocument
  {
    /// <summary>Writes the document's unsaved state to <paramref name="cacheFile"/>; false when nothing was written.</summary>
    bool SaveForRestore(string cacheFile);

    /// <summary>Loads the document from <paramref name="moniker"/> and then its cached state from <paramref name="cacheFile"/>.</summary>
    void RestoreDocument(string moniker, string cacheFile);
  }
}
