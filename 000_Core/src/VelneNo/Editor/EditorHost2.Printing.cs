namespace VelneNo.Editor
{
  /// <summary>
  /// The control as the print manager sets up its print renderer: the matched-brackets style
  /// whose highlighting (SetPenStyle) is turned off for printing.
  /// </summary>
  internal partial class EditorHost2
  {
    public TextStyleModel GetLineSeparator()
    {
      return app();
    }
  }
}
