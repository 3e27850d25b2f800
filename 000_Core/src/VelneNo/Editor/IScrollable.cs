namespace VelneNo.Editor
{
  /// <summary>
  /// The display lines as a scrolling extent (TextEditor). Nothing calls through it; it only marks its implementer.
  /// </summary>
  internal interface IScrollable
  {
  }
}
