namespace VelneNo.Editor
{
  /// <summary>
  /// The editing operations of a source (SourceEditor). Nothing calls through it; it only marks its implementer.
  /// </summary>
  internal interface IEditOperations
  {
  }
}
