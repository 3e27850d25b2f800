namespace VelneNo.Editor
{
  /// <summary>
  /// A source that owns a syntax service (SourceEditor). Nothing calls through it; it only marks its implementer.
  /// </summary>
  internal interface ISyntaxOwner
  {
  }
}
