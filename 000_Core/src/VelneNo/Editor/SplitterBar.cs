namespace VelneNo.Editor
{
  /// <summary>
  /// The bar at the end of a scroll bar that splits the editor (RichTextScrollManager.CreateSplitter):
  /// a pane whose control, pressed, starts a drag of the editor's splitter.
  /// </summary>
  internal class SplitterBar : EditorSnippet
  {
  }
}
