namespace VelneNo.Editor
{
  /// <summary>
  /// A source whose state can be saved and restored (SourceEditor). Nothing calls through it; it only marks its implementer.
  /// </summary>
  internal interface ISnapshotProvider
  {
  }
}
