namespace VelneNo.Editor
{
  /// <summary>
  /// A source that loads from and saves to files and streams (SourceEditor). Nothing calls through it; it only marks its implementer.
  /// </summary>
  internal interface IFileStorage
  {
  }
}
