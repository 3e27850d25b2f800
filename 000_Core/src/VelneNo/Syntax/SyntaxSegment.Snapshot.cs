namespace VelneNo.Syntax
{
  /// <summary>The segment's parts as the editor's state snapshot copies them: its style (Column) and its text (Label).</summary>
  internal partial class SyntaxSegment
  {
    public int GetStyle()
    {
      return Column;
    }

    public string GetText()
    {
      return Label;
    }
  }
}
