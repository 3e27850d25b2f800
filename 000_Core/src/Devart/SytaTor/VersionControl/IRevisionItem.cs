namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// A file or folder that a revision (or a pending change) touches.
  /// </summary>
  public interface IRevisionItem
  {
    RevisionItemType ItemType { get; }

    ChangeType ChangeType { get; }

    string NativeChangeTypeText { get; }

    string Path { get; }

    string OldPath { get; }
  }
}
