namespace VelneNo.Editor
{
  /// <summary>
  /// A source that finds and highlights matching brackets (SourceEditor). Nothing calls through it; it only marks its implementer.
  /// </summary>
  internal interface IBracketMatcher
  {
  }
}
