namespace VelneNo.Editor
{
  /// <summary>
  /// A pop-up suggestion window (SuggestionForm, CompletionDropDown) as the pop-up tracker ff
  /// takes it (ff.a registers the shown pop-up, ff.b closes the others, ff.c asks whether focus
  /// is within it). No member is called through it in the kept files.
  /// </summary>
  internal interface ISuggestionSource
  {
  }
}
