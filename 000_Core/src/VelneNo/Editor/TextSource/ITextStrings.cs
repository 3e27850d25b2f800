namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// The source's lines as a string list (077: edit.Lines): 080's text buffer (IEditorSettings)
  /// under its property API.
  /// </summary>
  internal interface ITextStrings : ITextBuffer
  {
    string this[int index] { get; set; }

    /// <summary>Tab stop columns (one value: every n columns).</summary>
    int[] TabStops { get; set; }

    /// <summary>Tab key and indents insert spaces instead of tab characters.</summary>
    bool UseSpaces { get; set; }

    /// <summary>The characters that end a word.</summary>
    char[] Delimiters { get; set; }

    int Add(string text);
  }
}
