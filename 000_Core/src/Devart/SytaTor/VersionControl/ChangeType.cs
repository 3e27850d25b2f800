namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// How a revision item changed; the clients name the same kinds in their systems' words.
  /// </summary>
  public enum ChangeType
  {
    Added,
    Deleted,
    Modified,
    Renamed,
    Copied,
    Add = Added,
    Delete = Deleted,
    Modify = Modified,
    Edited = Modified,
    Rename = Renamed,
    Updated = Modified
  }
}
