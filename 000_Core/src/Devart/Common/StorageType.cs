namespace Devart.Common
{
  /// <summary>Where a key or certificate is read from, as its URL says (file, resource, Windows store, inline binary or memory).</summary>
  internal enum StorageType
  {
    None,
    File,
    Resource,
    WinStorage,
    Binary,
    Memory
  }
}
