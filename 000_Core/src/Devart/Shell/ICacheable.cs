using System.IO;

namespace Devart.Shell
{
  /// <summary>
  /// A service whose state is kept in the UI cache file between runs: it writes its section,
  /// reads it back, and drops what it read when the cache is rejected.
  /// </summary>
  public interface ICacheable
  {
    void SaveToCache(Stream stream);

    void LoadFromCache(Stream stream);

    /// <summary>Forgets what LoadFromCache read, so the state is built afresh.</summary>
    void DiscardLoadedData();
  }
}
