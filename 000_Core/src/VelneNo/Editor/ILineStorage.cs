namespace VelneNo.Editor
{
  /// <summary>
  /// A source as storage of lines (SourceEditor). Nothing calls through it; it only marks its implementer.
  /// </summary>
  internal interface ILineStorage
  {
  }
}
