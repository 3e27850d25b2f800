namespace VelneNo.Editor
{
  /// <summary>
  /// The base of an editor's key-binding table (ShortcutRegistry, KeyList); no member is
  /// called through this type in the kept files.
  /// </summary>
  internal abstract class ShortcutRegistryBase
  {
  }
}
