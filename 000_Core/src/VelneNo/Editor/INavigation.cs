namespace VelneNo.Editor
{
  /// <summary>
  /// The caret navigation of a source (SourceEditor). Nothing calls through it; it only marks its implementer.
  /// </summary>
  internal interface INavigation
  {
  }
}
