namespace VelneNo.Editor
{
  /// <summary>
  /// The bracket-matching style (EditorHost2.app()) under the names the selection controller
  /// reads: the open and close brackets (Text, Placeholder), the bracket mode (FillStyle), and
  /// ai9, whether the matched brackets are highlighted (IsHighlighted; ai5..ai8 are the colour
  /// pairs before it).
  /// </summary>
  internal partial class TextStyleModel
  {
    public char[] GetOpenBrackets()
    {
      return Text();
    }

    public char[] GetCloseBrackets()
    {
      return Placeholder();
    }

    public PenStyle GetBracketMode()
    {
      return FillStyle();
    }

    public bool ai9()
    {
      return IsHighlighted();
    }
  }
}
