namespace VelneNo.Editor
{
  /// <summary>
  /// The editor as the search dialog (PopupController) reads it: the selected text and the word
  /// at the caret, which seed the text to search for.
  /// </summary>
  internal interface ISearchTextSource
  {
    /// <summary>The selected text; false when nothing is selected.</summary>
    bool arc(out string text);

    /// <summary>The word at the caret, or an empty string.</summary>
    string aoo();
  }
}
