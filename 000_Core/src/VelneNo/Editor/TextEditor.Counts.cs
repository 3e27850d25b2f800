namespace VelneNo.Editor
{
  /// <summary>The number of display lines under the names the gutter, the page layout and the scroll manager read it by.</summary>
  internal partial class TextEditor
  {
    public int GetLineCount()
    {
      return GetDisplayLineCount();
    }

    /// <summary>The vertical extent in lines (the scroll range outside page layout).</summary>
    public int arv()
    {
      return GetDisplayLineCount();
    }
  }
}
