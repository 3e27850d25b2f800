namespace VelneNo.Editor
{
  /// <summary>
  /// Text styles of a source or an editor (SourceEditor, TextStyleModel). Nothing calls through it; it only marks its implementers.
  /// </summary>
  internal interface ITextStyle
  {
  }
}
