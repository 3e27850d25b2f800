namespace VelneNo.Editor
{
  /// <summary>
  /// Link (hypertext) handling of a source or an editor (SourceEditor, LinkBehavior). Nothing calls through it; it only marks its implementers.
  /// </summary>
  internal interface ILink
  {
  }
}
