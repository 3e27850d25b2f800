namespace VelneNo.Editor
{
  /// <summary>
  /// The lines an edit control shows of its text (wrapped and folded); the control makes them once,
  /// in CreateDisplayStrings, so that a control of its own kind can make its own.
  /// </summary>
  internal class DisplayStrings : TextEditor
  {
    public DisplayStrings(EditorHost2 host, ITextBuffer buffer)
      : base(host, buffer)
    {
    }
  }
}
