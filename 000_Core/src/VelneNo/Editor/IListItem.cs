namespace VelneNo.Editor
{
  /// <summary>
  /// An item hosted beside a scroll bar (a pane button or a splitter bar) that
  /// RichTextScrollManager lays out; azz(visible) shows or hides it.
  /// </summary>
  internal interface IListItem
  {
    void azz(bool visible);
  }
}
