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
    Updated = Modified,
    // The source control's synchronization writes its files with codes 1 to 3 (added, changed behind the scene,
    // deleted; the task-based version of the same step names them Add, Modify and Delete).
    Changed = Added,
    ChangedBehindTheScene = Modified
  }
}
